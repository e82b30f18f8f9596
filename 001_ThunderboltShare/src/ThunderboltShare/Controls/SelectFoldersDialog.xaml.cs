/*
 * A dialog body with two folder pickers. Their labels depend on the mode: local and remote
 * computer for Sync, source and destination for Migration. Each picker shows folders only and is
 * set to its own file system type. InitializeDialog hooks the host dialog's primary button so that
 * ValidateDialog runs first. A failed check shows a localized message in the error info bar and
 * cancels the close. Labels are set only in the constructor, but the public Mode setter still
 * changes which checks run later.
 */
using ThunderboltShare.View;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace ThunderboltShare.Controls;

/// <summary>
/// Chooses which core file system a picker browses; GetFileSystem maps each value to the matching
/// file system.
/// </summary>
public enum FileSystemType
{
    Local,
    Remote,
}

public enum TransferDialogMode
{
    Sync,
    Migration
}

public sealed partial class SelectFoldersDialog : UserControl, IDialogUserControl
{
    /// <summary>
    /// Kept so that Migration validation checks each path against the file system its picker was
    /// set to.
    /// </summary>
    private FileSystemType m_LeftFileSystemType;
    private FileSystemType m_RightFileSystemType;

    public SelectFoldersDialog(TransferDialogMode mode, FileSystemType leftFileSystemType, FileSystemType rightFileSystemType)
    {
        InitializeComponent();
        Mode = mode;
        m_LeftFileSystemType = leftFileSystemType;
        m_RightFileSystemType = rightFileSystemType;
        var filterType = CoreFolderFilterType.FolderOnly;
        if (Mode is TransferDialogMode.Sync)
        {
            this.LeftFolderSelectionControl.Label = ResourceLoaderUtil.LoadString("LocalComputer");
            this.RightFolderSelectionControl.Label = ResourceLoaderUtil.LoadString("RemoteComputer");
        }
        else if (Mode is TransferDialogMode.Migration)
        {
            this.LeftFolderSelectionControl.Label = ResourceLoaderUtil.LoadString("Source");
            this.RightFolderSelectionControl.Label = ResourceLoaderUtil.LoadString("Destination");
        }
        this.LeftFolderSelectionControl.Initialize(m_LeftFileSystemType, filterType, CoreDriveType.Optical, true);
        this.RightFolderSelectionControl.Initialize(m_RightFileSystemType, filterType, CoreDriveType.Optical, true);
    }

    /// <summary>
    /// Local and Remote map to the file systems on AppState.Main.Core; any other value gives null.
    /// </summary>
    private static CoreFileSystem GetFileSystem(FileSystemType fileSystemType) => fileSystemType switch
    {
        FileSystemType.Local => AppState.Main.Core.LocalFileSystem,
        FileSystemType.Remote => AppState.Main.Core.RemoteFileSystem,
        _ => null
    };

    public TransferDialogMode Mode { set; get; }

    // Folder paths
    public string LeftFolderPath => this.LeftFolderSelectionControl?.ViewModel?.SelectedPath;
    /// <summary>
    /// Like LeftFolderPath, this reads null when the control or its view model is absent, and
    /// validation treats null as nothing selected.
    /// </summary>
    public string RightFolderPath => this.RightFolderSelectionControl?.ViewModel?.SelectedPath;

    /// <summary>
    /// Checks run in a fixed order and return at the first failure, so only that failure's message
    /// is shown.
    /// </summary>
    private bool ValidateDialog()
    {
        var leftFolderPath = this.LeftFolderPath;
        var rightFolderPath = this.RightFolderPath;

        // Sync checks the left path against the local file system and the right path against the
        // remote one, whatever types were passed to the constructor.
        if (Mode is TransferDialogMode.Sync)
        {
            if (string.IsNullOrWhiteSpace(leftFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("LocalFolderNotSelectedMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            if (string.IsNullOrWhiteSpace(rightFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("RemoteFolderNotSelectedMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            if (!AppState.Main.Core.LocalFileSystem.IsValidSyncFolder(leftFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("LocalFolderNotSafeMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            if (!AppState.Main.Core.RemoteFileSystem.IsValidSyncFolder(rightFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("RemoteFolderNotSafeMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }
        }
        else if (Mode is TransferDialogMode.Migration)
        {
            if (string.IsNullOrWhiteSpace(leftFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("SourceFolderNotSelectedMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            // Paths of three characters or fewer are rejected, such as "C:\" (length 3), while
            // "C:\A" (length 4) moves on to the next check.
            if (leftFolderPath.Length <= 3)
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("SourceDriveSelectedMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            if (string.IsNullOrWhiteSpace(rightFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("DestFolderNotSelectedMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            if (rightFolderPath.Length <= 3)
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("DestDriveSelectedMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            // Migration uses the stored types, so either side may be local or remote.
            var leftFileSystem = GetFileSystem(m_LeftFileSystemType);
            if (!leftFileSystem.IsValidSyncFolder(leftFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("SourceFolderNotSafeMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }

            var rightFileSystem = GetFileSystem(m_RightFileSystemType);
            if (!rightFileSystem.IsValidSyncFolder(rightFolderPath))
            {
                ErrorInfoBar.Message = ResourceLoaderUtil.Localize("DestFolderNotSafeMessage");
                ErrorInfoBar.IsOpen = true;
                return false;
            }
        }
        return true;
    }

    public bool InitializeDialog(Microsoft.UI.Xaml.Controls.ContentDialog dialog)
    {
        Util.IfNullThrow(dialog);
        dialog.PrimaryButtonClick += (sender, args) =>
        {
            // The deferral holds the close until validation ends, and finally completes it even if
            // validation throws; setting Cancel keeps the dialog open so the user can change the
            // folders.
            var deferral = args.GetDeferral();
            try
            {
                if (!ValidateDialog())
                    args.Cancel = true;

            }
            finally
            {
                deferral.Complete();
            }
        };
        // This always returns true, so it never reports that the dialog cannot be set up.
        return true;
    }
}
