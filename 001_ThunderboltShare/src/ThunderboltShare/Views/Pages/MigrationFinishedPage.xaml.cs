/*
 * Shows the result of a finished migration from the shared report view model. From here the user
 * can continue, which goes to the tools page or restarts the app depending on the connection, or
 * open the log file.
 */
using System.IO;
using Microsoft.UI.Xaml;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

public sealed partial class MigrationFinishedPage : BasePage, INavigationPage
{
    public const string PageName = "MigrationFinishedPage";

    public SyncReportViewModel ViewModel;

    public MigrationFinishedPage()
    {
        InitializeComponent();
        // Taken from app-wide state rather than created here, so the page shows whatever report
        // that state holds.
        ViewModel = AppState.Main.ViewModel.MigrationReportViewModel;
    }

    private void Next_Click(object sender, RoutedEventArgs e)
    {
        if (AppState.Main.Core.IsConnected())
        {
            AppState.Main.NavigationService.NavigateToPageOrGroup("ToolsPage");

            AppState.Main.Core.CancelRemoteTransferInProgress();
        }
        else
        {
            AppState.Main.Restart();
        }
    }

    private void ShowLogsButton_Click(object sender, RoutedEventArgs e)
    {
        string fileName = ViewModel.LogFileName;
        // Does nothing when the log name is blank or the file no longer exists.
        if (!string.IsNullOrWhiteSpace(fileName) && File.Exists(fileName))
        {
            Util.OpenFileInNotepad(fileName);
        }
    }

    // Do not show the banner if being disconnected
    public bool CanShowConnectionLost() => false;
}
