/*
 * Code-behind of the page where the user picks the items to sync, the sync direction, the conflict
 * handling and integrity checking before a sync starts. The constructor loads the engine's saved
 * settings once, fills both combo boxes from those settings and then draws the item tree.
 * Next_Click writes the chosen values back to AppState.Main.Core.SyncEngine, saves them and hands
 * control to the app controller, which starts the sync. Adding a folder pair or restoring defaults
 * changes the engine's item list and then redraws the tree from the engine.
 */
#pragma warning disable 1591

using ThunderboltShare.Controls;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages
{
    /// <summary>
    /// SyncSelectionPage.
    /// </summary>
    public sealed partial class SyncSelectionPage : global::ThunderboltShare.Views.Pages.BasePage, global::ThunderboltShare.View.INavigationPage
    {
        public const string PageName = "SyncSelectionPage";
        public global::ThunderboltShare.ViewModel.SyncSelectionPageViewModel ViewModel;

        /// <summary>
        /// SyncSelectionPage
        /// </summary>
        public SyncSelectionPage()
        {
            this.InitializeComponent();
            // The view model must exist before InitializeComboBoxViewModels and the integrity
            // setting write into it.
            ViewModel = new global::ThunderboltShare.ViewModel.SyncSelectionPageViewModel();
        
            // Ensure settings have been loaded at least once
            if (!AppState.Main.Core.SyncEngine.HaveLoadedSyncSettings)
            {
                // The combo selections below read SyncDirection and ConflictResolutionMethod, so
                // settings are loaded first.
                AppState.Main.Core.SyncEngine.LoadSyncSettings();
            }
        
            InitializeComboBoxViewModels();

            // Read from Core, while Next_Click stores the user's choice on SyncEngine.
            this.ViewModel.VerifyFileIntegrity = AppState.Main.Core.VerifyFileIntegrity;

            RefreshTreeNodes();
        }

        private void RefreshTreeNodes()
        {
            // When the engine returns null, the tree keeps whatever it showed before.
            var rootNode = AppState.Main.Core.SyncEngine.GetSyncItemsTree();

            if (rootNode is not null)
            {
                // Cleared first so that the new nodes replace the old ones instead of being added
                // after them.
                SelectionTreeCtrl.ViewModel.Roots.Clear();
                SelectionTreeCtrl.ViewModel.Roots.AddRange(UiNodeUtil.ConvertToUiNodes(rootNode));
            }
        }

        private void InitializeComboBoxViewModels()
        {
            // Each item's Value is the enum cast to int, so the combo's selected value casts back
            // to CoreSyncDirection in Next_Click.
            this.ViewModel.SyncDirectionCombo_Items.Add(new ComboBoxData() 
            { 
                Name = ResourceLoaderUtil.LoadString("TransferOptionBoth_Text"), 
                Value = (int)CoreSyncDirection.SyncBoth,
            });
        
            this.ViewModel.SyncDirectionCombo_Items.Add(new ComboBoxData()
            {
                Name = ResourceLoaderUtil.LoadString("TransferOptionLeft_Text"), 
                Value = (int)CoreSyncDirection.LeftToRight
            });
        
            this.ViewModel.SyncDirectionCombo_Items.Add(new ComboBoxData()
            { 
                Name = ResourceLoaderUtil.LoadString("TransferOptionRight_Text"), 
                Value = (int)CoreSyncDirection.RightToLeft
            });

            // Set after the items are added, so the saved direction matches an existing item.
            this.ViewModel.SyncDirectionCombo_SelectedValue = (int)AppState.Main.Core.SyncEngine.SyncDirection;
        
        
            // Six entries, one for each CoreConflictResolution value the page offers, in the order
            // the user sees them.
            this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData()
            { 
                Name = ResourceLoaderUtil.LoadString("ConflictOptionAsk_Text"), 
                Value = (int)CoreConflictResolution.Ask
            });
        
            this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData()
            { 
                Name = ResourceLoaderUtil.LoadString("ConflictOptionNothing_Text"), 
                Value = (int)CoreConflictResolution.NothingOrUseLast
            });
        
            this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData()
            { 
                Name = ResourceLoaderUtil.LoadString("ConflictOptionMakeCopies_Text"), 
                Value = (int)CoreConflictResolution.MakeCopies
            });
        
            this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData()
            { 
                Name = ResourceLoaderUtil.LoadString("ConflictOptionLeftWins_Text"), 
                Value = (int)CoreConflictResolution.LeftWins
            });
        
            this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData()
            { 
                Name = ResourceLoaderUtil.LoadString("ConflictOptionRightWins_Text"), 
                Value = (int)CoreConflictResolution.RightWins
            });
        
            this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData()
            { 
                Name = ResourceLoaderUtil.LoadString("ConflictOptionNewestWins_Text"), 
                Value = (int)CoreConflictResolution.NewestWins
            });

            // Selects the saved conflict method among the items just added.
            this.ViewModel.ConflictResolutionCombo_SelectedValue = (int)AppState.Main.Core.SyncEngine.ConflictResolutionMethod;
        }

        bool INavigationPage.CanGoBack()
        {
            return true;
        }
        bool INavigationPage.GoBack()
        {
            // The page navigates to ToolsPage first and then cancels any remote transfer,
            // returning whether the navigation succeeded.
            var result = AppState.Main.NavigationService.NavigateToPageOrGroup("ToolsPage");

            AppState.Main.Core.CancelRemoteTransferInProgress();

            return result;
        }

        /// <summary>
        /// Start button action
        /// </summary>
        private async void Next_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Nothing is saved or started until at least one item is selected, and the warning
            // dialog is awaited before returning.
            if (!AppState.Main.Core.SyncEngine.IsAtLeastOneItemSelected())
            {
                await AppState.Main.MainWindow.ShowMessageBoxUID("SelectAtLeastOneMessage", DialogIcon.Warning, DialogButtons.Ok);
                return;
            }

            // Casts back the int values stored by InitializeComboBoxViewModels.
            AppState.Main.Core.SyncEngine.SyncDirection = (CoreSyncDirection)this.ViewModel.SyncDirectionCombo_SelectedValue;
            AppState.Main.Core.SyncEngine.ConflictResolutionMethod = (CoreConflictResolution)this.ViewModel.ConflictResolutionCombo_SelectedValue;
            AppState.Main.Core.SyncEngine.VerifyFileIntegrity = this.ViewModel.VerifyFileIntegrity;

            // With Ask, the app controller is set to resolve conflicts, presumably by asking the
            // user; any other method clears the resolver, so conflicts go to the chosen automatic
            // rule.
            if (AppState.Main.Core.SyncEngine.ConflictResolutionMethod == CoreConflictResolution.Ask)
            {
                AppState.Main.Core.SyncEngine.ConflictResolver = AppState.Main.Controller;
            }
            else
            {
                AppState.Main.Core.SyncEngine.ConflictResolver = null;
            }

            // Saved only after all three choices and the resolver are set, so the saved settings
            // match the sync about to start.
            AppState.Main.Core.SyncEngine.SaveSyncSettings();

            // The sync starts with the settings just written to the engine.
            AppState.Main.Controller.StartSync();
        }

        private async void AddFolderButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // The dialog's left side is local and its right side is remote, matching
            // LeftFolderPath and RightFolderPath.
            var dialog = new SelectFoldersDialog(TransferDialogMode.Sync, FileSystemType.Local, FileSystemType.Remote);

            var result = await AppState.Main.MainWindow.ShowContentDialog(dialog, ResourceLoaderUtil.LoadString("AddFolder"), DialogButtons.OK_Cancel);

            if (result == DialogResult.OK)
            {
                var leftFolderPath = dialog.LeftFolderPath;
                var rightFolderPath = dialog.RightFolderPath;

                // If either path is empty or whitespace, the dialog's OK adds nothing and shows no
                // message.
                if (!string.IsNullOrWhiteSpace(leftFolderPath) && !string.IsNullOrWhiteSpace(rightFolderPath))
                {
                    // The localized template gets the left path as argument 0 and the right path
                    // as argument 1.
                    var label = string.Format(ResourceLoaderUtil.Localize("SyncItemLabel"), leftFolderPath, rightFolderPath);

                    // The tree is redrawn only when the engine reports that the item was added.
                    if (AppState.Main.Core.SyncEngine.AddSyncItem(label, leftFolderPath, rightFolderPath, CoreSystemIcon.Folder))
                    {
                        RefreshTreeNodes();
                    }
                }
            }
        }

        private async void UseDefaultsButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var result = await AppState.Main.MainWindow.ShowMessageBoxUID("UseDefaultsMessage", DialogIcon.Warning, DialogButtons.Yes_No);

            if (result == DialogResult.Yes)
            {
                // Only the two combo boxes are reset here; the integrity checkbox keeps its
                // current value.
                this.ViewModel.SyncDirectionCombo_SelectedValue = (int)CoreSyncDirection.SyncBoth;
                this.ViewModel.ConflictResolutionCombo_SelectedValue = (int)CoreConflictResolution.Ask;

                // Clears the engine's saved settings, separately from the item list reset below.
                AppState.Main.Core.SyncEngine.ClearSyncSettings();

                // The tree is redrawn only if ResetSyncItems returns true.
                if (AppState.Main.Core.SyncEngine.ResetSyncItems())
                {
                    RefreshTreeNodes();
                }
            }
        }
    }
}

#pragma warning restore 1591
