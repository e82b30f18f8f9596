// Stand-in for the native engine's file systems (Base) of this computer and of the other computer. The other
// computer runs on this machine, so its file system is this machine's disks seen with its own user folders.
using System.Text.RegularExpressions;
using ThunderboltShare;

namespace ThunderboltShareNative
{
    internal sealed class FileSystem
    {
        // the known folders the app asks for, by the names the engine keeps them under
        private static readonly Dictionary<string, string> s_KnownFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "CSIDL_MYDOCUMENTS", "Documents" },
            { "CSIDL_PERSONAL", "Documents" },
            { "CSIDL_DESKTOP", "Desktop" },
            { "CSIDL_DESKTOPDIRECTORY", "Desktop" },
            { "CSIDL_DOWNLOADS", "Downloads" },
            { "CSIDL_MYMUSIC", "Music" },
            { "CSIDL_MYPICTURES", "Pictures" },
            { "CSIDL_MYVIDEO", "Videos" },
        };

        private readonly AppContainer m_App;

        public FileSystem(AppContainer app, bool isRemote)
        {
            m_App = app;
            IsRemote = isRemote;
        }

        public bool IsRemote { get; }

        public Dictionary<string, string> UserFolders => IsRemote ? m_App.RemoteUserFolders : m_App.UserFolders;

        public List<CoreDriveInfo> GetDrives()
        {
            var drives = new List<CoreDriveInfo>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                CoreDriveType? type = drive.DriveType switch
                {
                    DriveType.Fixed => CoreDriveType.FIXED,
                    DriveType.Removable => CoreDriveType.DRIVE_REMOVABLE,
                    DriveType.Network => CoreDriveType.DRIVE_NETWORK,
                    DriveType.CDRom => CoreDriveType.DRIVE_CDROM,
                    DriveType.Ram => CoreDriveType.DRIVE_RAMDISK,
                    _ => null
                };
                if (type != null && drive.IsReady && Directory.Exists(drive.RootDirectory.FullName))
                {
                    drives.Add(new CoreDriveInfo(drive.RootDirectory.FullName, type.Value));
                }
            }
            return drives;
        }

        public CoreVolumeInformation GetVolumeInformation(string driveRoot)
        {
            try
            {
                var drive = new DriveInfo(driveRoot);
                return new CoreVolumeInformation(drive.VolumeLabel, (ulong)drive.AvailableFreeSpace, (ulong)drive.TotalSize);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                return null;
            }
        }

        public List<CoreFileInfo> GetSubFolders(string path)
        {
            var folders = new List<CoreFileInfo>();
            try
            {
                foreach (DirectoryInfo folder in new DirectoryInfo(path).EnumerateDirectories().OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase))
                {
                    folders.Add(new CoreFileInfo(folder.Name, 0, folder.LastWriteTime, folder.LastAccessTime, folder.CreationTime, (uint)folder.Attributes));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                NativeModule.LogError("Cannot list the folders of " + path + ": " + ex.Message);
            }
            return folders;
        }

        public string CombinePath(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        // Expands %CSIDL_...% to this computer's (or the other computer's) user folders, then the environment;
        // a path with a folder that is not known expands to ""
        public string ExpandEnvironmentVariables(string path)
        {
            bool unknown = false;
            Dictionary<string, string> userFolders = UserFolders;
            string expanded = Regex.Replace(path, "%(CSIDL_[A-Z]+)%", match =>
            {
                if (s_KnownFolders.TryGetValue(match.Groups[1].Value, out string name) && userFolders.TryGetValue(name, out string folder))
                {
                    return folder;
                }
                unknown = true;
                return "";
            });
            return unknown ? "" : Environment.ExpandEnvironmentVariables(expanded);
        }

        public bool FolderExists(string path)
        {
            return Directory.Exists(path);
        }

        // A folder can be synced when it exists and is not a drive root, a system folder, the engine's home or its logs
        public bool IsValidSyncFolder(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                return false;
            }
            string full = Trim(Path.GetFullPath(path));
            if (full.Length == 0 || full == Trim(Path.GetPathRoot(full) ?? "") || string.Equals(full, Trim(m_App.Home), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var protectedFolders = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                EngineHome.LogsFolder(m_App.Home),
            };
            foreach (string folder in protectedFolders)
            {
                string root = Trim(folder);
                if (root.Length > 0 && (string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                    || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }
            }
            return true;
        }

        private static string Trim(string path)
        {
            return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        public FolderFilter GetFolderFilter(CoreFolderFilterType filterType)
        {
            return new FolderFilter(this, filterType);
        }
    }

    internal sealed class FolderFilter
    {
        private readonly FileSystem m_FileSystem;
        private readonly CoreFolderFilterType m_FilterType;

        public FolderFilter(FileSystem fileSystem, CoreFolderFilterType filterType)
        {
            m_FileSystem = fileSystem;
            m_FilterType = filterType;
        }

        // Hidden and system folders are never shown; a folder-only pick also hides folders that cannot be synced
        public bool ShouldShowFolder(string fullPath, CoreFileInfo info)
        {
            var attributes = (FileAttributes)info.Attributes;
            if ((attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
            {
                return false;
            }
            return m_FilterType == CoreFolderFilterType.Files || m_FileSystem.IsValidSyncFolder(fullPath);
        }
    }
}
