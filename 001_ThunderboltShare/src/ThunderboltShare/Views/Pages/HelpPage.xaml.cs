/*
 * Shows a help document bundled with the app in a web view, picking the topic that matches the
 * screen the user came from. The constructor selects the bundled index file if it exists.
 * Navigation can replace it with a topic file found through GetHelpPageUrl. The Loaded handler
 * then opens whatever path is set at that point.
 */
using System;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using ThunderboltShare.View;
using Windows.Storage.AccessCache;

namespace ThunderboltShare.Views.Pages;

public sealed partial class HelpPage : BasePage, INavigationPage
{
    public const string PageName = "HelpPage";

    /// <summary>
    /// Absolute path of the help file to show; it stays empty when no bundled file exists, and then
    /// nothing is loaded.
    /// </summary>
    private string m_StartUrl = "";

    public HelpPage()
    {
        InitializeComponent();
        var local = System.IO.Path.Combine(AppContext.BaseDirectory, "help\\site\\docs\\Index.html");
        if(System.IO.File.Exists(local))
        {
            m_StartUrl = local;
        }

        Loaded += HelpPage_Loaded;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        // The navigation parameter is the previous page's name; any other parameter type keeps the
        // default index.
        if(e.Parameter is string previousPageName)
        {
            var page = GetHelpPageUrl(previousPageName);
            if(!string.IsNullOrEmpty(page))
            {
                var local = System.IO.Path.Combine(AppContext.BaseDirectory, "help\\site\\docs", page);
                // If the topic file is missing, the earlier choice (index or empty) is kept.
                if(System.IO.File.Exists(local))
                {
                    m_StartUrl = local;
                }
            }
        }
    }

    /// <summary>
    /// Maps a PageName constant to a file name relative to the docs folder. An empty result, as for
    /// SettingsPage or any unlisted name, means no specific topic.
    /// </summary>
    public static string GetHelpPageUrl(string previousPageName)
    {
        switch(previousPageName)
        {
            case IntroPage.PageName: return "WelcomeScreen.html";
            case ConnectionPage.PageName: return "Connect.html";
            case ConnectMethodPage.PageName: return "";
            case ConnectWifiPage.PageName: return "ConnectWiFi.html";
            case DiagnosticsPage.PageName: return "";
            case LicensingInfoPage.PageName: return "Licensing.html";
            case LicensingPage.PageName: return "Licensing.html";
            case MigrationFinishedPage.PageName: return "TransferFinishedScreen.html";
            case MigrationOldNewPage.PageName: return "OldNewScreen.html";
            case MigrationScanPage.PageName: return "TransferScanScreen.html";
            case MigrationSelectionPage.PageName: return "TransferSelectionScreen.html";
            case NowConnectedPage.PageName: return "";
            case SettingsPage.PageName: return "";
            case SyncFinishedPage.PageName: return "FinishedScreen.html";
            case SyncProgressPage.PageName: return "ProgressScreen.html";
            case SyncSelectionPage.PageName: return "SelectionScreen.html";
            case ToolsPage.PageName: return "MainMenuScreen.html";
            case UpdateNeededPage.PageName: return "";
            case UpdateOtherComputerPage.PageName: return "";
        }

        return "";
    }

    private void HelpPage_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if(!string.IsNullOrEmpty(m_StartUrl))
        {
            // A Uri built from an absolute local path is a file URI.
            Uri uri = new Uri(m_StartUrl);
            InitializeWebView(HelpWebView, uri);
        }
    }
}
