/*
 * Dialog body that shows a source drive and lets the user pick a matching drive on the destination
 * file system. The caller sets the public properties, and the Loaded handler reads them to fill
 * the labels and the drive list. InitializeDialog hooks the primary button, so the chosen drive is
 * written back to DestDrive only on that click. A selection change looks up the volume again to
 * show its free and total space.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Collections.Generic;
using ThunderboltShare.View;
using ThunderboltShare.View.Display;

namespace ThunderboltShare.Controls;

public sealed partial class DriveMappingDialog : UserControl, IDialogUserControl
{
    /// <summary>
    /// Read when the control loads, so set these before it is shown.
    /// </summary>
    public string SourceDriveLabel { get; set; } = "";
    public string SourceDrive { get; set; } = "";
    public string DestDrive { get; set; } = "";
    public bool Editable { get; set; } = true;

    public DriveMappingDialog()
    {
        InitializeComponent();
        this.Loaded += DriveMappingDialog_Loaded;
    }

    private void DriveMappingDialog_Loaded(object sender, RoutedEventArgs e)
    {
        NameTextBlock.Text = SourceDriveLabel.GetNonNull();
        SourceDriveTextBlock.Text = SourceDrive.GetNonNull().ToUpper();

        LoadDrives();

    }

    private void LoadDrives()
    {
        List<DriveDisplayInfo> infos = [];
        // A drive with no volume information keeps its upper-cased root as its display name.
        foreach (var driveInfo in AppState.Main.Core.DestFileSystem.GetDrives())
        {
            var displayName = driveInfo.DriveRoot.ToUpper();
            var volumeInfo = AppState.Main.Core.DestFileSystem.GetVolumeInformation_(driveInfo.DriveRoot);
            if (volumeInfo != null)
            {
                displayName = FileDisplay.GetDriveDisplayName(driveInfo, volumeInfo);
            }
            infos.Add(new DriveDisplayInfo { Drive = driveInfo.DriveRoot.ToUpper(), DisplayName = displayName });
        }

        // Items show DisplayName, while SelectedValue reads and writes the upper-cased Drive
        // string.
        DestDriveComboBox.DisplayMemberPath = "DisplayName";
        DestDriveComboBox.SelectedValuePath = "Drive";

        DestDriveComboBox.ItemsSource = infos;
        // Upper-cased to match the Drive values built above, so a lower-case DestDrive still
        // preselects its entry.
        DestDriveComboBox.SelectedValue = DestDrive.ToUpper();

        if (!Editable)
        {
            DestDriveComboBox.IsEnabled = false;
        }
    }

    public bool InitializeDialog(ContentDialog dialog)
    {   
        // Returns true after attaching the handler, so DestDrive is only updated when the primary
        // button is pressed.
        dialog.PrimaryButtonClick += Dialog_PrimaryButtonClick;
        return true;
    }

    private void Dialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // Set to null if no drive is selected.
        DestDrive = DestDriveComboBox.SelectedValue as string;
    }

    private void DestDriveComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var driveLetter = DestDriveComboBox.SelectedValue as string;
        string driveFreeSpaceText = "";
        // Text stays empty when nothing is selected or the volume information is null.
        if (driveLetter != null)
        {
            var volumeInfo = AppState.Main.Core.DestFileSystem.GetVolumeInformation_(driveLetter);
            if (volumeInfo != null)
            {
                var freeSpaceText = CoreConverter.FormatByteSize((long)volumeInfo.FreeBytes);
                var totalSpaceText = CoreConverter.FormatByteSize((long)volumeInfo.TotalBytes);

                // The localized template receives the free size first and the total size second.
                driveFreeSpaceText = string.Format(ResourceLoaderUtil.Localize("DriveSizeDisplay"), freeSpaceText, totalSpaceText);
            }
        }
        DestDriveSizeTextBlock.Text = driveFreeSpaceText;
    }

    public class DriveDisplayInfo
    {
        public required string DisplayName { get; set; }
        public required string Drive { get; set; }
    }
}
