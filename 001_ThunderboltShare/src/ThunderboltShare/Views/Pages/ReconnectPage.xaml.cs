/*
 * Reconnect screen that refuses back navigation; its cancel button restarts the main app state
 * instead.
 */
using Microsoft.UI.Xaml;
using ThunderboltShare.View;

namespace ThunderboltShare.Views.Pages;

public sealed partial class ReconnectPage : BasePage, INavigationPage
{
    public const string PageName = nameof(ReconnectPage);

    public ReconnectPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Both return false, so back navigation cannot leave this page.
    /// </summary>
    bool INavigationPage.CanGoBack() => false;
    bool INavigationPage.GoBack() => false;

    private async void Cancel_Click(object sender, RoutedEventArgs e)
    {
        AppState.Main.Restart();
    }
}
