/*
 * Shows migration progress using the view model held in app state, refuses back navigation, and
 * cancels the migration only after the user confirms a warning dialog.
 */
namespace ThunderboltShare.Views.Pages;

using global::ThunderboltShare.ViewModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using ThunderboltShare.View;

public sealed partial class MigrationProgressPage :BasePage, INavigationPage
{
    public CoreProgressViewModel ViewModel;
    public const string PageName ="MigrationProgressPage";

    public MigrationProgressPage()
    {
        this.InitializeComponent();
        // Reuses the shared view model from app state, so this page shows the same progress state
        // the controller updates.
        this.ViewModel =AppState.Main.ViewModel.MigrationProgressViewModel;
    }

    bool INavigationPage.CanGoBack()
    {
        // Back navigation is refused while this page is shown.
        return false;
    }

    bool INavigationPage.GoBack()
    {
        return false;
    }

    private async void Cancel_Click(object sender ,RoutedEventArgs e)
    {
        // Any result other than Yes leaves the migration running.
        if(await AppState.Main.MainWindow.ShowMessageBoxUID("CancelMigrationMessage" ,DialogIcon.Warning ,DialogButtons.Yes_No) ==DialogResult.Yes)
        {
            AppState.Main.Controller.CancelMigration();
        }
    }
}
