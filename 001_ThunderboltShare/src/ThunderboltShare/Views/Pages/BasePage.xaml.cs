using System;
using System.IO;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

/// <summary>
/// Base page for implementation of other pages.  Provides core set of functions and variables that are available to all.
/// </summary>
public class BasePage : Page
{

    #region Public Functions and Variables

    /// <summary>Provides a reference to the Application branding to the XAML binding properties</summary>
    public View.ApplicationBrand Brand => AppState.Main.Brand;

    /// <summary>boolean to Visibility property</summary>
    public Visibility BoolToVisibility(bool value)
    {

        // Collapsed elements take no layout space.
        if (value == false)
        {
            return Visibility.Collapsed;
        }
        else
        {
            return Visibility.Visible;
        }
    }

    /// <summary>boolean to Visibility property (inverted)</summary>
    public Visibility BoolToVisibilityInverse(bool value)
    {
        if (value == false)
        {
            return Visibility.Visible;
        }
        else
        {
            return Visibility.Collapsed;
        }
    }

    /// <summary>Inverts a boolean value</summary>
    public bool Not(bool value) => !value;

    #endregion

    #region Protected Functions and Variables

    /// <summary>Init the WebView2 with the predetermined cache path.  Required as cannot request the SubFolderPath from the Control</summary>
    protected async void InitializeWebView(Microsoft.UI.Xaml.Controls.WebView2 webView2, System.Uri uri)
    {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Thunderbolt Share\\WebView2");
        // A null browser folder selects the installed WebView2 runtime. Every page calling this
        // shares one cookie and cache profile.
        Microsoft.Web.WebView2.Core.CoreWebView2Environment env = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateWithOptionsAsync(null, path, null);

        // gets references for the WebView2
        await webView2.EnsureCoreWebView2Async(env);
        // Set Source only after EnsureCoreWebView2Async completes, because assigning it earlier
        // would start the control in a default environment that ignores this cache folder.
        webView2.Source = uri;
    }
    #endregion
}
