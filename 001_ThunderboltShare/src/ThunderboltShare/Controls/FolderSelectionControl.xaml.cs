/*
 * Shows a folder tree picker for either the local or the remote file system. Initialize picks the
 * file system and folder filter, records the drive mask and fills RootItems with optional user
 * profile folders followed by drives. Any folder node that has subfolders gets one placeholder
 * child so the tree draws an expander. Expanding a node whose only child is that placeholder swaps
 * it for the real subfolders, one level at a time. Invoking a folder writes its path and a
 * formatted label to ViewModel.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ThunderboltShare.View;
using ThunderboltShare.View.Display;

namespace ThunderboltShare.Controls
{
    public sealed partial class FolderSelectionControl : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so Label can take part in XAML binding; it defaults
        /// to an empty string.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(FolderSelectionControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// TreeView_ItemInvoked sets SelectedPath and SelectedPathLabel on this object each time a
        /// folder is invoked.
        /// </summary>
        public FolderSelectionControlViewModel ViewModel = new FolderSelectionControlViewModel();
        /// <summary>
        /// Set by Initialize before any node is created; every listing, path and existence call
        /// goes through it.
        /// </summary>
        CoreFileSystem? m_FileSystem = null;
        /// <summary>
        /// May be null, and then LoadSubfolders keeps every subfolder; root drives and profile
        /// folders are never filtered.
        /// </summary>
        CoreFolderFilter? m_FolderFilter = null;
        /// <summary>
        /// Holds the localized text once it is loaded; the text names placeholder nodes and is also
        /// the marker TreeView_Expanding compares against.
        /// </summary>
        string? m_LoadingPlaceholder = null;
        /// <summary>
        /// Flags mask: a drive is listed only when its type bit is set here, so with FIXED a
        /// removable drive is skipped before any volume query.
        /// </summary>
        CoreDriveType m_DriveTypeMask = CoreDriveType.FIXED; //Default drive type mask

        public FolderSelectionControl()
        {
            InitializeComponent();
            RootItems = new ObservableCollection<FileSystemItem>();
        }

        public ObservableCollection<FileSystemItem> RootItems { get; set; }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Loads the string on first access and caches it. If the loaded text is empty it is still
        /// cached as non-null, so every later access throws again.
        /// </summary>
        private string LoadingPlaceholder
        {
            get
            {
                if (m_LoadingPlaceholder == null)
                {
                    m_LoadingPlaceholder = ResourceLoaderUtil.Localize("Loading");
                }
                if (string.IsNullOrEmpty(m_LoadingPlaceholder))
                {
                    throw new InvalidOperationException("Cannot load loading placeholder string");
                }
                return m_LoadingPlaceholder;
            }
        }

        /// <summary>
        /// Any FileSystemType other than Local selects the remote file system. It always returns
        /// true, and calling it again rebuilds the roots because LoadRootNodes clears RootItems
        /// first.
        /// </summary>
        public bool Initialize(FileSystemType fileSystemType, CoreFolderFilterType filterType, CoreDriveType driveTypeMask, bool showUserProfileFolders)
        {
            m_DriveTypeMask = driveTypeMask;
            if (fileSystemType == FileSystemType.Local)
            {
                m_FileSystem = AppState.Main.Core.LocalFileSystem;
                m_FolderFilter = m_FileSystem.GetFolderFilter(filterType);
            }
            else
            {
                m_FileSystem = AppState.Main.Core.RemoteFileSystem;
                m_FolderFilter = m_FileSystem.GetFolderFilter(filterType);
            }
            LoadRootNodes(showUserProfileFolders);
            return true;
        }

        private void LoadRootNodes(bool showUserProfileFolders)
        {
            // Clearing first makes a repeated Initialize replace the roots rather than append to
            // them.
            RootItems.Clear();
            // Profile folders are added before the drives, so they sit above them in the tree.
            if (showUserProfileFolders)
            {
                AddUserProfileFolders();
            }
            // If GetDrives itself throws, the outer catch leaves only whatever profile folders
            // were already added.
            try
            {
                List<CoreDriveInfo> drives = m_FileSystem.GetDrives();
                foreach (var drive in drives)
                {
                    // a drive that cannot be read (e.g. a removable drive that is not ready) leaves out only itself
                    try
                    {
                        if (m_DriveTypeMask.HasFlag(drive.DriveType))
                        {
                            CoreVolumeInformation info = m_FileSystem.GetVolumeInformation_(drive.DriveRoot);
                            // The name is built from the drive and its volume information, and the
                            // root path is stored upper-cased.
                            var rootNode = new FileSystemItem
                            {
                                Name = FileDisplay.GetDriveDisplayName(drive, info),
                                FullPath = drive.DriveRoot.ToUpper(),
                                IsFolder = true,
                                hIcon = FileDisplay.GetDriveHICON(drive),
                            };

                            // Add temporary node so expander appears
                            if (HasSubfolders(drive.DriveRoot))
                            {
                                rootNode.Children.Add(new FileSystemItem { Name = LoadingPlaceholder });
                            }

                            // A drive is added only after the volume query, icon and subfolder
                            // check have run; an exception in any of them skips this drive alone.
                            RootItems.Add(rootNode);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void AddUserProfileFolders()
        {
            AddUserProfileFolder("Documents", "%CSIDL_MYDOCUMENTS%", CoreSystemIcon.Folder);
            AddUserProfileFolder("Desktop", "%CSIDL_DESKTOP%", CoreSystemIcon.FolderDesktop);
            AddUserProfileFolder("Downloads", "%CSIDL_DOWNLOADS%", CoreSystemIcon.FolderDownload);
            AddUserProfileFolder("Music", "%CSIDL_MYMUSIC%", CoreSystemIcon.FolderMusic);
            AddUserProfileFolder("Pictures", "%CSIDL_MYPICTURES%", CoreSystemIcon.FolderPicture);
            AddUserProfileFolder("Videos", "%CSIDL_MYVIDEO%", CoreSystemIcon.FolderVideo);
        }

        /// <summary>
        /// The first argument is a resource key for the display name, not a path. The folder is
        /// skipped silently when the expanded path is blank or does not exist.
        /// </summary>
        private void AddUserProfileFolder(string displayNameResourceID, string originalPath, CoreSystemIcon systemIcon)
        {
            Util.IfNullOrEmptyThrow(displayNameResourceID);
            Util.IfNullOrEmptyThrow(originalPath);

            string displayName = ResourceLoaderUtil.Localize(displayNameResourceID);
            string expandedPath = m_FileSystem.ExpandEnvironmentVariables(originalPath);
            if (!string.IsNullOrWhiteSpace(expandedPath) && m_FileSystem.FolderExists(expandedPath))
            {
                var rootNode = new FileSystemItem
                {
                    Name = displayName,
                    FullPath = expandedPath,
                    IsFolder = true,
                    hIcon = AppState.Main.Core.GetSystemIcon(systemIcon)
                };

                // Add temporary node so expander appears
                if (HasSubfolders(expandedPath))
                {
                    rootNode.Children.Add(new FileSystemItem { Name = LoadingPlaceholder });
                }
                RootItems.Add(rootNode);
            }
        }

        /// <summary>
        /// Returns false for a null list, an empty list or any exception, so an unreadable folder
        /// shows no expander. It counts subfolders before any filter, so a node can show an
        /// expander whose children are all filtered out.
        /// </summary>
        private bool HasSubfolders(string path)
        {
            try
            {
                var subfolders = m_FileSystem.GetSubFolders(path);
                if (subfolders == null)
                {
                    return false;
                }
                return subfolders.Count > 0;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Removing the placeholder first means that a null listing or an exception leaves the node
        /// with no children. TreeView_Expanding will then not load it again.
        /// </summary>
        private void LoadSubfolders(FileSystemItem parent)
        {
            parent.Children.Clear();
            try
            {
                var subfolders = m_FileSystem.GetSubFolders(parent.FullPath);
                if (subfolders == null)
                {
                    return;
                }

                foreach (CoreFileInfo info in subfolders)
                {
                    var childNode = new FileSystemItem
                    {
                        Name = info.Name,
                        FullPath = m_FileSystem.CombinePath(parent.FullPath, info.Name),
                        IsFolder = true,
                        hIcon = AppState.Main.Core.GetSystemIcon(CoreSystemIcon.FolderClosed)
                    };
                    // The filter sees both the combined path and the raw file info. Each kept
                    // child gets its own placeholder, so the tree grows one level per expansion.
                    if (m_FolderFilter == null || m_FolderFilter.ShouldShowFolder(childNode.FullPath, info))
                    {
                        if (HasSubfolders(childNode.FullPath))
                        {
                            childNode.Children.Add(new FileSystemItem { Name = LoadingPlaceholder });
                        }

                        parent.Children.Add(childNode);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads only while the sole child is the placeholder, so expanding a node a second time
        /// keeps its loaded children.
        /// </summary>
        private void TreeView_Expanding(TreeView sender, TreeViewExpandingEventArgs args)
        {
            if (args.Node.Content is FileSystemItem item &&
                item.IsFolder &&
                item.Children.Count == 1 &&
                item.Children[0].Name == LoadingPlaceholder)
            {
                LoadSubfolders(item);
            }
        }

        /// <summary>
        /// Only folder items update the selection. The localized template receives the full path as
        /// its first format argument.
        /// </summary>
        private void TreeView_ItemInvoked(TreeView sender, TreeViewItemInvokedEventArgs args)
        {
            if (args.InvokedItem is FileSystemItem item && item.IsFolder)
            {
                ViewModel.SelectedPathLabel = string.Format(ResourceLoaderUtil.Localize("SelectedFolderLabel"), item.FullPath);
                ViewModel.SelectedPath = item.FullPath;
            }
        }
    }
}
