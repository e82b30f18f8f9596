/*
 * Lets the user choose between a Thunderbolt and a WiFi connection. Each button asks the app-wide
 * navigation service to switch, by page name, to the matching setup page, and Back always returns
 * to the intro page. The tools view model is taken from shared app state when the page is built.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.Controls;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

/// <summary>
/// Provides connection options for Thunderbolt and WiFi networking
/// </summary>
public sealed partial class ConnectMethodPage : BasePage, View.INavigationPage
{

    //----------------------
    // fields

    public ViewModel.ToolsViewModel ToolsViewModel;
    public const string PageName = "ConnectMethodPage";

    //-------------
    // constructor

    public ConnectMethodPage()
    {
        this.InitializeComponent();
        ToolsViewModel = AppState.Main.ViewModel.ToolsViewModel;
    }

    //---------------------
    // INavigationPage Members

    bool View.INavigationPage.CanGoBack()
    {
        return true;
    }

    bool View.INavigationPage.GoBack()
    {
        // GoBack reports the navigation service's result directly, so if the switch to the intro
        // page fails, Back reports false.
        return AppState.Main.NavigationService.NavigateToPageOrGroup("IntroPage");
    }

    //----------------
    // event handlers

    private void ThunderboltButton_Click(object sender, RoutedEventArgs e)
    {
        AppState.Main.NavigationService.NavigateToPageOrGroup("ConnectionPage");
    }

    private void WifiButton_Click(object sender, RoutedEventArgs e)
    {
        AppState.Main.NavigationService.NavigateToPageOrGroup("ConnectWifiPage");
    }

}
