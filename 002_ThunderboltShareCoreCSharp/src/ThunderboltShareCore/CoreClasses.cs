/*
 * Defines managed wrappers around native sync, migration, file-system, folder-filter and UI-node
 * objects, plus plain data classes that carry file, folder, drive, volume, license, statistics and
 * policy values. Each wrapper holds a raw pointer to its native counterpart and uses the same
 * IDisposable sequence: Dispose() calls Dispose(true), which calls ReleaseNative, then suppresses
 * finalization and keeps the object alive until the release returns. Most data classes are fixed
 * at construction, and several constructors reject null strings or objects by throwing
 * NullReferenceException. CoreSyncReport, CoreChannelStatistics and CoreGroupPolicySettings are
 * mutable holders filled in after construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace ThunderboltShare
{
    ////
    /// CoreUiNode wrapper class
    ////
    public unsafe partial class CoreUiNode : IDisposable
    {
        /// <summary>
        /// Raw pointer to the wrapped native UI node; the garbage collector neither tracks nor
        /// frees the memory it points to.
        /// </summary>
        private Base.NativeUiNode* m_pUiNode;
        /// <summary>
        /// Parent and Children return these fields directly, so the list from Children is the live
        /// list and changing it changes this node's children.
        /// </summary>
        private CoreUiNode m_Parent;
        private List<CoreUiNode> m_Children;


        public CoreUiNode Parent { get { return m_Parent; } }
        public List<CoreUiNode> Children { get { return m_Children; } }


        /// <summary>
        /// Calls ReleaseNative only when disposing is true; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        /// <summary>
        /// Releases through Dispose(true), tells the runtime that no finalizer needs to run, then
        /// calls KeepAlive so the object cannot be collected before the release has finished.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }



    ////
    /// Drive info class
    ////
    public class CoreDriveInfo
    {
        private string m_DriveRoot;
        private CoreDriveType m_DriveType;


        /// <summary>
        /// Only driveRoot is checked; a null root throws NullReferenceException rather than
        /// ArgumentNullException, so callers that handle argument errors must catch that type.
        /// </summary>
        public CoreDriveInfo(string driveRoot, CoreDriveType driveType)
        {
            if (driveRoot == null)
            {
                throw new NullReferenceException("Argument driveRoot is NULL");
            }

            m_DriveRoot = driveRoot;
            m_DriveType = driveType;
        }


        public string DriveRoot { get { return m_DriveRoot; } }
        public CoreDriveType DriveType { get { return m_DriveType; } }
    }



    ////
    /// File info class
    ////
    public class CoreFileInfo
    {
        private string m_Name;
        private ulong m_Size;
        private DateTime m_LastWriteTime;
        private DateTime m_LastAccessTime;
        private DateTime m_CreationTime;
        private uint m_Attributes;


        /// <summary>
        /// Only name is null-checked; size, times and attribute bits are stored as given, and since
        /// DateTime is a value type the stored times can never be null.
        /// </summary>
        public CoreFileInfo(string name, ulong size, DateTime lastWriteTime, DateTime lastAccessTime, DateTime creationTime, uint attributes)
        {
            if (name == null)
            {
                throw new NullReferenceException("Argument name is NULL");
            }

            m_Name = name;
            m_Size = size;
            m_LastWriteTime = lastWriteTime;
            m_LastAccessTime = lastAccessTime;
            m_CreationTime = creationTime;
            m_Attributes = attributes;
        }


        public string Name { get { return m_Name; } }
        public ulong Size { get { return m_Size; } }
        public DateTime LastWriteTime { get { return m_LastWriteTime; } }
        public DateTime LastAccessTime { get { return m_LastAccessTime; } }
        public DateTime CreationTime { get { return m_CreationTime; } }
        public uint Attributes { get { return m_Attributes; } }
    }



    ////
    /// File system info class
    ////
    public class CoreFileSystemInfo
    {
        private CoreOperatingSystemType m_OSType;
        private string m_PathSeparator;
        private string m_InvalidFileNameChars;
        private uint m_Flags;


        /// <summary>
        /// No argument is checked, so PathSeparator and InvalidFileNameChars are null whenever the
        /// caller passes null.
        /// </summary>
        public CoreFileSystemInfo(CoreOperatingSystemType osType, string pathSeparator, string invalidFileNameChars, uint flags)
        {
            m_OSType = osType;
            m_PathSeparator = pathSeparator;
            m_InvalidFileNameChars = invalidFileNameChars;
            m_Flags = flags;
        }


        public CoreOperatingSystemType OSType { get { return m_OSType; } }
        public string PathSeparator { get { return m_PathSeparator; } }
        public string InvalidFileNameChars { get { return m_InvalidFileNameChars; } }
        public uint Flags { get { return m_Flags; } }
    }



    ////
    /// Volume information
    ////
    public class CoreVolumeInformation
    {
        private string m_Name;
        private ulong m_TotalBytes;
        private ulong m_FreeBytes;


        /// <summary>
        /// The parameter order is free bytes before total bytes, the reverse of the field order;
        /// swapping them at a call site still compiles because both are ulong. Name is not
        /// null-checked.
        /// </summary>
        public CoreVolumeInformation(string name, ulong freeBytes, ulong totalBytes)
        {
            m_Name = name;
            m_FreeBytes = freeBytes;
            m_TotalBytes = totalBytes;
        }


        public string Name { get { return m_Name; } }
        public ulong FreeBytes { get { return m_FreeBytes; } }
        public ulong TotalBytes { get { return m_TotalBytes; } }
    }



    ////
    /// Folder filter
    ////
    public unsafe partial class CoreFolderFilter : IDisposable
    {        
        /// <summary>
        /// Raw pointer to the native folder filter; Dispose(true) hands cleanup to ReleaseNative.
        /// </summary>
        private Base.NativeFolderFilter* m_FolderFilter;


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        /// <summary>
        /// Same disposal sequence as CoreUiNode.Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }


    public unsafe partial class CoreFileSystem : ICoreFileSystem, IDisposable
    {
        /// <summary>
        /// Raw pointer to the native file system behind this ICoreFileSystem implementation.
        /// </summary>
        private Base.NativeFileSystem* m_FileSystem;


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }



    ////
    /// Folder info
    ////
    public class CoreFolder
    {
        private string m_ComputerName;
        private string m_FullPath;
        private string m_DirName;


        /// <summary>
        /// Local form: ComputerName is set to an empty string rather than null, so with either
        /// constructor ComputerName is never null.
        /// </summary>
        public CoreFolder(string fullPath, string dirName)
        {
            if (fullPath == null)
            {
                throw new NullReferenceException("Argument fullPath is NULL");
            }

            if (dirName == null)
            {
                throw new NullReferenceException("Argument dirName is NULL");
            }

            m_ComputerName = "";
            m_FullPath = fullPath;
            m_DirName = dirName;
        }


        /// <summary>
        /// Checks all three strings in order, so the first null argument decides which message the
        /// exception carries.
        /// </summary>
        public CoreFolder(string computerName, string fullPath, string dirName)
        {
            if (computerName == null)
            {
                throw new NullReferenceException("Argument computerName is NULL");
            }

            if (fullPath == null)
            {
                throw new NullReferenceException("Argument fullPath is NULL");
            }

            if (dirName == null)
            {
                throw new NullReferenceException("Argument dirName is NULL");
            }

            m_ComputerName = computerName;
            m_FullPath = fullPath;
            m_DirName = dirName;
        }


        public string ComputerName { get { return m_ComputerName; } }
        public string FullPath { get { return m_FullPath; } }
        public string DirName { get { return m_DirName; } }
    }



    ////
    /// Folder-item info
    ////
    public class CoreFolderItem
    {
        /// <summary>
        /// First and Last are never assigned by this class's constructors, which set only File or
        /// Directory.
        /// </summary>
        public enum CoreFolderItemType
        {
            File,
            Directory,
            First,
            Last
        }


        /// <summary>
        /// Exactly one of m_Folder and m_FileInfo is set, matching the item type; the other stays
        /// null, so Folder is null for file items and FileInfo is null for directory items.
        /// </summary>
        private CoreFolderItemType m_FolderItemType;
        private CoreFolder m_Folder;
        private CoreFileInfo m_FileInfo;


        public CoreFolderItem(CoreFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new NullReferenceException("Argument fileInfo is NULL");
            }

            // The type is fixed here and has no setter, so a file item can never become a
            // directory item.
            m_FolderItemType = CoreFolderItemType.File;
            m_FileInfo = fileInfo;
        }


        public CoreFolderItem(CoreFolder folder)
        {
            if (folder == null)
            {
                throw new NullReferenceException("Argument folder is NULL");
            }

            m_FolderItemType = CoreFolderItemType.Directory;
            m_Folder = folder;
        }


        public CoreFolderItemType FolderItemType { get { return m_FolderItemType; } }
        public CoreFolder Folder { get { return m_Folder; } }
        public CoreFileInfo FileInfo { get { return m_FileInfo; } }


        /// <summary>
        /// Takes the name from whichever object the item holds: file items return FileInfo.Name and
        /// directory items return Folder.DirName. Any other type value gives an empty string
        /// instead of throwing.
        /// </summary>
        public string ItemName
        { 
            get
            {
                if (m_FolderItemType == CoreFolderItemType.File)
                {
                    return m_FileInfo.Name;
                }

                if (m_FolderItemType == CoreFolderItemType.Directory)
                {
                    return m_Folder.DirName;
                }

                return "";
            }
        }

    }



    ////
    /// Sync report class
    ////
    public class CoreSyncReport : IDisposable
    {
        /// <summary>
        /// Every field starts at its default value (zero counters, null strings, DateTime.MinValue
        /// times), because the constructor sets nothing; callers fill the report through the
        /// setters.
        /// </summary>
        private CoreSyncResult m_SyncResult;
        private string m_ErrorMessage;
        private DateTime m_BeginTime;
        private DateTime m_EndTime;
        private ulong m_SentBytes;
        private ulong m_ReceivedBytes;
        private uint m_SendSuccesses;
        private uint m_SendFailures;
        private uint m_ReceiveSuccesses;
        private uint m_ReceiveFailures;
        private string m_LogFileName;


        public CoreSyncReport()
        {
        }


        public CoreSyncResult SyncResult { get { return m_SyncResult; } set { m_SyncResult = value; } }
        public string ErrorMessage { get { return m_ErrorMessage; } set { m_ErrorMessage = value; } }
        public DateTime BeginTime { get { return m_BeginTime; } set { m_BeginTime = value; } }
        public DateTime EndTime { get { return m_EndTime; } set { m_EndTime = value; } }
        public ulong SentBytes { get { return m_SentBytes; } set { m_SentBytes = value; } }
        public ulong ReceivedBytes { get { return m_ReceivedBytes; } set { m_ReceivedBytes = value; } }
        public uint SendSuccesses { get { return m_SendSuccesses; } set { m_SendSuccesses = value; } }
        public uint SendFailures { get { return m_SendFailures; } set { m_SendFailures = value; } }
        public uint ReceiveSuccesses { get { return m_ReceiveSuccesses; } set { m_ReceiveSuccesses = value; } }
        public uint ReceiveFailures { get { return m_ReceiveFailures; } set { m_ReceiveFailures = value; } }
        public string LogFileName { get { return m_LogFileName; } set { m_LogFileName = value; } }


        /// <summary>
        /// Nothing to release here, because the report holds only managed values.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }



    ////
    /// Sync engine class
    ////
    public unsafe partial class CoreSyncEngine : IDisposable
    {
        /// <summary>
        /// Native engine pointer; IsAtLeastOneItemSelected calls GC.KeepAlive(this) on both return
        /// paths so the wrapper stays reachable while native calls through this pointer run.
        /// </summary>
        private PCSyncLib.CSyncEngine* m_pSyncEngine;
        private Base.NativeProgressConverter* m_ProgressConverter;
        /// <summary>
        /// Starts false and is exposed read-only through HaveLoadedSyncSettings.
        /// </summary>
        private bool m_bHaveLoadedSyncSettings;


        /// <summary>
        /// A null root yields null; otherwise the root is handed to ConvertUiNode with a null
        /// parent argument.
        /// </summary>
        internal static CoreUiNode? ConvertUiNodes(UIBase.IUiNode* uiNode)
        {
            if (uiNode == null)
            {
                return null;
            }

            return ConvertUiNode(uiNode, null);
        }


        /// <summary>
        /// Gets the root of the native engine's UI tree and reports whether its selected count is
        /// above zero. A null root counts as nothing selected. Example: a count of 0 returns false
        /// and a count of 3 returns true.
        /// </summary>
        public bool IsAtLeastOneItemSelected()
        {
            UIBase.IUiNode* pUiNode = m_pSyncEngine->GetUiNodes();

            if (pUiNode != null)
            {
                uint selectedCount = pUiNode->GetSelectedCount();

                if (selectedCount > 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }


        public bool HaveLoadedSyncSettings { get { return m_bHaveLoadedSyncSettings; } }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        /// <summary>
        /// Same disposal sequence as CoreUiNode.Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }



    ////
    /// Drive-migration task class
    ////
    public unsafe partial class CoreDriveMigrationTask : IDisposable
    {
        /// <summary>
        /// Internal rather than private, so other code in this assembly can read the native task
        /// pointer directly.
        /// </summary>
        internal Base.NativeDriveMigrationTask* m_DriveMigrationTask;


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }


    ////
    /// Folder-migration task class
    ////
    public unsafe partial class CoreFolderMigrationTask : IDisposable
    {
        /// <summary>
        /// Internal, like the drive-migration task pointer, so code in the same assembly can reach
        /// the native task.
        /// </summary>
        internal Base.NativeFolderMigrationTask* m_FolderMigrationTask;


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }



    ////
    /// Migration engine class
    ////
    public unsafe partial class CoreMigrationEngine : IDisposable
    {
        /// <summary>
        /// Like CoreSyncEngine, it wraps a native engine pointer, but it holds two separate
        /// progress converter pointers.
        /// </summary>
        private PCSyncLib.CMigrationEngine* m_pMigrationEngine;
        private Base.NativeProgressConverter* m_ProgressConverter;
        private Base.NativeProgressConverter* m_ScanProgressConverter;


        /// <summary>
        /// Same check as CoreSyncEngine.IsAtLeastOneItemSelected, run against the migration
        /// engine's UI tree: a null tree or a zero selected count gives false.
        /// </summary>
        public bool IsAtLeastOneItemSelected()
        {
            UIBase.IUiNode* pUiNode = m_pMigrationEngine->GetUiNodes();

            if (pUiNode != null)
            {
                uint selectedCount = pUiNode->GetSelectedCount();

                if (selectedCount > 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }



    ////
    /// License status class
    ////
    public class LicenseStatus : IDisposable
    {
        /// <summary>
        /// Several names are aliases that share a value: UNKNOWN and CheckingStatus equal Checking
        /// (0), NO_LICENSE equals NotLicensed (1), and Licensed equals ThunderboltDevice (2). So
        /// LicenseType == Licensed is true only for ThunderboltDevice and never for System,
        /// Override or any later value.
        /// </summary>
        public enum LicenseStatusType
        {
            Checking,
            NotLicensed,
            ThunderboltDevice,
            SystemFirmwareBit,
            System,
            ConnectedPC,
            Override,
            Local,
            UNKNOWN = Checking,
            CheckingStatus = Checking,
            NO_LICENSE = NotLicensed,
            Licensed = ThunderboltDevice,
        }

        /// <summary>
        /// Bit flags that can be combined; for example Regular | EnhancedClipboard has the value 5,
        /// so testing for a feature needs a bitwise check rather than an equality test.
        /// </summary>
        [Flags]
        public enum LicenseFeatures
        {
            None = 0,
            Regular = 1,
            Express = 2,
            EnhancedClipboard = 4,
        }


        private bool m_IsLicensed;
        private LicenseStatusType m_LicenseType;
        private LicenseFeatures m_LicenseFeatures;
        private string m_Description;
        private string m_FeatureDescriptions;


        /// <summary>
        /// Stores every value as given without checks. IsLicensed is kept apart from licenseType,
        /// so the two are not forced to agree.
        /// </summary>
        public LicenseStatus(bool isLicensed, LicenseStatusType licenseType, LicenseFeatures licenseFeatures, string description, string featureDescriptions)
        {
            m_IsLicensed = false;

            m_IsLicensed = isLicensed;
            m_LicenseType = licenseType;
            m_LicenseFeatures = licenseFeatures;
            m_Description = description;
            m_FeatureDescriptions = featureDescriptions;
        }


        /// <summary>
        /// Empty because the class holds only managed values, so Dispose(true) has nothing to
        /// release.
        /// </summary>
        private void ReleaseNative()
        {
        }


        public LicenseStatusType LicenseType { get { return m_LicenseType; } }
        public LicenseFeatures Features { get { return m_LicenseFeatures; } }
        public bool IsLicensed { get { return m_IsLicensed; } }
        public string Description { get { return m_Description; } }
        public string FeatureDescriptions { get { return m_FeatureDescriptions; } }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }



    ////
    /// Statistics class
    ////
    public class CoreChannelStatistics : IDisposable
    {
        /// <summary>
        /// Public mutable counters. The constructor zeroes them, which is also their default value,
        /// and any code holding the object can change them.
        /// </summary>
        public ulong BytesSent;
        public ulong BytesReceived;
        public ulong PacketsSent;
        public ulong PacketsReceived;
        public ulong PayloadBytesSent;
        public ulong PayloadBytesReceived;
        public ulong UncompressedBytesSent;
        public ulong CompressedBytesSent;
        public ulong UncompressedBytesReceived;
        public ulong CompressedBytesReceived;


        public CoreChannelStatistics()
        {
            BytesSent = 0;
            BytesReceived = 0;
            PacketsSent = 0;
            PacketsReceived = 0;
            PayloadBytesSent = 0;
            PayloadBytesReceived = 0;
            UncompressedBytesSent = 0;
            CompressedBytesSent = 0;
            UncompressedBytesReceived = 0;
            CompressedBytesReceived = 0;
        }


        /// <summary>
        /// Nothing to release; unlike the native wrappers, Dispose here does not call GC.KeepAlive.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }



    ////
    /// Group-policy settings class
    ////
    public class CoreGroupPolicySettings
    {
        /// <summary>
        /// Each flag starts false, so every feature counts as allowed until code in this assembly
        /// sets a flag. The constructor and all setters are internal, so outside callers can only
        /// read the values.
        /// </summary>
        private bool m_DisableApp;
        private bool m_DisableCableDetection;
        private bool m_DisableRemoteConnect;
        private bool m_DisableDragAndDrop;
        private bool m_DisableSync;
        private bool m_DisableMigration;
        private bool m_DisableLan;


        internal CoreGroupPolicySettings()
        {
            m_DisableApp = false;
            m_DisableCableDetection = false;
            m_DisableRemoteConnect = false;
            m_DisableDragAndDrop = false;
            m_DisableSync = false;
            m_DisableMigration = false;
            m_DisableLan = false;
        }


        public bool DisableApp { get { return m_DisableApp; } internal set { m_DisableApp = value; } }
        public bool DisableCableDetection { get { return m_DisableCableDetection; } internal set { m_DisableCableDetection = value; } }
        public bool DisableRemoteConnect { get { return m_DisableRemoteConnect; } internal set { m_DisableRemoteConnect = value; } }
        public bool DisableDragAndDrop { get { return m_DisableDragAndDrop; } internal set { m_DisableDragAndDrop = value; } }
        public bool DisableSync { get { return m_DisableSync; } internal set { m_DisableSync = value; } }
        public bool DisableMigration { get { return m_DisableMigration; } internal set { m_DisableMigration = value; } }
        public bool DisableLan { get { return m_DisableLan; } internal set { m_DisableLan = value; } }
    }
}
