/*
 * Runs the extended display page. It builds its own view model with Extend and Duplicate
 * monitor-mode choices, defaulting to Extend, and shares the tools view model held in the app
 * state. Once the page has loaded, flipping the toggle records the new state on the tools view
 * model. It then starts the display in the chosen mode or stops it. Back goes to the tools page,
 * and a button opens the Windows display settings.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using System;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;
using Windows.Foundation;
using Windows.System;

namespace ThunderboltShare.Views.Pages;

public sealed partial class ExtendedDisplayPage : BasePage, INavigationPage
{
    public ExtendedDisplayViewModel ViewModel;
    public ToolsViewModel ToolsViewModel;
    /// <summary>
    /// Gate for toggle handling: false until Loaded, and cleared while a toggle is handled, so any
    /// Toggled event raised in that time returns early.
    /// </summary>
    private bool m_bProcessExtendedDisplayToggle;
    public const string PageName = "ExtendedDisplayPage";

    public ExtendedDisplayPage()
    {
        this.InitializeComponent();
        ViewModel = new ExtendedDisplayViewModel();
        ToolsViewModel = AppState.Main.ViewModel.ToolsViewModel;
        InitializeViewModel();
        this.Loaded += ExtendedDisplayPage_Loaded;
    }

    /// <summary>
    /// Turned on only here, so Toggled events raised before the page has loaded are skipped.
    /// </summary>
    private void ExtendedDisplayPage_Loaded(object sender, RoutedEventArgs e)
    {
        m_bProcessExtendedDisplayToggle = true;
    }

    private void InitializeViewModel()
    {
        ViewModel.MonitorModeCombo_Items.Add(new ComboBoxData { Name = ResourceLoaderUtil.LoadString("MonitorModeExtend_Text"), Value = (int)CoreExtendedDisplayMonitorMode.Extend });
        ViewModel.MonitorModeCombo_Items.Add(new ComboBoxData { Name = ResourceLoaderUtil.LoadString("MonitorModeDuplicate_Text"), Value = (int)CoreExtendedDisplayMonitorMode.Duplicate });
        // The toggle handler casts this int back to the mode enum, so each item's Value must be a
        // mode's int.
        ViewModel.MonitorModeCombo_SelectedValue = (int)CoreExtendedDisplayMonitorMode.Extend;
    }

    bool INavigationPage.CanGoBack()
    {
        return true;
    }

    bool INavigationPage.GoBack()
    {
        // Returns the navigation service's result for the tools page.
        return AppState.Main.NavigationService.NavigateToPageOrGroup("ToolsPage");
    }

    private void ExtendedDisplayToggle_Toggled(object sender, RoutedEventArgs e)
    {
        if (!m_bProcessExtendedDisplayToggle)
        {
            return;
        }

        m_bProcessExtendedDisplayToggle = false;

        bool bNewValue = ExtendedDisplayToggle.IsOn;
        // The tools view model is updated before the controller call.
        ToolsViewModel.IsExtendedDisplayActive = bNewValue;

        if (bNewValue)
        {
            AppState.Main.Controller.StartExtendedDisplay((CoreExtendedDisplayMonitorMode)ViewModel.MonitorModeCombo_SelectedValue);
        }
        else
        {
            AppState.Main.Controller.StopExtendedDisplay();
        }

        m_bProcessExtendedDisplayToggle = true;
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        ((INavigationPage)this).GoBack();
    }

    private async void OpenWindowsDisplaySettingsButton_Click(object sender, RoutedEventArgs e)
    {
        var settingsUri = new Uri("ms-settings:display");
        // Hands the URI to the OS so the Windows display settings page opens.
        await Launcher.LaunchUriAsync(settingsUri);
    }
}
