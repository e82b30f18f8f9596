/*
 * Welcome screen that moves the user on to connection setup and lets them stop it appearing next
 * time. The checkbox starts from the stored ShowIntroPage setting.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Windows.System;
using ThunderboltShare.View;

namespace ThunderboltShare.Views.Pages;

public sealed partial class IntroPage : BasePage, INavigationPage
{
    public const string PageName = "IntroPage";
    public IntroPage()
    {
        InitializeComponent();

        ShowNextTimeCheckbox.IsChecked = AppState.Main.Core.ShowIntroPage;
    }

    private void Next_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // Express branding skips the general connection page and goes straight to choosing a
        // connect method.
        if(AppState.Main.Brand.IsExpressBrand)
        {
            AppState.Main.NavigationService.NavigateToPageOrGroup(ConnectMethodPage.PageName);
        }
        else
        {
            AppState.Main.NavigationService.NavigateToPageOrGroup(ConnectionPage.PageName);
        }

        // IsChecked is nullable, so null counts as unchecked; this only turns the setting off and
        // never back on.
        if(ShowNextTimeCheckbox.IsChecked != true)
        {
            AppState.Main.Core.ShowIntroPage = false;
        }
    }

    private async void LearnMoreButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // Opens the external support article through the system launcher; the result is ignored.
        await Launcher.LaunchUriAsync(new Uri("https://www.vendor.example/content/www/us/en/support/articles/000099003/software.html"));
    }
}
