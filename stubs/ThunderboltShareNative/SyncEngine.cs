// Stand-in for PCSyncLib (the native sync and migration engines) and UIBase (their selection trees).
// The other computer runs on this machine, so both sides are real folders here: file data moves through the
// file system and the link only has to stay up. Files are the same when size and time match (and the content hash,
// when integrity is verified); a file on both sides that differs is a conflict, settled by the chosen method.
using System.Diagnostics;
using System.Security.Cryptography;
using ThunderboltShare;

namespace ThunderboltShareNative
{
    internal sealed unsafe class UiNode
    {
        private bool m_Checked;

        public UiNode(string name, CoreSystemIcon icon, object task = null, bool isChecked = false)
        {
            Name = name;
            Icon = icon;
            Task = task;
            m_Checked = isChecked;
        }

        public string Name { get; }

        public CoreSystemIcon Icon { get; }

        // the sync item or migration task behind the node
        public object Task { get; }

        public List<UiNode> Children { get; } = new List<UiNode>();

        public UIBase.IUiNode* Native { get; set; }

        // a parent is checked when all its children are, unchecked when none is, else undetermined (null)
        public bool? IsChecked
        {
            get
            {
                if (Children.Count == 0)
                {
                    return m_Checked;
                }
                bool all = Children.All(c => c.IsChecked == true);
                bool none = Children.All(c => c.IsChecked == false);
                return all ? true : (none ? false : null);
            }
            set
            {
                m_Checked = value == true;
                foreach (UiNode child in Children)
                {
                    child.IsChecked = value;
                }
            }
        }

        public uint GetSelectedCount()
        {
            return Children.Count == 0 ? (m_Checked ? 1u : 0u) : (uint)Children.Sum(c => c.GetSelectedCount());
        }

        public IEnumerable<UiNode> CheckedLeaves()
        {
            return Children.Count == 0 ? (m_Checked ? new[] { this } : Array.Empty<UiNode>()) : Children.SelectMany(c => c.CheckedLeaves());
        }
    }

    // The engine's report of one run; the wrapper turns it into a CoreSyncReport
    internal sealed class NativeSyncReport
    {
        public CoreSyncResult SyncResult;
        public string ErrorMessage = "";
        public ATL.CTime BeginTime;
        public ATL.CTime EndTime;
        public ulong SentBytes;
        public ulong ReceivedBytes;
        public uint SendSuccesses;
        public uint SendFailures;
        public uint ReceiveSuccesses;
        public uint ReceiveFailures;
        public string LogFileName;
    }

    // Two folders to bring together: left to right and/or right to left
    internal sealed class TransferPair
    {
        public string Left;
        public string Right;
        public bool ToRight;
        public bool ToLeft;
        public bool LeftIsLocal;
    }

    internal abstract unsafe class TransferEngine
    {
        protected readonly AppContainer m_App;
        private readonly List<nint> m_NativeNodes = new List<nint>();
        private volatile bool m_Running;
        private volatile bool m_StopRequested;
        private Thread m_Worker;
        private readonly object m_StopLock = new object();
        private volatile bool m_WaitingForAnswer;
        private NativeSyncReport m_Report;

        private sealed class RunState
        {
            public NativeSyncReport Report;
            public StreamWriter Log;
            public uint Warnings;
        }

        protected TransferEngine(AppContainer app)
        {
            m_App = app;
            Root = new UiNode("", CoreSystemIcon.Folder);
        }

        public CoreConflictResolution ConflictResolutionMethod { get; set; }

        public bool VerifyFileIntegrity { get; set; }

        public ICoreConflictResolver ConflictResolver { get; set; }

        public bool IsInProgress => m_Running;

        protected volatile UiNode Root;

        protected abstract string Kind { get; }

        // how a run ends when the link to the other computer drops
        protected abstract CoreSyncResult LinkLostResult { get; }

        public UIBase.IUiNode* GetUiNodes()
        {
            lock (m_NativeNodes)
            {
                UiNode root = Root;
                Publish(root);
                return root.Native;
            }
        }

        private void Publish(UiNode node)
        {
            if (node.Native == null)
            {
                node.Native = NativeObject.Create<UIBase.IUiNode>(node);
                m_NativeNodes.Add((nint)node.Native);
            }
            foreach (UiNode child in node.Children)
            {
                Publish(child);
            }
        }

        public void ReleaseNative()
        {
            Stop();
            lock (m_NativeNodes)
            {
                foreach (nint node in m_NativeNodes)
                {
                    NativeObject.Destroy((UIBase.IUiNode*)node);
                }
                m_NativeNodes.Clear();
            }
        }

        public NativeSyncReport GetReport(bool reset)
        {
            NativeSyncReport report = m_Report;
            if (reset && !IsInProgress)
            {
                m_Report = null;
            }
            return report;
        }

        protected bool Start(Base.NativeProgressConverter* converter, List<TransferPair> pairs)
        {
            if (IsInProgress || !m_App.IsConnected)
            {
                return false;
            }
            ICoreProgress progress = converter->Progress;
            m_StopRequested = false;
            m_Running = true;
            m_Worker = new Thread(() => Run(progress, pairs)) { IsBackground = true, Name = Kind };
            m_Worker.Start();
            return true;
        }

        public bool Stop()
        {
            if (!IsInProgress)
            {
                return false;
            }
            bool waitingForAnswer;
            lock (m_StopLock)
            {
                m_StopRequested = true;
                waitingForAnswer = m_WaitingForAnswer;
            }
            // returns when the run has ended, so that a start can follow at once; not while the run waits
            // for the resolver's answer, which may have to come from this thread (the conflict dialog's)
            if (Thread.CurrentThread != m_Worker && !waitingForAnswer)
            {
                m_Worker.Join();
            }
            return true;
        }

        private void Run(ICoreProgress progress, List<TransferPair> pairs)
        {
            var report = new NativeSyncReport { BeginTime = ATL.CTime.FromDateTime(DateTime.Now) };
            string logs = EngineHome.LogsFolder(m_App.Home);
            Directory.CreateDirectory(logs);
            report.LogFileName = Path.Combine(logs, Kind + DateTime.Now.ToString("_yyyyMMdd_HHmmss_fff") + ".log");

            CoreSyncResult? stopResult = null;
            var state = new RunState { Report = report };
            using (state.Log = new StreamWriter(report.LogFileName))
            {
                var work = new List<(TransferPair pair, string relative)>();
                foreach (TransferPair pair in pairs)
                {
                    Write(state, string.Format("{0}: {1} {2} {3}", Kind, pair.Left, pair.ToLeft ? (pair.ToRight ? "<->" : "<-") : "->", pair.Right));
                    foreach (string relative in ListFiles(pair.Left).Union(ListFiles(pair.Right)).OrderBy(r => r, StringComparer.Ordinal))
                    {
                        work.Add((pair, relative));
                    }
                }

                progress.SetTotalTicks((uint)work.Count);
                var clock = Stopwatch.StartNew();
                for (int i = 0; i < work.Count && stopResult == null; i++)
                {
                    if (m_StopRequested)
                    {
                        stopResult = CoreSyncResult.USER_CANCELED;
                    }
                    else if (!m_App.IsConnected)
                    {
                        stopResult = LinkLostResult;
                    }
                    else
                    {
                        progress.StatusUpdate(work[i].relative);
                        try
                        {
                            stopResult = TransferFile(state, work[i].pair, work[i].relative);
                        }
                        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                        {
                            // a file that cannot be read fails as a copy does, and the run goes on
                            TransferPair pair = work[i].pair;
                            Failed(state, pair.ToRight ? pair.LeftIsLocal : !pair.LeftIsLocal, Path.Combine(pair.Left, work[i].relative), Path.Combine(pair.Right, work[i].relative), ex);
                        }
                        progress.TicksCompleted((uint)(i + 1));
                        progress.TimeRemaining(clock.Elapsed.TotalSeconds / (i + 1) * (work.Count - i - 1));
                    }
                }

                report.SyncResult = stopResult
                    ?? (report.SendFailures + report.ReceiveFailures > 0 ? CoreSyncResult.FINISHED_WITH_ERRORS
                    : (state.Warnings > 0 ? CoreSyncResult.FINISHED_WITH_WARNINGS : CoreSyncResult.FINISHED_SUCCESSFULLY));
                report.EndTime = ATL.CTime.FromDateTime(DateTime.Now);
                Write(state, string.Format("{0} finished: {1}; sent {2} files ({3} bytes), {4} failed; received {5} files ({6} bytes), {7} failed; {8} conflicts left",
                    Kind, report.SyncResult, report.SendSuccesses, report.SentBytes, report.SendFailures, report.ReceiveSuccesses, report.ReceivedBytes, report.ReceiveFailures, state.Warnings));
            }
            m_Report = report;
            m_Running = false;
            progress.Finished(report.SyncResult == CoreSyncResult.FINISHED_SUCCESSFULLY || report.SyncResult == CoreSyncResult.FINISHED_WITH_WARNINGS);
        }

        private void Write(RunState state, string line)
        {
            state.Log.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line);
        }

        private static IEnumerable<string> ListFiles(string root)
        {
            if (!Directory.Exists(root))
            {
                return Array.Empty<string>();
            }
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.System };
            return Directory.EnumerateFiles(root, "*", options).Select(f => Path.GetRelativePath(root, f)).ToList();
        }

        // null: go on with the next file
        private CoreSyncResult? TransferFile(RunState state, TransferPair pair, string relative)
        {
            string left = Path.Combine(pair.Left, relative);
            string right = Path.Combine(pair.Right, relative);
            bool hasLeft = File.Exists(left);
            bool hasRight = File.Exists(right);
            if (!hasRight)
            {
                return pair.ToRight ? Copy(state, left, right, pair.LeftIsLocal) : null;
            }
            if (!hasLeft)
            {
                return pair.ToLeft ? Copy(state, right, left, !pair.LeftIsLocal) : null;
            }
            if (IsSameFile(left, right))
            {
                return null;
            }

            string leftComputer = ComputerName(pair.LeftIsLocal);
            string rightComputer = ComputerName(!pair.LeftIsLocal);
            CoreConflictResolution resolution = ConflictResolutionMethod;
            if (resolution == CoreConflictResolution.Ask)
            {
                lock (m_StopLock)
                {
                    if (m_StopRequested)
                    {
                        return CoreSyncResult.USER_CANCELED;
                    }
                    m_WaitingForAnswer = true;
                }
                resolution = ConflictResolver?.ResolveConflict(FolderItem(left), FolderItem(right), Folder(leftComputer, left), Folder(rightComputer, right))
                    ?? CoreConflictResolution.NothingOrUseLast;
                m_WaitingForAnswer = false;
                if (m_StopRequested)
                {
                    // stopped while the answer was awaited: the answer is not carried out
                    return CoreSyncResult.USER_CANCELED;
                }
            }
            if (resolution == CoreConflictResolution.NewestWins)
            {
                resolution = File.GetLastWriteTimeUtc(left) >= File.GetLastWriteTimeUtc(right) ? CoreConflictResolution.LeftWins : CoreConflictResolution.RightWins;
            }
            Write(state, string.Format("Conflict on {0}: {1}", relative, resolution));

            switch (resolution)
            {
                case CoreConflictResolution.Cancel:
                    return CoreSyncResult.USER_CANCELED;
                case CoreConflictResolution.LeftWins:
                    return pair.ToRight ? Copy(state, left, right, pair.LeftIsLocal) : null;
                case CoreConflictResolution.RightWins:
                    return pair.ToLeft ? Copy(state, right, left, !pair.LeftIsLocal) : null;
                case CoreConflictResolution.MakeCopies:
                    CoreSyncResult? result = pair.ToRight ? Copy(state, left, CopyName(right, leftComputer), pair.LeftIsLocal) : null;
                    return result == null && pair.ToLeft ? Copy(state, right, CopyName(left, rightComputer), !pair.LeftIsLocal) : result;
                default:
                    state.Warnings++;
                    return null;
            }
        }

        private string ComputerName(bool local)
        {
            return local ? Environment.MachineName : m_App.RemoteComputerName;
        }

        private static string CopyName(string path, string computerName)
        {
            return Path.Combine(Path.GetDirectoryName(path), string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(path), computerName, Path.GetExtension(path)));
        }

        private static CoreFolderItem FolderItem(string path)
        {
            var info = new FileInfo(path);
            return new CoreFolderItem(new CoreFileInfo(info.Name, (ulong)info.Length, info.LastWriteTime, info.LastAccessTime, info.CreationTime, (uint)info.Attributes));
        }

        private static CoreFolder Folder(string computerName, string path)
        {
            string folder = Path.GetDirectoryName(path);
            return new CoreFolder(computerName, folder, Path.GetFileName(folder));
        }

        private bool IsSameFile(string left, string right)
        {
            var leftInfo = new FileInfo(left);
            var rightInfo = new FileInfo(right);
            return leftInfo.Length == rightInfo.Length && leftInfo.LastWriteTimeUtc == rightInfo.LastWriteTimeUtc
                && (!VerifyFileIntegrity || SameContent(left, right));
        }

        private static bool SameContent(string left, string right)
        {
            using FileStream leftStream = File.OpenRead(left);
            using FileStream rightStream = File.OpenRead(right);
            return SHA256.HashData(leftStream).AsSpan().SequenceEqual(SHA256.HashData(rightStream));
        }

        private static long FreeSpace(string folder)
        {
            try
            {
                return new DriveInfo(OperatingSystem.IsWindows() ? Path.GetPathRoot(folder) : folder).AvailableFreeSpace;
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                return long.MaxValue;
            }
        }

        // null: go on; NOT_ENOUGH_DISK_SPACE stops the run
        private CoreSyncResult? Copy(RunState state, string source, string target, bool sending)
        {
            NativeSyncReport report = state.Report;
            try
            {
                var info = new FileInfo(source);
                string folder = Path.GetDirectoryName(target);
                Directory.CreateDirectory(folder);
                if (FreeSpace(folder) < info.Length)
                {
                    report.ErrorMessage = string.Format("There is not enough disk space in {0} to copy {1} ({2} bytes).", folder, info.Name, info.Length);
                    Write(state, report.ErrorMessage);
                    return CoreSyncResult.NOT_ENOUGH_DISK_SPACE;
                }
                File.Copy(source, target, true);
                File.SetLastWriteTimeUtc(target, info.LastWriteTimeUtc);
                if (VerifyFileIntegrity && !SameContent(source, target))
                {
                    throw new IOException("the copy does not match the original");
                }
                if (sending)
                {
                    report.SendSuccesses++;
                    report.SentBytes += (ulong)info.Length;
                }
                else
                {
                    report.ReceiveSuccesses++;
                    report.ReceivedBytes += (ulong)info.Length;
                }
                Write(state, string.Format("{0} {1} -> {2}", sending ? "Sent" : "Received", source, target));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Failed(state, sending, source, target, ex);
            }
            return null;
        }

        private void Failed(RunState state, bool sending, string source, string target, Exception ex)
        {
            if (sending)
            {
                state.Report.SendFailures++;
            }
            else
            {
                state.Report.ReceiveFailures++;
            }
            Write(state, string.Format("Failed to copy {0} -> {1}: {2}", source, target, ex.Message));
        }

        protected static CoreSystemIcon UserFolderIcon(string name)
        {
            return name switch
            {
                "Desktop" => CoreSystemIcon.FolderDesktop,
                "Downloads" => CoreSystemIcon.FolderDownload,
                "Music" => CoreSystemIcon.FolderMusic,
                "Pictures" => CoreSystemIcon.FolderPicture,
                "Videos" => CoreSystemIcon.FolderVideo,
                _ => CoreSystemIcon.Folder
            };
        }
    }

    internal sealed class SyncItem
    {
        public string Label;
        public string Left;
        public string Right;
        public CoreSystemIcon Icon;
    }

    internal sealed unsafe class SyncEngine : TransferEngine
    {
        public SyncEngine(AppContainer app) : base(app)
        {
        }

        protected override string Kind => "Sync";

        protected override CoreSyncResult LinkLostResult => CoreSyncResult.PEER_LOST_CONNECTION;

        public CoreSyncDirection SyncDirection { get; set; }

        private void SetItems(IEnumerable<UiNode> items)
        {
            var root = new UiNode("", CoreSystemIcon.Folder);
            root.Children.AddRange(items);
            Root = root;
        }

        public void LoadSyncSettings()
        {
            SyncSettings saved = m_App.Settings.Sync;
            if (saved == null)
            {
                SyncDirection = CoreSyncDirection.SyncBoth;
                ConflictResolutionMethod = CoreConflictResolution.Ask;
                ResetSyncItems();
            }
            else
            {
                SyncDirection = (CoreSyncDirection)saved.Direction;
                ConflictResolutionMethod = (CoreConflictResolution)saved.ConflictResolution;
                SetItems(saved.Items.Select(i => new UiNode(i.Label, (CoreSystemIcon)i.Icon,
                    new SyncItem { Label = i.Label, Left = i.Left, Right = i.Right, Icon = (CoreSystemIcon)i.Icon }, i.Checked)));
            }
        }

        public void SaveSyncSettings()
        {
            var items = Root.Children.Select(n => (item: (SyncItem)n.Task, node: n))
                .Select(x => new SyncItemSettings { Label = x.item.Label, Left = x.item.Left, Right = x.item.Right, Icon = (int)x.item.Icon, Checked = x.node.IsChecked == true })
                .ToList();
            var settings = new SyncSettings { Direction = (int)SyncDirection, ConflictResolution = (int)ConflictResolutionMethod, Items = items };
            m_App.UpdateSettings(s => s.Sync = settings);
        }

        public void ClearSyncSettings()
        {
            m_App.UpdateSettings(s => s.Sync = null);
            SyncDirection = CoreSyncDirection.SyncBoth;
            ConflictResolutionMethod = CoreConflictResolution.Ask;
            SetItems(Array.Empty<UiNode>());
        }

        // One item for each user folder that both computers have, none checked
        public bool ResetSyncItems()
        {
            Dictionary<string, string> local = m_App.UserFolders;
            Dictionary<string, string> remote = m_App.RemoteUserFolders;
            SetItems(AppContainer.UserFolderNames.Where(n => local.ContainsKey(n) && remote.ContainsKey(n))
                .Select(n => new UiNode(n, UserFolderIcon(n), new SyncItem { Label = n, Left = local[n], Right = remote[n], Icon = UserFolderIcon(n) })));
            return true;
        }

        public bool AddSyncItem(string label, string leftFolder, string rightFolder, CoreSystemIcon icon)
        {
            if (Root.Children.Any(n => n.Task is SyncItem item && string.Equals(item.Left, leftFolder, StringComparison.OrdinalIgnoreCase)
                && string.Equals(item.Right, rightFolder, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            var node = new UiNode(label, icon, new SyncItem { Label = label, Left = leftFolder, Right = rightFolder, Icon = icon }, true);
            SetItems(Root.Children.Append(node).ToList());
            return true;
        }

        public bool StartSync(Base.NativeProgressConverter* converter)
        {
            var pairs = Root.CheckedLeaves().Select(n => n.Task).OfType<SyncItem>().Select(item => new TransferPair
            {
                Left = item.Left,
                Right = item.Right,
                ToRight = SyncDirection != CoreSyncDirection.RightToLeft,
                ToLeft = SyncDirection != CoreSyncDirection.LeftToRight,
                LeftIsLocal = true,
            }).ToList();
            return Start(converter, pairs);
        }
    }

    internal sealed class FolderMigrationTask
    {
        private readonly MigrationEngine m_Engine;

        public FolderMigrationTask(MigrationEngine engine, string sourceFolder, string destFolder)
        {
            m_Engine = engine;
            SourceFolder = sourceFolder;
            DestFolder = destFolder;
        }

        public string SourceFolder { get; }

        public string DestFolder { get; set; }

        public bool UserCanViewProperties => true;

        public bool UserCanEditProperties => !m_Engine.IsInProgress;
    }

    internal sealed class DriveMigrationTask
    {
        private readonly MigrationEngine m_Engine;

        public DriveMigrationTask(MigrationEngine engine, string sourceDrive)
        {
            m_Engine = engine;
            SourceDrive = sourceDrive;
            DestDrive = sourceDrive;
        }

        public string SourceDrive { get; }

        public string DestDrive { get; set; }

        public bool UserCanViewProperties => true;

        public bool UserCanEditProperties => !m_Engine.IsInProgress;
    }

    internal sealed unsafe class MigrationEngine : TransferEngine
    {
        private List<(string name, FolderMigrationTask task, ulong size)> m_ScannedFolders = new();
        private List<(DriveMigrationTask task, ulong used)> m_ScannedDrives = new();
        private Thread m_ScanWorker;
        private volatile bool m_ScanStopRequested;

        public MigrationEngine(AppContainer app) : base(app)
        {
        }

        protected override string Kind => "Migration";

        protected override CoreSyncResult LinkLostResult => CoreSyncResult.TransferDelayed;

        public CoreMigrationDirection MigrationDirection { get; set; }

        private bool SourceIsLocal => MigrationDirection == CoreMigrationDirection.ToNewComputer;

        public bool StartScan(Base.NativeProgressConverter* converter)
        {
            if (m_ScanWorker != null && m_ScanWorker.IsAlive)
            {
                return false;
            }
            ICoreProgress progress = converter->Progress;
            Dictionary<string, string> source = SourceIsLocal ? m_App.UserFolders : m_App.RemoteUserFolders;
            Dictionary<string, string> dest = SourceIsLocal ? m_App.RemoteUserFolders : m_App.UserFolders;
            m_ScanStopRequested = false;
            m_ScanWorker = new Thread(() => Scan(progress, source, dest)) { IsBackground = true, Name = "Migration scan" };
            m_ScanWorker.Start();
            return true;
        }

        public void StopScan()
        {
            m_ScanStopRequested = true;
            // returns when the scan has ended, so that a scan can start again at once
            m_ScanWorker?.Join();
        }

        // The source's user folders (with the size of their files) and its data drives (with the space they use)
        private void Scan(ICoreProgress progress, Dictionary<string, string> source, Dictionary<string, string> dest)
        {
            var names = AppContainer.UserFolderNames.Where(n => source.ContainsKey(n) && dest.ContainsKey(n) && Directory.Exists(source[n])).ToList();
            string systemRoot = Path.GetPathRoot(OperatingSystem.IsWindows() ? Environment.SystemDirectory : "/");
            var drives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady && Directory.Exists(d.RootDirectory.FullName)
                && !string.Equals(d.RootDirectory.FullName, systemRoot, StringComparison.OrdinalIgnoreCase)).ToList();
            progress.SetTotalTicks((uint)(names.Count + drives.Count));

            var folders = new List<(string, FolderMigrationTask, ulong)>();
            uint done = 0;
            foreach (string name in names)
            {
                progress.StatusUpdate(source[name]);
                ulong size = 0;
                var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
                foreach (FileInfo file in new DirectoryInfo(source[name]).EnumerateFiles("*", options))
                {
                    if (m_ScanStopRequested)
                    {
                        progress.Finished(false);
                        return;
                    }
                    size += (ulong)file.Length;
                }
                folders.Add((name, new FolderMigrationTask(this, source[name], dest[name]), size));
                progress.TicksCompleted(++done);
            }
            var driveTasks = new List<(DriveMigrationTask, ulong)>();
            foreach (DriveInfo drive in drives)
            {
                progress.StatusUpdate(drive.RootDirectory.FullName);
                driveTasks.Add((new DriveMigrationTask(this, drive.RootDirectory.FullName), (ulong)(drive.TotalSize - drive.AvailableFreeSpace)));
                progress.TicksCompleted(++done);
            }
            m_ScannedFolders = folders;
            m_ScannedDrives = driveTasks;
            ResetMigrationItems();
            progress.Finished(!m_ScanStopRequested);
        }

        // The scanned items again: user folders checked, drives not, custom items dropped
        public bool ResetMigrationItems()
        {
            var computer = new UiNode(SourceIsLocal ? Environment.MachineName : m_App.RemoteComputerName, CoreSystemIcon.ICID_DRIVEFIXED);
            foreach (var (name, task, size) in m_ScannedFolders)
            {
                task.DestFolder = (SourceIsLocal ? m_App.RemoteUserFolders : m_App.UserFolders).GetValueOrDefault(name, task.DestFolder);
                computer.Children.Add(new UiNode(string.Format("{0} ({1})", name, CoreConverter.FormatByteSize((long)size)), UserFolderIcon(name), task, true));
            }
            foreach (var (task, used) in m_ScannedDrives)
            {
                task.DestDrive = task.SourceDrive;
                computer.Children.Add(new UiNode(string.Format("{0} ({1})", task.SourceDrive, CoreConverter.FormatByteSize((long)used)), CoreSystemIcon.ICID_DRIVEFIXED, task));
            }
            var root = new UiNode("", CoreSystemIcon.Folder);
            root.Children.Add(computer);
            Root = root;
            return true;
        }

        // A folder of the source to copy into a folder of the destination; each source folder once
        public bool AddMigrationItem(string sourceFolder, string destFolder)
        {
            UiNode computer = Root.Children.FirstOrDefault();
            if (computer == null || computer.Children.Any(n => n.Task is FolderMigrationTask task
                && string.Equals(task.SourceFolder.TrimEnd('\\', '/'), sourceFolder.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            lock (computer)
            {
                computer.Children.Add(new UiNode(sourceFolder, CoreSystemIcon.Folder, new FolderMigrationTask(this, sourceFolder, destFolder), true));
            }
            return true;
        }

        public bool StartMigration(Base.NativeProgressConverter* converter)
        {
            var pairs = new List<TransferPair>();
            foreach (object task in Root.CheckedLeaves().Select(n => n.Task))
            {
                if (task is FolderMigrationTask folder)
                {
                    pairs.Add(new TransferPair { Left = folder.SourceFolder, Right = folder.DestFolder, ToRight = true, LeftIsLocal = SourceIsLocal });
                }
                else if (task is DriveMigrationTask drive)
                {
                    pairs.Add(new TransferPair { Left = drive.SourceDrive, Right = drive.DestDrive, ToRight = true, LeftIsLocal = SourceIsLocal });
                }
            }
            return Start(converter, pairs);
        }
    }
}
