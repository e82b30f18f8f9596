/*
 * Lets the user pick the migration direction. Either button sets the direction on the migration
 * engine, starts the migration scan and then moves to the scan page. Going back returns to the
 * tools page and cancels any remote transfer in progress.
 */
using Microsoft.UI.Xaml;
using ThunderboltShare.View;

namespace ThunderboltShare.Views.Pages;

public sealed partial class MigrationOldNewPage : BasePage, INavigationPage
{
    public const string PageName = "MigrationOldNewPage";

    public MigrationOldNewPage()
    {
        InitializeComponent();
    }

    bool INavigationPage.CanGoBack()
    {
        return true;
    }

    bool INavigationPage.GoBack()
    {
        // This is allowed. Navigate back to Tools
        bool success = AppState.Main.NavigationService.NavigateToPageOrGroup("ToolsPage");
        // Runs after navigation whether or not it succeeded; only the navigation result is
        // returned.
        AppState.Main.Core.CancelRemoteTransferInProgress();

        return success;
    }

    private void NewComputerButton_Click(object sender, RoutedEventArgs e)
    {
        // The direction is assigned before StartMigrationScan is called, so it is already set when
        // the scan is started.
        AppState.Main.Core.MigrationEngine.MigrationDirection = CoreMigrationDirection.ToNewComputer;
        AppState.Main.Controller.StartMigrationScan();
        AppState.Main.NavigationService.NavigateToPageOrGroup("MigrationScanPage");
    }

    private void OldComputerButton_Click(object sender, RoutedEventArgs e)
    {
        AppState.Main.Core.MigrationEngine.MigrationDirection = CoreMigrationDirection.ToOldComputer;
        AppState.Main.Controller.StartMigrationScan();
        AppState.Main.NavigationService.NavigateToPageOrGroup("MigrationScanPage");
    }
}
