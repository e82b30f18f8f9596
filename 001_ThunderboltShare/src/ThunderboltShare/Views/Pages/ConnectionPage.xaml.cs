using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;
using Windows.Foundation;

namespace ThunderboltShare.Views.Pages;

/// <summary>
/// Page that waits for a connection and shows its status.
/// </summary>
public sealed partial class ConnectionPage : BasePage, INavigationPage
{
    public ToolsViewModel ToolsViewModel;
    
    // timer to reset status text back to "waiting for connection" after 20 seconds
    private readonly DispatcherTimer m_StatusTimer;
    
    public const string PageName = "ConnectionPage";

    public ConnectionPage()
    {
        this.InitializeComponent();
        ToolsViewModel = AppState.Main.ViewModel.ToolsViewModel;

        // Create the 20-second timer
        m_StatusTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(20)
        };
        m_StatusTimer.Tick += StatusTimer_Tick;

        // Subscribe to page unloaded event to clean up timer
        Unloaded += ConnectionPage_Unloaded;

        if (AppState.Main.ViewModel.WifiConnectionViewModel.LaunchedByCableDetection)
        {
            // A cable was detected, so show that status for a while
            StatusTextBlock.Text = ResourceLoaderUtil.LoadString("ConnectionPage_CableDetected");
            AppState.Main.ViewModel.WifiConnectionViewModel.LaunchedByCableDetection = false; // Reset the flag after using it    
            m_StatusTimer.Start();
        }
        else // Normal wait for connection case
        {
            StatusTextBlock.Text = ResourceLoaderUtil.LoadString("ConnectionPage_WaitingForConnection");
        }

    }

    private void ConnectionPage_Unloaded(object sender, RoutedEventArgs e)
    {
        // Stop and clean up the timer when page is unloaded
        m_StatusTimer?.Stop();
    }

    /// <summary>
    /// Event handler for the 20-second timer tick - resets status text back to waiting for connection.
    /// </summary>
    private void StatusTimer_Tick(object sender, object e)
    {
        // Stop the timer once it fires
        m_StatusTimer?.Stop();

        StatusTextBlock.Text = ResourceLoaderUtil.LoadString("ConnectionPage_WaitingForConnection");
    }

    private void Next_Click(object sender, RoutedEventArgs e)
    {
        // always goes to the licensing page
        AppState.Main.NavigationService.NavigateToPageOrGroup("LicensingPage");
    }

    bool INavigationPage.CanGoBack()
    {
        return true;
    }

    bool INavigationPage.GoBack()
    {
        return AppState.Main.NavigationService.NavigateToPageOrGroup(AppState.Main.Brand.IsExpressBrand ? "ConnectMethodPage" : "IntroPage");
    }

    private void WiFiButton_Click(object sender, RoutedEventArgs e)
    {
        WiFiFlyout.Hide();
        AppState.Main.NavigationService.NavigateToPageOrGroup("ConnectWifiPage");

    }
}
