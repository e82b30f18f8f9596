/*
 * Shows an online product page about licensing in a web view.
 */
using System;
using Microsoft.Web.WebView2.Core;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Security.Credentials.UI;
using Windows.System;
using ThunderboltShare.View;

namespace ThunderboltShare.Views.Pages;

public sealed partial class LicensingInfoPage : BasePage, INavigationPage
{
    public const string PageName = "LicensingInfoPage";

    public LicensingInfoPage()
    {
        InitializeComponent();

        // The fixed address is loaded in the constructor, without waiting for the Loaded event.
        Uri uri = new Uri("https://products.vendor.example/thunderboltshare/?findProducts");
        InitializeWebView(LicensingWebView, uri);
    }
}
