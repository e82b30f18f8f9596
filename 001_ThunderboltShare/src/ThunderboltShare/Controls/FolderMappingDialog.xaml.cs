/*
 * User control, shown inside a content dialog, for choosing a destination folder. InitializeDialog
 * has to run first. It subscribes to the dialog's primary button and picks which side the folder
 * tree browses from the core migration direction. It then sets up the embedded folder selection
 * control and listens to that control's view model. From then on, each newly selected path is
 * copied into this control's own view model as DestFolder.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using System;
using System.ComponentModel;
using ThunderboltShare.View;
using ThunderboltShareCore;

namespace ThunderboltShare.Controls;

public sealed partial class FolderMappingDialog : Microsoft.UI.Xaml.Controls.UserControl, IDialogUserControl
{
    public FolderMappingDialogViewModel ViewModel = new FolderMappingDialogViewModel();
    public FolderMappingDialog()
    {
        this.InitializeComponent();
    }

    
    public bool InitializeDialog(Microsoft.UI.Xaml.Controls.ContentDialog dialog)
    {
        dialog.PrimaryButtonClick += Dialog_PrimaryButtonClick;

        // RemoteToLocal browses the local side and LocalToRemote browses the remote side. Any
        // other direction throws before the selector is touched.
        var rootType = FileSystemType.Local;
        if (AppState.Main.Core.MigrationEngine.MigrationDirection == CoreMigrationDirection.RemoteToLocal)
        {
            rootType = FileSystemType.Local;
        }
        else if (AppState.Main.Core.MigrationEngine.MigrationDirection == CoreMigrationDirection.LocalToRemote)
        {
            rootType = FileSystemType.Remote;
        }
        else
        {
            throw new InvalidOperationException("Invalid migration direction");
        }

        // Removes the selector's label, highlighted background and padding before it is
        // initialized.
        NewFolderSelectionControl.ViewModel.LabelVisibility = Visibility.Collapsed;
        NewFolderSelectionControl.ViewModel.IsHighlighted = false;
        NewFolderSelectionControl.ViewModel.GridPadding = new Thickness(0);
        NewFolderSelectionControl.Initialize(rootType, CoreFolderFilterType.Files, CoreDriveType.Local, false);
        NewFolderSelectionControl.ViewModel.PropertyChanged += FolderSelectionViewModel_PropertyChanged;
        return true;
    }

    private void FolderSelectionViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if( e.PropertyName == nameof(FolderSelectionControlViewModel.SelectedPath))
        {
            ViewModel.DestFolder = NewFolderSelectionControl.ViewModel.SelectedPath;
        }
    }

    private void Dialog_PrimaryButtonClick(Microsoft.UI.Xaml.Controls.ContentDialog sender, Microsoft.UI.Xaml.Controls.ContentDialogButtonClickEventArgs args)
    {
    }
}
