using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

/// <summary>
/// An empty page that can be used on its own or navigated to within a Frame.
/// </summary>
public sealed partial class UpdateOtherComputerPage : BasePage, View.INavigationPage
{

    #region Private Variables  

    /// <summary>Public So Can be accessed Externally</summary>
    public const String PageName = "UpdateOtherComputerPage";

    #endregion

    public UpdateOtherComputerPage()
    {
        InitializeComponent();
    }

    private void RestartButton_Click(object sender, RoutedEventArgs e)
    {
        // A restart is the only action this page offers.
        AppState.Main.Restart();
    }

    // Do not show the banner: the other computer closes the link on a version mismatch
    public bool CanShowConnectionLost() => false;
}
