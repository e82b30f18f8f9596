/*
 * Page code-behind that displays the migration scan progress view model from the app's main state
 * and reports to the navigation interface that it cannot go back.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

public sealed partial class MigrationScanPage : BasePage, INavigationPage
{
    public CoreProgressViewModel ViewModel;

    public const string PageName = "MigrationScanPage";

    public MigrationScanPage()
    {
        InitializeComponent();

        // Takes the existing instance from the app's main state instead of creating one.
        ViewModel = AppState.Main.ViewModel.MigrationScanViewModel;
    }
    bool INavigationPage.CanGoBack()
    {
        return false;
    }

    /// <summary>
    /// Returns false without navigating, consistent with CanGoBack.
    /// </summary>
    bool INavigationPage.GoBack()
    {
        return false;
    }
}
