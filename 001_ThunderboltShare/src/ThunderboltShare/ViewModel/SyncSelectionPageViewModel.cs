/*
 * Two bindable view models for the sync and migration option pages. The CommunityToolkit source
 * generator turns each [ObservableProperty] field into a public property with change notification,
 * such as SyncDirectionCombo_Items. Both constructors create empty item collections; nothing here
 * adds entries or picks selections.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ThunderboltShare.Models;
using ThunderboltShare.ViewModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Navigation;
using System.Collections.ObjectModel;
using Windows.ApplicationModel.Resources;

namespace ThunderboltShare.ViewModel
{
    public partial class SyncSelectionPageViewModel : ObservableObject
    {
        #region Binding Objects
        /// <summary>
        /// The generated property name capitalises the field's first letter, which is the name the
        /// constructor and bindings use.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<ComboBoxData> syncDirectionCombo_Items;

        [ObservableProperty]
        int syncDirectionCombo_SelectedValue;

        [ObservableProperty]
        ObservableCollection<ComboBoxData> conflictResolutionCombo_Items;

        [ObservableProperty]
        int conflictResolutionCombo_SelectedValue;

        [ObservableProperty]
        bool verifyFileIntegrity;
        #endregion

        public SyncSelectionPageViewModel()
        {
            // Assigned through the generated properties so that PropertyChanged is raised for
            // bindings.
            this.SyncDirectionCombo_Items      = new ObservableCollection<ComboBoxData>();
            this.ConflictResolutionCombo_Items = new ObservableCollection<ComboBoxData>();
        }
    }

    public partial class MigrationSelectionPageViewModel : ObservableObject
    {
        #region Binding Objects
        [ObservableProperty]
        ObservableCollection<ComboBoxData> conflictResolutionCombo_Items;

        [ObservableProperty]
        int conflictResolutionCombo_SelectedValue;

        [ObservableProperty]
        bool verifyFileIntegrity;
        #endregion 

        /// <summary>
        /// Same as the sync view model except that it has no sync direction choice.
        /// </summary>
        public MigrationSelectionPageViewModel()
        {
            this.ConflictResolutionCombo_Items = new ObservableCollection<ComboBoxData>();
        }
    }
}
