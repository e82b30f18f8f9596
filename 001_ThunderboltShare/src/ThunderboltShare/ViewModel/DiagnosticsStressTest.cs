/*
 * The kinds of diagnostics stress workload: network performance, 1080p video, 4K video and file
 * transfer.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.Controls;
using ThunderboltShare.View;

namespace ThunderboltShare.ViewModel;

// Diagnostics workload
public enum DiagnosticsStressTestWorkload
{
    Network_Performance,
    Video_1080P,
    Video_4K,
    File_Transfer,
}
