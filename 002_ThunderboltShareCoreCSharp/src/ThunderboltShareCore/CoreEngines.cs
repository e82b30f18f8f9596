/*
 * Managed wrappers that each hold a pointer to a native object and forward calls to its Impl:
 * selection-tree nodes, folder filters, file systems, the sync and migration engines, and
 * migration tasks. The engines turn the native node tree into CoreUiNode objects through the
 * recursive ConvertUiNode, and turn native reports into CoreSyncReport through ConvertSyncReport.
 * Each wrapper frees its native object in ReleaseNative and then nulls its pointer.
 * GetFolderFilter and both FromCoreUiNode factories create a new native wrapper on every call,
 * owned by the object they return. Starting a scan, sync or migration wraps the caller's
 * ICoreProgress in a native converter that stays in a field until the next start or the release.
 */
using System;
using System.Collections.Generic;
using ThunderboltShareNative;


namespace ThunderboltShare
{
    ////
    /// CoreUiNode: a node of an engine's selection tree
    ////
    public unsafe partial class CoreUiNode
    {
        /// <summary>
        /// Wraps the native node in a native object of its own, which ReleaseNative frees. parent
        /// is null for the root of a tree, and Children starts empty so that ConvertUiNode can fill
        /// it.
        /// </summary>
        internal CoreUiNode(UIBase.IUiNode* uiNode, CoreUiNode parent)
        {
            m_pUiNode = Base.NativeUiNode.Create(uiNode);
            m_Parent = parent;
            m_Children = new List<CoreUiNode>();
        }


        internal Base.NativeUiNode* NativeNode { get { return m_pUiNode; } }

        public string Name { get { return m_pUiNode->Impl.Name; } }
        /// <summary>
        /// Maps the node's native icon id to a system icon handle on every read; nothing is cached
        /// here.
        /// </summary>
        public nint Icon { get { return NativeModule.GetSystemIcon(m_pUiNode->Impl.Icon); } }
        /// <summary>
        /// Nullable, so a third state besides checked and unchecked passes to and from the native
        /// node unchanged. Setting it writes straight through to the native node.
        /// </summary>
        public bool? IsChecked { get { return m_pUiNode->Impl.IsChecked; } set { m_pUiNode->Impl.IsChecked = value; } }


        /// <summary>
        /// Frees the wrapper made in the constructor and clears the pointer, so a later property
        /// read fails on a null pointer rather than touching freed memory.
        /// </summary>
        private void ReleaseNative()
        {
            Base.NativeUiNode.Destroy(m_pUiNode);
            m_pUiNode = null;
        }
    }



    ////
    /// Folder filter
    ////
    public unsafe partial class CoreFolderFilter
    {
        /// <summary>
        /// Takes ownership of the native filter it is given; ReleaseNative destroys it.
        /// </summary>
        internal CoreFolderFilter(Base.NativeFolderFilter* folderFilter)
        {
            m_FolderFilter = folderFilter;
        }


        /// <summary>
        /// The native filter decides whether the folder at fullPath, described by info, is listed.
        /// </summary>
        public bool ShouldShowFolder(string fullPath, CoreFileInfo info)
        {
            return m_FolderFilter->Impl.ShouldShowFolder(fullPath, info);
        }


        private void ReleaseNative()
        {
            NativeObject.Destroy(m_FolderFilter);
            m_FolderFilter = null;
        }
    }



    ////
    /// File system of this computer or of the other computer
    ////
    public unsafe partial class CoreFileSystem
    {
        internal CoreFileSystem(Base.NativeFileSystem* fileSystem)
        {
            m_FileSystem = fileSystem;
        }


        /// <summary>
        /// These members forward to the native file system and keep no copy, so each result
        /// reflects the native state at the time of the call.
        /// </summary>
        public List<CoreDriveInfo> GetDrives() { return m_FileSystem->Impl.GetDrives(); }
        public CoreVolumeInformation GetVolumeInformation_(string driveRoot) { return m_FileSystem->Impl.GetVolumeInformation(driveRoot); }
        public List<CoreFileInfo> GetSubFolders(string path) { return m_FileSystem->Impl.GetSubFolders(path); }
        public string CombinePath(string path1, string path2) { return m_FileSystem->Impl.CombinePath(path1, path2); }
        public string ExpandEnvironmentVariables(string path) { return m_FileSystem->Impl.ExpandEnvironmentVariables(path); }
        public bool FolderExists(string path) { return m_FileSystem->Impl.FolderExists(path); }
        public bool IsValidSyncFolder(string path) { return m_FileSystem->Impl.IsValidSyncFolder(path); }


        /// <summary>
        /// Each call makes a new native filter object, and the returned CoreFolderFilter owns it,
        /// so every filter returned has its own native object to release.
        /// </summary>
        public CoreFolderFilter GetFolderFilter(CoreFolderFilterType filterType)
        {
            return new CoreFolderFilter(NativeObject.Create<Base.NativeFolderFilter>(m_FileSystem->Impl.GetFolderFilter(filterType)));
        }


        private void ReleaseNative()
        {
            NativeObject.Destroy(m_FileSystem);
            m_FileSystem = null;
        }
    }



    ////
    /// Sync engine class
    ////
    public unsafe partial class CoreSyncEngine
    {
        /// <summary>
        /// Takes ownership of the native engine pointer; ReleaseNative destroys it.
        /// </summary>
        internal CoreSyncEngine(PCSyncLib.CSyncEngine* pSyncEngine)
        {
            m_pSyncEngine = pSyncEngine;
        }


        /// <summary>
        /// Builds the managed tree depth-first. Each node is created with its parent, then every
        /// native child from index 0 to count-1 is converted and appended. For example, a root with
        /// two children that each have one child yields five CoreUiNodes, and each Children list
        /// keeps the native order.
        /// </summary>
        internal static CoreUiNode ConvertUiNode(UIBase.IUiNode* uiNode, CoreUiNode? parent)
        {
            var node = new CoreUiNode(uiNode, parent);
            uint childCount = uiNode->GetChildCount();
            for (uint i = 0; i < childCount; i++)
            {
                node.Children.Add(ConvertUiNode(uiNode->GetChild(i), node));
            }
            return node;
        }


        /// <summary>
        /// Copies a native report field by field into a new CoreSyncReport; a null native report
        /// gives null.
        /// </summary>
        internal static CoreSyncReport ConvertSyncReport(NativeSyncReport nativeReport)
        {
            if (nativeReport == null)
            {
                return null;
            }

            var report = new CoreSyncReport();
            report.SyncResult = nativeReport.SyncResult;
            report.ErrorMessage = nativeReport.ErrorMessage;
            // fixed pins the report object, so the garbage collector cannot move it while both
            // CTime fields are passed by pointer to the converter.
            fixed (ATL.CTime* beginTime = &nativeReport.BeginTime, endTime = &nativeReport.EndTime)
            {
                report.BeginTime = TimeConverter.CTimeToDateTime(beginTime);
                report.EndTime = TimeConverter.CTimeToDateTime(endTime);
            }
            report.SentBytes = nativeReport.SentBytes;
            report.ReceivedBytes = nativeReport.ReceivedBytes;
            report.SendSuccesses = nativeReport.SendSuccesses;
            report.SendFailures = nativeReport.SendFailures;
            report.ReceiveSuccesses = nativeReport.ReceiveSuccesses;
            report.ReceiveFailures = nativeReport.ReceiveFailures;
            report.LogFileName = nativeReport.LogFileName;
            return report;
        }


        /// <summary>
        /// Loads the settings in the native engine, then records in m_bHaveLoadedSyncSettings that
        /// this has been done.
        /// </summary>
        public void LoadSyncSettings()
        {
            m_pSyncEngine->Impl.LoadSyncSettings();
            m_bHaveLoadedSyncSettings = true;
        }


        public void SaveSyncSettings() { m_pSyncEngine->Impl.SaveSyncSettings(); }
        public void ClearSyncSettings() { m_pSyncEngine->Impl.ClearSyncSettings(); }
        public bool ResetSyncItems() { return m_pSyncEngine->Impl.ResetSyncItems(); }
        public CoreUiNode GetSyncItemsTree() { return ConvertUiNodes(m_pSyncEngine->GetUiNodes()); }


        public bool AddSyncItem(string label, string leftFolder, string rightFolder, CoreSystemIcon icon)
        {
            return m_pSyncEngine->Impl.AddSyncItem(label, leftFolder, rightFolder, icon);
        }


        /// <summary>
        /// These settings live only in the native engine; each get and set goes straight to it.
        /// </summary>
        public CoreSyncDirection SyncDirection { get { return m_pSyncEngine->Impl.SyncDirection; } set { m_pSyncEngine->Impl.SyncDirection = value; } }
        public CoreConflictResolution ConflictResolutionMethod { get { return m_pSyncEngine->Impl.ConflictResolutionMethod; } set { m_pSyncEngine->Impl.ConflictResolutionMethod = value; } }
        public bool VerifyFileIntegrity { get { return m_pSyncEngine->Impl.VerifyFileIntegrity; } set { m_pSyncEngine->Impl.VerifyFileIntegrity = value; } }
        public ICoreConflictResolver ConflictResolver { get { return m_pSyncEngine->Impl.ConflictResolver; } set { m_pSyncEngine->Impl.ConflictResolver = value; } }


        /// <summary>
        /// If a run is already in progress, it returns false and leaves that run alone. Otherwise
        /// it replaces the previous progress converter with one that wraps progress and keeps it in
        /// a field, so the native engine can go on reporting to it after this method returns. The
        /// result is the one the native engine returns.
        /// </summary>
        public bool StartSync(ICoreProgress progress)
        {
            if (IsSyncInProgress())
            {
                return false;
            }

            NativeObject.Destroy(m_ProgressConverter);
            m_ProgressConverter = NativeObject.Create<Base.NativeProgressConverter>(progress);
            return m_pSyncEngine->Impl.StartSync(m_ProgressConverter);
        }


        public bool StopSync() { return m_pSyncEngine->Impl.Stop(); }
        public bool IsSyncInProgress() { return m_pSyncEngine->Impl.IsInProgress; }
        /// <summary>
        /// reset is passed through to the native GetReport, and the result goes through
        /// ConvertSyncReport, so it can be null.
        /// </summary>
        public CoreSyncReport GetSyncReport(bool reset) { return ConvertSyncReport(m_pSyncEngine->Impl.GetReport(reset)); }


        /// <summary>
        /// Releases the engine's own native resources first, then destroys the progress converter
        /// and the engine wrapper, and clears both fields so that no freed pointer remains.
        /// </summary>
        private void ReleaseNative()
        {
            m_pSyncEngine->Impl.ReleaseNative();
            NativeObject.Destroy(m_ProgressConverter);
            NativeObject.Destroy(m_pSyncEngine);
            m_ProgressConverter = null;
            m_pSyncEngine = null;
        }
    }



    ////
    /// Drive-migration task class
    ////
    public unsafe partial class CoreDriveMigrationTask
    {
        internal CoreDriveMigrationTask(Base.NativeDriveMigrationTask* driveMigrationTask)
        {
            m_DriveMigrationTask = driveMigrationTask;
        }


        // the task behind a node of the migration tree, or null
        public static CoreDriveMigrationTask FromCoreUiNode(CoreUiNode node)
        {
            // Returns null for a null node or for a node whose native task is not a
            // DriveMigrationTask, such as a folder task. Otherwise each call makes a new native
            // wrapper around the task, owned by the returned object.
            if (node == null || !(node.NativeNode->Impl.Task is DriveMigrationTask task))
            {
                return null;
            }
            return new CoreDriveMigrationTask(NativeObject.Create<Base.NativeDriveMigrationTask>(task));
        }


        public bool UserCanViewProperties { get { return m_DriveMigrationTask->Impl.UserCanViewProperties; } }
        public bool UserCanEditProperties { get { return m_DriveMigrationTask->Impl.UserCanEditProperties; } }
        public string SourceDrive { get { return m_DriveMigrationTask->Impl.SourceDrive; } }
        /// <summary>
        /// Only the destination can be set; the source drive comes from the task.
        /// </summary>
        public string DestDrive { get { return m_DriveMigrationTask->Impl.DestDrive; } set { m_DriveMigrationTask->Impl.DestDrive = value; } }


        private void ReleaseNative()
        {
            NativeObject.Destroy(m_DriveMigrationTask);
            m_DriveMigrationTask = null;
        }
    }


    ////
    /// Folder-migration task class
    ////
    public unsafe partial class CoreFolderMigrationTask
    {
        internal CoreFolderMigrationTask(Base.NativeFolderMigrationTask* folderMigrationTask)
        {
            m_FolderMigrationTask = folderMigrationTask;
        }


        // the task behind a node of the migration tree, or null
        public static CoreFolderMigrationTask FromCoreUiNode(CoreUiNode node)
        {
            // Returns null for a null node or for a node whose native task is not a
            // FolderMigrationTask. Otherwise each call makes a new native wrapper, owned by the
            // returned object.
            if (node == null || !(node.NativeNode->Impl.Task is FolderMigrationTask task))
            {
                return null;
            }
            return new CoreFolderMigrationTask(NativeObject.Create<Base.NativeFolderMigrationTask>(task));
        }


        public bool UserCanViewProperties { get { return m_FolderMigrationTask->Impl.UserCanViewProperties; } }
        public bool UserCanEditProperties { get { return m_FolderMigrationTask->Impl.UserCanEditProperties; } }
        public string SourceFolder { get { return m_FolderMigrationTask->Impl.SourceFolder; } }
        /// <summary>
        /// Only the destination can be set; the source folder comes from the task.
        /// </summary>
        public string DestFolder { get { return m_FolderMigrationTask->Impl.DestFolder; } set { m_FolderMigrationTask->Impl.DestFolder = value; } }


        private void ReleaseNative()
        {
            NativeObject.Destroy(m_FolderMigrationTask);
            m_FolderMigrationTask = null;
        }
    }



    ////
    /// Migration engine class
    ////
    public unsafe partial class CoreMigrationEngine
    {
        internal CoreMigrationEngine(PCSyncLib.CMigrationEngine* pMigrationEngine)
        {
            m_pMigrationEngine = pMigrationEngine;
        }


        /// <summary>
        /// As on the sync engine, these settings live only in the native engine.
        /// </summary>
        public CoreMigrationDirection MigrationDirection { get { return m_pMigrationEngine->Impl.MigrationDirection; } set { m_pMigrationEngine->Impl.MigrationDirection = value; } }
        public CoreConflictResolution ConflictResolutionMethod { get { return m_pMigrationEngine->Impl.ConflictResolutionMethod; } set { m_pMigrationEngine->Impl.ConflictResolutionMethod = value; } }
        public bool VerifyFileIntegrity { get { return m_pMigrationEngine->Impl.VerifyFileIntegrity; } set { m_pMigrationEngine->Impl.VerifyFileIntegrity = value; } }
        public ICoreConflictResolver ConflictResolver { get { return m_pMigrationEngine->Impl.ConflictResolver; } set { m_pMigrationEngine->Impl.ConflictResolver = value; } }


        /// <summary>
        /// Replaces the scan converter with a new one that wraps progress. The scan converter is
        /// kept apart from the migration converter, so scan progress and migration progress can go
        /// to different objects.
        /// </summary>
        public bool StartScan(ICoreProgress progress)
        {
            NativeObject.Destroy(m_ScanProgressConverter);
            m_ScanProgressConverter = NativeObject.Create<Base.NativeProgressConverter>(progress);
            return m_pMigrationEngine->Impl.StartScan(m_ScanProgressConverter);
        }


        public void StopScan() { m_pMigrationEngine->Impl.StopScan(); }
        /// <summary>
        /// Uses the sync engine's tree conversion, so migration nodes are CoreUiNodes too and can
        /// be passed to the FromCoreUiNode factories.
        /// </summary>
        public CoreUiNode GetMigrationItemsTree() { return CoreSyncEngine.ConvertUiNodes(m_pMigrationEngine->GetUiNodes()); }
        public bool AddMigrationItem(string sourceFolder, string destFolder) { return m_pMigrationEngine->Impl.AddMigrationItem(sourceFolder, destFolder); }
        public bool ResetMigrationItems() { return m_pMigrationEngine->Impl.ResetMigrationItems(); }


        /// <summary>
        /// Uses the same guard and converter handoff as StartSync, with the migration converter.
        /// </summary>
        public bool StartMigration(ICoreProgress progress)
        {
            if (IsMigrationInProgress())
            {
                return false;
            }

            NativeObject.Destroy(m_ProgressConverter);
            m_ProgressConverter = NativeObject.Create<Base.NativeProgressConverter>(progress);
            return m_pMigrationEngine->Impl.StartMigration(m_ProgressConverter);
        }


        public bool StopMigration() { return m_pMigrationEngine->Impl.Stop(); }
        public bool IsMigrationInProgress() { return m_pMigrationEngine->Impl.IsInProgress; }
        /// <summary>
        /// The migration report comes back as a CoreSyncReport through the same converter as sync
        /// reports.
        /// </summary>
        public CoreSyncReport GetSyncReport(bool reset) { return CoreSyncEngine.ConvertSyncReport(m_pMigrationEngine->Impl.GetReport(reset)); }


        /// <summary>
        /// Stops any scan before releasing the engine, then destroys both converters and the engine
        /// wrapper and nulls their fields.
        /// </summary>
        private void ReleaseNative()
        {
            m_pMigrationEngine->Impl.StopScan();
            m_pMigrationEngine->Impl.ReleaseNative();
            NativeObject.Destroy(m_ProgressConverter);
            NativeObject.Destroy(m_ScanProgressConverter);
            NativeObject.Destroy(m_pMigrationEngine);
            m_ProgressConverter = null;
            m_ScanProgressConverter = null;
            m_pMigrationEngine = null;
        }
    }
}
