/*
 * Holds the diagnostics page's inputs as observable properties. These are the workload entries
 * with the selected integer value, plus integers for I/O threads, client threads and buffer size.
 * The integers start at zero.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ThunderboltShare.ViewModel;

public partial class DiagnosticsPageViewModel : ObservableObject
{
    [ObservableProperty]
    public partial ObservableCollection<ComboBoxData> WorkloadCombo_Items { get; set; }

    [ObservableProperty]
    public partial int WorkloadCombo_SelectedValue { get; set; }

    [ObservableProperty]
    public partial int IoThreads { get; set; }

    [ObservableProperty]
    public partial int ClientThreads { get; set; }

    [ObservableProperty]
    public partial int BufferSize { get; set; }

    public DiagnosticsPageViewModel()
    {
        // Starts empty rather than null, so callers can add entries without a null check.
        WorkloadCombo_Items = [];
    }
}
