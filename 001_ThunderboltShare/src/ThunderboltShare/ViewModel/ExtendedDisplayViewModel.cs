/*
 * Holds the item list and selected value for a monitor-mode combo box, and both raise
 * property-change notifications for data binding.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ThunderboltShare.ViewModel
{
    public partial class ExtendedDisplayViewModel : ObservableObject
    {
        public ExtendedDisplayViewModel()
        {
            // Starts the list empty rather than null, so a binding made right after construction
            // has a collection to observe.
            MonitorModeCombo_Items = [];
        }

        [ObservableProperty]
        public partial ObservableCollection<ComboBoxData> MonitorModeCombo_Items { get; set; }

        [ObservableProperty]
        public partial int MonitorModeCombo_SelectedValue { get; set; }
    }
}
