/*
 * Sets up a migration before it starts: the page loads the engine's item tree into a selection
 * control, lists the conflict-resolution choices and reads the current settings into its view
 * model. The button handlers change the engine's migration items or one task's mapping, then
 * redraw the tree from the engine. Next_Click writes the chosen conflict mode and integrity flag
 * back to the engine, picks a conflict resolver and starts the migration through the controller.
 * Edits on the page reach the engine only when Next_Click runs, except for folder pairs, resets
 * and mapping changes, which go to the engine at once.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using ThunderboltShare.Controls;
using System.Collections.Generic;
using ThunderboltShare;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Views.Pages;

public sealed partial class MigrationSelectionPage : BasePage, INavigationPage
{
    public MigrationSelectionPageViewModel ViewModel;
    public const string PageName = "MigrationSelectionPage";

    public MigrationSelectionPage()
    {
        this.InitializeComponent();
        // The view model must exist before InitializeComboBoxViewModels, which fills its
        // collections and sets its selected value.
        this.ViewModel = new MigrationSelectionPageViewModel();
        InitializeComboBoxViewModels();
        // Set initial state of checkbox
        this.ViewModel.VerifyFileIntegrity = AppState.Main.Core.VerifyFileIntegrity;
        // The first fill of the tree comes from the engine's current items, so items added earlier
        // still show when the page opens.
        RefreshTreeNodes();
    }

    private void RefreshTreeNodes()
    {
        CoreUiNode root = AppState.Main.Core.MigrationEngine.GetMigrationItemsTree();
        // When the engine returns no tree, the nodes already shown are kept. Otherwise Clear runs
        // before AddRange so that a refresh replaces the roots rather than adding them a second
        // time.
        if (root != null)
        {
            SelectionTreeCtrl.ViewModel.Roots.Clear();
            SelectionTreeCtrl.ViewModel.Roots.AddRange(UiNodeUtil.ConvertToUiNodes(root));
        }
    }

    // functions to initialize:

    private void InitializeComboBoxViewModels()
    {
        // Each entry stores its enum as an int in Value, and Next_Click casts the selected int
        // back to CoreConflictResolution. The order of these Add calls is the order the options
        // are listed in.
        this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData() { Name = ResourceLoaderUtil.LoadString("ConflictOptionAsk_Text"), Value = (int)CoreConflictResolution.Ask });
        this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData() { Name = ResourceLoaderUtil.LoadString("ConflictOptionNothing_Text"), Value = (int)CoreConflictResolution.Nothing });
        this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData() { Name = ResourceLoaderUtil.LoadString("ConflictOptionMakeCopies_Text"), Value = (int)CoreConflictResolution.MakeCopies });
        this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData() { Name = ResourceLoaderUtil.LoadString("ConflictOptionLeftWins_Text"), Value = (int)CoreConflictResolution.LeftWins });
        this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData() { Name = ResourceLoaderUtil.LoadString("ConflictOptionRightWins_Text"), Value = (int)CoreConflictResolution.RightWins });
        this.ViewModel.ConflictResolutionCombo_Items.Add(new ComboBoxData() { Name = ResourceLoaderUtil.LoadString("ConflictOptionNewestWins_Text"), Value = (int)CoreConflictResolution.NewestWins });

        // This runs after all six items are added, so the preselected value matches an existing
        // entry.
        this.ViewModel.ConflictResolutionCombo_SelectedValue = (int)AppState.Main.Core.MigrationEngine.ConflictResolutionMethod;
   }

    bool INavigationPage.CanGoBack()
    {
        return true;
    }

    bool INavigationPage.GoBack()
    {
        // The remote transfer is cancelled whether or not the navigation succeeds, and the return
        // value reports only the navigation.
        bool wentBack = AppState.Main.NavigationService.NavigateToPageOrGroup("ToolsPage");
        AppState.Main.Core.CancelRemoteTransferInProgress();
        return wentBack;

    }

    private async void Next_Click(object sender, RoutedEventArgs e)
    {
        // Only proceed if at least one item is selected
        if (!AppState.Main.Core.MigrationEngine.IsAtLeastOneItemSelected())
        {
            // The method returns here, so none of the settings below reach the engine unless at
            // least one item is selected.
            await AppState.Main.MainWindow.ShowMessageBoxUID("SelectAtLeastOneMessage", DialogIcon.Warning, DialogButtons.Ok);
            return;
        }

        // The combo holds an int, so the cast maps it back. For example, an Ask entry selected in
        // the list is written here as CoreConflictResolution.Ask.
        AppState.Main.Core.MigrationEngine.ConflictResolutionMethod = (CoreConflictResolution)ViewModel.ConflictResolutionCombo_SelectedValue;

        // Apply checkbox
        AppState.Main.Core.MigrationEngine.VerifyFileIntegrity = this.ViewModel.VerifyFileIntegrity;

        // Only Ask needs a resolver to respond during the migration. Any other mode clears the
        // resolver so that no stale controller reference is left on the engine.
        if (AppState.Main.Core.MigrationEngine.ConflictResolutionMethod == CoreConflictResolution.Ask)
        {
            // Let the controller handle the callbacks.
            AppState.Main.Core.MigrationEngine.ConflictResolver = AppState.Main.Controller;
        }
        else
        {
            // No conflict resolver is needed.
            AppState.Main.Core.MigrationEngine.ConflictResolver = null;
        }

        // The engine's settings are all assigned before this call so the migration starts with the
        // choices made on this page.
        AppState.Main.Controller.StartMigration();
    }

    private async void AddFolderButton_Click(object sender, RoutedEventArgs e)
    {
        CoreMigrationDirection migrationDirection = AppState.Main.Core.MigrationEngine.MigrationDirection;
        SelectFoldersDialog dialog;
        // The direction decides which side of the dialog is local. Source2Destination gives a
        // local left and a remote right, and any other value swaps them.
        if (migrationDirection == CoreMigrationDirection.Source2Destination)
        {
            dialog = new SelectFoldersDialog(TransferDialogMode.Migration, FileSystemType.Local, FileSystemType.Remote);
        }
        else
        {
            dialog = new SelectFoldersDialog(TransferDialogMode.Migration, FileSystemType.Remote, FileSystemType.Local);
        }

        DialogResult result = await AppState.Main.MainWindow.ShowContentDialog(dialog, ResourceLoaderUtil.LoadString("AddFolder"), DialogButtons.OK_Cancel);

        if (result == DialogResult.OK)
        {
            string sourceFolder = dialog.LeftFolderPath;
            string destFolder = dialog.RightFolderPath;

            // If either path is blank or whitespace, the dialog result is dropped and no message
            // is shown.
            if (!string.IsNullOrWhiteSpace(sourceFolder) && !string.IsNullOrWhiteSpace(destFolder))
            {
                // A false result from the engine is reported to the user as a folder that was
                // already added.
                if (AppState.Main.Core.MigrationEngine.AddMigrationItem(sourceFolder, destFolder))
                {
                    RefreshTreeNodes();
                }
                else
                {
                    await AppState.Main.MainWindow.ShowMessageBoxUID("MigrationFolderAlreadyAddedMessage", DialogIcon.Warning, DialogButtons.Ok);
                }
            }
        }
    }

    private async void UseDefaultsButton_Click(object sender, RoutedEventArgs e)
    {
        // Nothing changes unless the user answers Yes. The integrity checkbox is not reset here.
        if (await AppState.Main.MainWindow.ShowMessageBoxUID("UseDefaultsMessage", DialogIcon.Warning, DialogButtons.Yes_No) == DialogResult.Yes)
        {
            ViewModel.ConflictResolutionCombo_SelectedValue = (int)CoreConflictResolution.Ask;
            // The tree is redrawn only when the engine reports that the reset changed the items.
            bool refreshed = AppState.Main.Core.MigrationEngine.ResetMigrationItems();
            if (refreshed)
            {
                RefreshTreeNodes();
            }
        }
    }

    private async void PropertiesButton_Click(object sender, RoutedEventArgs e)
    {
        CoreUiNode node = SelectionTreeCtrl.GetSelectedNode();
        if (node == null)
        {
            await AppState.Main.MainWindow.ShowMessageBoxUID("NotSelectedMessage", DialogIcon.Warning, DialogButtons.Ok);
            return;
        }

        // The node is tested as a drive task and then as a folder task. If both conversions
        // succeed, both dialogs open one after the other, and the final message is shown only when
        // neither one opened.
        bool handled = false;

        CoreDriveMigrationTask driveTask = CoreDriveMigrationTask.FromCoreUiNode(node);
        if (driveTask != null && driveTask.UserCanViewProperties)
        {
            handled = true;
            // The dialog is attached to the main window's XamlRoot so it can be shown over the
            // current content.
            DriveMappingDialog dialog = new DriveMappingDialog() 
            { 
                XamlRoot = AppState.Main.MainWindow.Content.XamlRoot
            };
            dialog.SourceDrive = driveTask.SourceDrive;
            dialog.DestDrive = driveTask.DestDrive;
            dialog.SourceDriveLabel = node.Name;
            dialog.Editable = driveTask.UserCanEditProperties;

            DialogResult result = await AppState.Main.MainWindow.ShowContentDialog(dialog, ResourceLoaderUtil.LoadString("DriveMapping"), DialogButtons.OK_Cancel);
            if (result == DialogResult.OK)
            {
                if (driveTask.UserCanEditProperties)
                {
                    // Update config on the fly.
                    if (!string.IsNullOrWhiteSpace(dialog.DestDrive) &&
                        !string.Equals(driveTask.DestDrive, dialog.DestDrive, StringComparison.OrdinalIgnoreCase))
                    {
                        driveTask.DestDrive = dialog.DestDrive.ToLower();
                    }
                }
            }
            else
            {
                // no modification
            }
        }

        CoreFolderMigrationTask folderTask = CoreFolderMigrationTask.FromCoreUiNode(node);
        if (folderTask != null && folderTask.UserCanViewProperties)
        {
            handled = true;
            FolderMappingDialog dialog = new FolderMappingDialog() 
            {
                XamlRoot = AppState.Main.MainWindow.Content.XamlRoot 
            };
            dialog.ViewModel.SourceFolder = folderTask.SourceFolder;
            dialog.ViewModel.DestFolder = folderTask.DestFolder;
            dialog.ViewModel.Editable = folderTask.UserCanEditProperties;
            DialogResult result = await AppState.Main.MainWindow.ShowContentDialog(dialog, ResourceLoaderUtil.LoadString("FolderMapping"), DialogButtons.OK_Cancel);
            if (result == DialogResult.OK)
            {
                // Even after OK, a read-only task stays unchanged. A new folder is stored exactly
                // as typed, with no case change.
                if (folderTask.UserCanEditProperties)
                {
                    // Update config on the fly.
                    if (!string.IsNullOrWhiteSpace(dialog.ViewModel.DestFolder) &&
                        !string.Equals(folderTask.DestFolder, dialog.ViewModel.DestFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        folderTask.DestFolder = dialog.ViewModel.DestFolder;
                    }
                }
            }
            else
            {
                // no modification
            }
        }

        if (!handled)
        {
            await AppState.Main.MainWindow.ShowMessageBoxUID("NoPropertiesMessage", DialogIcon.Warning, DialogButtons.Ok);
        }
    }
}
