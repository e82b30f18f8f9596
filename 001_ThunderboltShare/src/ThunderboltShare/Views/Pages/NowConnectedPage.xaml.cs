/*
 * Shows the shared transfer view model from the app state and, each time the page loads, stops the
 * OBS plugin server if the controller reports it enabled.
 */
using Microsoft.UI.Xaml;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

public sealed partial class NowConnectedPage : BasePage
{
    public const string PageName = nameof(NowConnectedPage);

    public TransferInProgressViewModel ViewModel { get; set; }

    public NowConnectedPage()
    {
        ViewModel = AppState.Main.ViewModel.TransferInProgressViewModel;
        InitializeComponent();

        Loaded += NowConnectedPage_Loaded;
    }

    private void NowConnectedPage_Loaded(object sender, RoutedEventArgs e)
    {
        // Guarded so that a load with the server already off makes no stop call.
        if (AppState.Main.Controller.IsObsPluginServerEnabled())
            AppState.Main.Controller.StopObsPluginServer();
    }
}
