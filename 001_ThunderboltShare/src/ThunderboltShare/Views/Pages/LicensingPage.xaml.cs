/*
 * Code-behind for a page that exposes the application's shared license status view model and opens
 * an external help article when a button is clicked.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using ThunderboltShare.View;
using ThunderboltShare.View.Display;
using ThunderboltShare.ViewModel;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.System;

namespace ThunderboltShare.Views.Pages;

public sealed partial class LicensingPage : BasePage, INavigationPage
{
    public LicenseStatusViewModel ViewModel;

    public const string PageName = "LicensingPage";

    public LicensingPage()
    {
        InitializeComponent();
        // The view model comes from the shared application state rather than being created here.
        ViewModel = AppState.Main.ViewModel.LicenseStatusViewModel;
    }


    private async void LearnMoreButton_Click(object sender, RoutedEventArgs e)
    {
        // The launch result is discarded, so a failed launch is silently ignored.
        _ = await Launcher.LaunchUriAsync(new Uri("https://support.example/articles/000099003/software.html"));

    }


}
