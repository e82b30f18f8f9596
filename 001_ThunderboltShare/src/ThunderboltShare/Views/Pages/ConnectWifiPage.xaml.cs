/*
 * Runs the WiFi/LAN connection method. Once the page has loaded, it queues a call that asks the
 * shared controller to start the connection, and leaving by Back stops that connection before
 * navigating away. An eight-character passcode is passed to the controller as the expected remote
 * secret. Back leads to the method chooser for the express brand and to the connection page
 * otherwise.
 */
using System;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.Controls;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

/// <summary>
/// Provides controls for the WiFi connection method
/// </summary>
public sealed partial class ConnectWifiPage : BasePage, INavigationPage
{

    //---------------------
    // fields

    public WifiConnectionViewModel ViewModel;

    public const string PageName = "ConnectWifiPage";

    //------------
    // constructor

    public ConnectWifiPage()
    {
        this.InitializeComponent();
        ViewModel = AppState.Main.ViewModel.WifiConnectionViewModel;
        Loaded += ConnectWifiPage_Loaded;
    }

    //---------------
    // event handlers

    private void ConnectWifiPage_Loaded(object sender, RoutedEventArgs e)
    {
        // async method so we do not "await" or "Task_run"
        DispatcherQueue.TryEnqueue(() =>
        {
            AppState.Main.Controller.StartWifiLanConnection(out string? problem);
        });
    }

    //---------------------
    // navigation

    bool INavigationPage.CanGoBack()
    {
        return true;
    }

    bool INavigationPage.GoBack()
    {
        // The connection is stopped before navigating so it does not keep running after the page
        // is left.
        AppState.Main.Controller.StopWifiLanConnection();
        if (AppState.Main.Brand.IsExpressBrand)
        {
            return AppState.Main.NavigationService.NavigateToPageOrGroup("ConnectMethodPage");
        }
        return AppState.Main.NavigationService.NavigateToPageOrGroup("ConnectionPage");
    }

    //----------------
    // event handlers

    private void PasscodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        string? passcode = PasscodeTextBox.Text;
        // Blank text and text of any other length are ignored. For example, seven characters send
        // nothing, and each change that leaves an eight-character value sends that value again.
        if (!String.IsNullOrWhiteSpace(passcode) && passcode.Length == 8)
        {
            AppState.Main.Controller.SetExpectedWifiLanRemoteSecret(passcode);
        }
    }
}
