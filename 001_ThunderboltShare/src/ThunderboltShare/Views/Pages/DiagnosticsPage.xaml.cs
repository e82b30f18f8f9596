/*
 * Lets the user pick a diagnostics stress-test workload and run or stop that test through the app
 * controller. Each workload choice fills the view model with a preset client thread count and
 * buffer size. Start_Click passes those values to the controller, so the user can still change
 * them after picking a preset. The test is stopped when the page unloads and when navigating back.
 */
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace ThunderboltShare.Views.Pages;

/// <summary>
/// This page runs a diagnostics stress test over the connection
/// and shows the measured throughput.
/// </summary>
public sealed partial class DiagnosticsPage : BasePage, INavigationPage
{
    /// <summary>
    /// Holds the combo items, the selected workload, and the ClientThreads and BufferSize values
    /// that Start_Click reads.
    /// </summary>
    private DiagnosticsPageViewModel ViewModel;
    private StressTestViewModel StressTestViewModel;
    public const string PageName = "DiagnosticsPage";

    public DiagnosticsPage()
    {
        InitializeComponent();
        ViewModel = new DiagnosticsPageViewModel();
        // Must run after ViewModel is created, because it fills ViewModel's item list and selected
        // value.
        InitializeComboBoxViewModels();
        StressTestViewModel = AppState.Main.ViewModel.StressTestViewModel;
        Unloaded += DiagnosticsPage_Unloaded;
    }

    private void InitializeComboBoxViewModels()
    {
        ViewModel.WorkloadCombo_Items.Add(new ComboBoxData()
        {
            Name = ResourceLoaderUtil.LoadString("StressTestNetworkPerformance_Text"),
            Value = (int)DiagnosticsStressTestWorkload.Network_Performance
        });

        ViewModel.WorkloadCombo_Items.Add(new ComboBoxData()
        {
            Name = ResourceLoaderUtil.LoadString("StressTestVideo1080P_Text"),
            Value = (int)DiagnosticsStressTestWorkload.Video_1080P
        });

        ViewModel.WorkloadCombo_Items.Add(new ComboBoxData()
        {
            Name = ResourceLoaderUtil.LoadString("StressTestVideo4K_Text"),
            Value = (int)DiagnosticsStressTestWorkload.Video_4K
        });

        ViewModel.WorkloadCombo_Items.Add(new ComboBoxData()
        {
            Name = ResourceLoaderUtil.LoadString("StressTestFileTransfer_Text"),
            Value = (int)DiagnosticsStressTestWorkload.File_Transfer
        });

        // Network_Performance is the initial workload selection.
        ViewModel.WorkloadCombo_SelectedValue = (int)DiagnosticsStressTestWorkload.Network_Performance;
    }

    private void DiagnosticsPage_Unloaded(object sender, RoutedEventArgs e)
    {
        // Null-conditional access means a missing Main or Controller skips the stop instead of
        // throwing during unload.
        AppState.Main?.Controller?.StopDiagnosticsStressTest();
    }

    bool INavigationPage.CanGoBack()
    {
        return true;
    }

    bool INavigationPage.GoBack()
    {
        // The test is stopped before leaving the page. Any remote transfer is then cancelled, and
        // the navigation result is returned unchanged.
        AppState.Main.Controller.StopDiagnosticsStressTest();
        var changepage = AppState.Main.NavigationService.NavigateToPageOrGroup("ToolsPage");
        AppState.Main.Core.CancelRemoteTransferInProgress();
        return changepage;
    }

    private void Start_Click(object sender, RoutedEventArgs e)
    {
        // BufferSize is multiplied by 1024 here, so the 100 preset is passed as 102400 and the
        // 8192 preset as 8388608.
        AppState.Main.Controller.StartDiagnosticsStressTest(
            ViewModel.ClientThreads,
            ViewModel.BufferSize * 1024);
    }

    private void Stop_Click(object sender, RoutedEventArgs e)
    {
        AppState.Main.Controller.StopDiagnosticsStressTest();
    }

    private void WorkloadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Each case overwrites both values with the preset for that workload. A value outside
        // these four cases leaves the current values unchanged.
        switch ((DiagnosticsStressTestWorkload)WorkloadComboBox.SelectedValue)
        {
            case DiagnosticsStressTestWorkload.Network_Performance:
                // Uses one thread per processor, capped at 16: a machine with 8 processors gets 8
                // threads and one with 32 gets 16.
                ViewModel.ClientThreads = int.Min(Environment.ProcessorCount, 16);
                ViewModel.BufferSize = 100;
                break;
            case DiagnosticsStressTestWorkload.File_Transfer:
                ViewModel.ClientThreads = 12;
                ViewModel.BufferSize = 8192;
                break;
            case DiagnosticsStressTestWorkload.Video_1080P:
                ViewModel.ClientThreads = 4;
                ViewModel.BufferSize = 8192;
                break;
            case DiagnosticsStressTestWorkload.Video_4K:
                ViewModel.ClientThreads = 4;
                ViewModel.BufferSize = 32768;
                break;
        }
    }
}
