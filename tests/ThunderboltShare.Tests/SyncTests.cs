using ThunderboltShare;

namespace ThunderboltShare.Tests;

// Folder sync through ThunderboltShareCore.SyncEngine as the sync pages use it, between two linked instances
public class SyncTests
{
    /// <summary>
    /// Fixed UTC times. Files written with the same text and the default time look identical to the
    /// sync.
    /// </summary>
    private static readonly DateTime Older = new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc);
    private static readonly DateTime Newer = new DateTime(2025, 1, 1, 10, 0, 0, DateTimeKind.Utc);

    private static string Write(string folder, string relative, string text, DateTime? time = null)
    {
        string path = Path.Combine(folder, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        File.SetLastWriteTimeUtc(path, time ?? Older);
        return path;
    }

    // the selection page: settings loaded, one item checked, options set, then the controller starts the sync
    private static CoreSyncReport Sync(ThunderboltShareCore core, CoreSyncDirection direction, CoreConflictResolution resolution,
        ICoreConflictResolver resolver = null, string itemName = "Documents", TestProgress progress = null)
    {
        progress ??= new TestProgress();
        CoreSyncEngine engine = Start(core, direction, resolution, resolver, itemName, progress);
        progress.Wait();
        Assert.False(engine.IsSyncInProgress());
        CoreSyncReport report = engine.GetSyncReport(true);
        // Every finished run must leave its log file behind.
        Assert.True(File.Exists(report.LogFileName));
        return report;
    }

    private static CoreSyncEngine Start(ThunderboltShareCore core, CoreSyncDirection direction, CoreConflictResolution resolution,
        ICoreConflictResolver resolver, string itemName, TestProgress progress)
    {
        CoreSyncEngine engine = core.SyncEngine;
        // The page loads settings only once; later runs keep what is already loaded.
        if (!engine.HaveLoadedSyncSettings)
        {
            engine.LoadSyncSettings();
        }
        CoreUiNode root = engine.GetSyncItemsTree();
        foreach (CoreUiNode item in root.Children)
        {
            // Exactly one item ends up checked: the one named, and every other item is cleared.
            item.IsChecked = item.Name == itemName;
        }
        Assert.True(engine.IsAtLeastOneItemSelected());
        engine.SyncDirection = direction;
        engine.ConflictResolutionMethod = resolution;
        engine.VerifyFileIntegrity = core.VerifyFileIntegrity;
        engine.ConflictResolver = resolver;

        // Stops any earlier run first, as the page does, and StartSync must succeed straight
        // after.
        engine.StopSync();
        Assert.True(engine.StartSync(progress));
        return engine;
    }

    [Fact]
    public void SyncBringsBothFoldersTogether()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        Write(local, "a.txt", "from A");
        Write(local, Path.Combine("sub", "b.txt"), "from A too");
        Write(remote, "c.txt", "from B!");

        var progress = new TestProgress();
        CoreSyncReport report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask, progress: progress);
        Assert.Equal(CoreSyncResult.FINISHED_SUCCESSFULLY, report.SyncResult);
        // One tick per file: a.txt and sub/b.txt sent, c.txt received.
        Assert.Equal((3u, 3u, true), (progress.TotalTicks, progress.Ticks, progress.Succeeded));
        Assert.Contains("a.txt", progress.Statuses);
        Assert.Equal("from A too", File.ReadAllText(Path.Combine(remote, "sub", "b.txt")));
        Assert.Equal("from B!", File.ReadAllText(Path.Combine(local, "c.txt")));
        // A copied file keeps its source's write time. This is why the second run finds nothing to
        // do.
        Assert.Equal(Older, File.GetLastWriteTimeUtc(Path.Combine(remote, "a.txt")));
        // 16 bytes sent ("from A" is 6 and "from A too" is 10) and 7 received ("from B!").
        Assert.Equal((2u, 16ul, 1u, 7ul), (report.SendSuccesses, report.SentBytes, report.ReceiveSuccesses, report.ReceivedBytes));
        Assert.True(report.EndTime >= report.BeginTime);

        // a second run finds nothing to do
        report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask);
        Assert.Equal((0u, 0u), (report.SendSuccesses, report.ReceiveSuccesses));
    }

    [Fact]
    public void OneWaySyncCopiesOnlyInItsDirection()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Music"), remote = pair.HomeB.UserFolder("Music");
        Write(local, "left.txt", "L");
        Write(remote, "right.txt", "R");

        CoreSyncReport report = Sync(pair.A, CoreSyncDirection.LeftToRight, CoreConflictResolution.Ask, itemName: "Music");
        Assert.True(File.Exists(Path.Combine(remote, "left.txt")));
        Assert.False(File.Exists(Path.Combine(local, "right.txt")));
        Assert.Equal((1u, 0u), (report.SendSuccesses, report.ReceiveSuccesses));

        report = Sync(pair.A, CoreSyncDirection.RightToLeft, CoreConflictResolution.Ask, itemName: "Music");
        Assert.True(File.Exists(Path.Combine(local, "right.txt")));
        Assert.Equal((0u, 1u), (report.SendSuccesses, report.ReceiveSuccesses));
    }

    [Theory]
    [InlineData(CoreConflictResolution.NothingOrUseLast, "left", "right", CoreSyncResult.FINISHED_WITH_WARNINGS)]
    [InlineData(CoreConflictResolution.LeftWins, "left", "left", CoreSyncResult.FINISHED_SUCCESSFULLY)]
    [InlineData(CoreConflictResolution.RightWins, "right", "right", CoreSyncResult.FINISHED_SUCCESSFULLY)]
    [InlineData(CoreConflictResolution.NewestWins, "right", "right", CoreSyncResult.FINISHED_SUCCESSFULLY)]
    [InlineData(CoreConflictResolution.Cancel, "left", "right", CoreSyncResult.USER_CANCELED)]
    public void ConflictsAreSettledByTheChosenMethod(CoreConflictResolution resolution, string leftAfter, string rightAfter, CoreSyncResult result)
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        // Left is older and right is newer. NothingOrUseLast and Cancel leave both files
        // untouched; NewestWins takes right.
        Write(local, "x.txt", "left", Older);
        Write(remote, "x.txt", "right", Newer);

        CoreSyncReport report = Sync(pair.A, CoreSyncDirection.SyncBoth, resolution);
        Assert.Equal(result, report.SyncResult);
        Assert.Equal(leftAfter, File.ReadAllText(Path.Combine(local, "x.txt")));
        Assert.Equal(rightAfter, File.ReadAllText(Path.Combine(remote, "x.txt")));
    }

    [Fact]
    public void MakeCopiesKeepsBothVersionsOnBothSides()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        Write(local, "x.txt", "left", Older);
        Write(remote, "x.txt", "right", Newer);

        Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.MakeCopies);
        // The copy is named after this machine. Each side gets the other's version under that name
        // and keeps its own as x.txt.
        string copyName = "x (" + Environment.MachineName + ").txt";
        Assert.Equal("left", File.ReadAllText(Path.Combine(remote, copyName)));
        Assert.Equal("right", File.ReadAllText(Path.Combine(local, copyName)));
        Assert.Equal("left", File.ReadAllText(Path.Combine(local, "x.txt")));
    }

    private sealed class Resolver : ICoreConflictResolver
    {
        public readonly List<(string file, string leftFolder, string rightFolder, int thread)> Asked = new();
        public Func<CoreConflictResolution> Answer = () => CoreConflictResolution.RightWins;

        public CoreConflictResolution ResolveConflict(CoreFolderItem leftItem, CoreFolderItem rightItem, CoreFolder leftFolder, CoreFolder rightFolder)
        {
            Asked.Add((leftItem.ItemName, leftFolder.FullPath, rightFolder.FullPath, Environment.CurrentManagedThreadId));
            // "left" is 4 bytes, which proves the left item is the local file.
            Assert.Equal(leftItem.FileInfo.Size, (ulong)"left".Length);
            return Answer();
        }
    }

    [Fact]
    public void AskCallsTheResolverFromTheWorkerThread()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        Write(local, "x.txt", "left", Older);
        Write(remote, "x.txt", "right", Newer);

        var resolver = new Resolver();
        CoreSyncReport report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask, resolver);
        Assert.Equal(("x.txt", local, remote), (resolver.Asked[0].file, resolver.Asked[0].leftFolder, resolver.Asked[0].rightFolder));
        // The resolver is called on a worker thread, never on the thread that started the sync.
        Assert.NotEqual(Environment.CurrentManagedThreadId, resolver.Asked[0].thread);
        Assert.Equal("right", File.ReadAllText(Path.Combine(local, "x.txt")));
        Assert.Equal(1u, report.ReceiveSuccesses);

        // without a resolver the conflict is left as it is
        Write(local, "x.txt", "left", Older);
        report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask, null);
        Assert.Equal(CoreSyncResult.FINISHED_WITH_WARNINGS, report.SyncResult);
    }

    [Fact]
    public void VerifiedIntegrityComparesTheContent()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        // Same size and same time, only the content differs. Unverified, the files count as equal
        // and nothing is sent.
        Write(local, "x.txt", "AAAA", Older);
        Write(remote, "x.txt", "BBBB", Older);

        CoreSyncReport report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.LeftWins);
        Assert.Equal("BBBB", File.ReadAllText(Path.Combine(remote, "x.txt")));
        Assert.Equal(0u, report.SendSuccesses);

        pair.A.VerifyFileIntegrity = true;
        report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.LeftWins);
        Assert.Equal("AAAA", File.ReadAllText(Path.Combine(remote, "x.txt")));
        Assert.Equal(1u, report.SendSuccesses);
    }

    [Fact]
    public async Task StoppingMidwayCancelsTheSyncAndAStartCanFollow()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        Write(local, "1.txt", "first");
        Write(local, "2.txt", "second run");

        // the progress page's cancel while the run is between files; the stop returns when the run has ended
        var reached = new ManualResetEventSlim();
        var first = new TestProgress();
        // The worker signals, then stays inside the status callback, so the stop arrives between
        // files.
        first.OnStatus = _ =>
        {
            reached.Set();
            Thread.Sleep(300);
        };
        Task<CoreSyncReport> firstRun = Task.Run(() => Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask, progress: first));
        Assert.True(reached.Wait(TimeSpan.FromSeconds(15)));
        Assert.True(pair.A.SyncEngine.StopSync());
        // StopSync returns only after the run has ended, so Done is already set.
        Assert.True(first.Done.IsSet);
        Assert.Equal(CoreSyncResult.USER_CANCELED, (await firstRun).SyncResult);
        Assert.False(File.Exists(Path.Combine(remote, "2.txt")));
        // With no run in progress there is nothing to stop.
        Assert.False(pair.A.SyncEngine.StopSync());

        // the controller starts again at once
        CoreSyncReport report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask);
        Assert.Equal(CoreSyncResult.FINISHED_SUCCESSFULLY, report.SyncResult);
        Assert.Equal("second run", File.ReadAllText(Path.Combine(remote, "2.txt")));
    }

    [Fact]
    public async Task ClosingTheAppWhileTheConflictDialogIsOpenDoesNotWaitForIt()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        Write(local, "x.txt", "left", Older);
        Write(remote, "x.txt", "right", Newer);

        // AppController.ResolveConflict: the worker waits until the UI thread has closed the dialog
        var asked = new ManualResetEventSlim();
        var answered = new ManualResetEventSlim();
        var resolver = new Resolver();
        resolver.Answer = () =>
        {
            asked.Set();
            answered.Wait();
            return CoreConflictResolution.RightWins;
        };
        var progress = new TestProgress();
        Start(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask, resolver, "Documents", progress);
        Assert.True(asked.Wait(TimeSpan.FromSeconds(15)));

        // App.MainWindow_Closed on the UI thread, which answers the dialog only once it is free again
        Task closing = Task.Run(() =>
        {
            pair.A.Shutdown(true);
            answered.Set();
        });
        // Shutdown has to return within 10 seconds while the resolver is still blocked.
        bool returned = await Task.WhenAny(closing, Task.Delay(TimeSpan.FromSeconds(10))) == closing;
        // Released on both paths, so the worker can finish even when Shutdown hung.
        answered.Set();
        Assert.True(returned, "Shutdown waited for the conflict answer");
        progress.Wait();
        Assert.False(progress.Succeeded);
        Assert.Equal("left", File.ReadAllText(Path.Combine(local, "x.txt")));
    }

    [Fact]
    public void AFileThatCannotBeReadFailsAndTheOthersAreCopied()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        string locked = Write(local, "locked.txt", "same");
        Write(remote, "locked.txt", "same");
        Write(local, "other.txt", "copied");
        // Both copies have the same size and time, so only verification reads locked.txt. Opening
        // it with FileShare.None makes that read fail.
        pair.A.VerifyFileIntegrity = true;

        CoreSyncReport report;
        using (new FileStream(locked, FileMode.Open, FileAccess.Read, FileShare.None))
        {
            report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask);
        }
        Assert.Equal(CoreSyncResult.FINISHED_WITH_ERRORS, report.SyncResult);
        // One failure (locked.txt) and one success (other.txt); the run continues past the
        // failure.
        Assert.Equal((1u, 1u), (report.SendFailures, report.SendSuccesses));
        Assert.Equal("copied", File.ReadAllText(Path.Combine(remote, "other.txt")));
    }

    [Fact]
    public void ALostLinkEndsTheSyncAndNoLinkStartsNone()
    {
        using var pair = new LinkedPair();
        string local = pair.HomeA.UserFolder("Documents"), remote = pair.HomeB.UserFolder("Documents");
        Write(local, "1.txt", "left", Older);
        Write(remote, "1.txt", "right", Newer);
        Write(local, "2.txt", "not copied");

        var resolver = new Resolver();
        resolver.Answer = () =>
        {
            // The link drops inside the resolver. The sync ends as PEER_LOST_CONNECTION and 2.txt
            // is never sent.
            pair.B.CloseAllChannels();
            TestHome.Pump(() => !pair.A.IsConnected(), pair.A);
            return CoreConflictResolution.NothingOrUseLast;
        };
        CoreSyncReport report = Sync(pair.A, CoreSyncDirection.SyncBoth, CoreConflictResolution.Ask, resolver);
        Assert.Equal(CoreSyncResult.PEER_LOST_CONNECTION, report.SyncResult);
        Assert.False(File.Exists(Path.Combine(remote, "2.txt")));
        // With the link gone, a new sync does not start.
        Assert.False(pair.A.SyncEngine.StartSync(new TestProgress()));
    }

    [Fact]
    public void SyncSettingsAreSavedLoadedAndCleared()
    {
        using var pair = new LinkedPair();
        CoreSyncEngine engine = pair.A.SyncEngine;
        Assert.False(engine.HaveLoadedSyncSettings);
        engine.LoadSyncSettings();
        Assert.True(engine.HaveLoadedSyncSettings);
        Assert.Equal(CoreConflictResolution.Ask, engine.ConflictResolutionMethod);
        CoreUiNode root = engine.GetSyncItemsTree();
        Assert.Equal(new[] { "Documents", "Desktop", "Downloads", "Music", "Pictures", "Videos" }, root.Children.Select(c => c.Name));
        Assert.False(engine.IsAtLeastOneItemSelected());

        string left = Directory.CreateDirectory(Path.Combine(pair.HomeA.Folder, "Projects")).FullName;
        string right = Directory.CreateDirectory(Path.Combine(pair.HomeB.Folder, "Projects")).FullName;
        Assert.True(engine.AddSyncItem("Projects", left, right, CoreSystemIcon.Folder));
        // The same pair of folders under another name is refused.
        Assert.False(engine.AddSyncItem("Projects again", left, right, CoreSystemIcon.Folder));
        Assert.True(engine.IsAtLeastOneItemSelected());
        engine.SyncDirection = CoreSyncDirection.RightToLeft;
        engine.ConflictResolutionMethod = CoreConflictResolution.NewestWins;
        engine.SaveSyncSettings();
        // The core is disposed and started again from the same home to prove the settings were
        // saved.
        pair.A.Dispose();

        pair.A = pair.HomeA.Start();
        engine = pair.A.SyncEngine;
        engine.LoadSyncSettings();
        Assert.Equal(CoreSyncDirection.RightToLeft, engine.SyncDirection);
        Assert.Equal(CoreConflictResolution.NewestWins, engine.ConflictResolutionMethod);
        root = engine.GetSyncItemsTree();
        Assert.Equal("Projects", root.Children.Last().Name);
        Assert.True(root.Children.Last().IsChecked);
        Assert.True(engine.IsAtLeastOneItemSelected());

        engine.ClearSyncSettings();
        // Clearing empties the tree and resets the direction to SyncBoth. After a restart the
        // custom item is gone too.
        Assert.Empty(engine.GetSyncItemsTree().Children);
        Assert.Equal(CoreSyncDirection.SyncBoth, engine.SyncDirection);
        pair.A.Dispose();
        pair.A = pair.HomeA.Start();
        pair.A.SyncEngine.LoadSyncSettings();
        Assert.DoesNotContain(pair.A.SyncEngine.GetSyncItemsTree().Children, c => c.Name == "Projects");
    }

    [Fact]
    public void TheFileSystemsShowEachComputersFolders()
    {
        using var pair = new LinkedPair();
        CoreFileSystem local = pair.A.LocalFileSystem, remote = pair.A.RemoteFileSystem;
        Assert.Equal(pair.HomeA.UserFolder("Documents"), local.ExpandEnvironmentVariables("%CSIDL_MYDOCUMENTS%"));
        Assert.Equal(Path.Combine(pair.HomeB.UserFolder("Pictures"), "x"), remote.ExpandEnvironmentVariables(Path.Combine("%CSIDL_MYPICTURES%", "x")));
        // An unknown CSIDL variable expands to an empty string.
        Assert.Equal("", remote.ExpandEnvironmentVariables("%CSIDL_UNKNOWN%"));
        Assert.True(remote.FolderExists(pair.HomeB.UserFolder("Videos")));

        // drives of this machine, with their volumes
        CoreDriveInfo drive = local.GetDrives().First(d => d.DriveType == CoreDriveType.FIXED);
        Assert.True(local.GetVolumeInformation_(drive.DriveRoot).TotalBytes > 0);
        // The drive types are flags: Optical includes DRIVE_CDROM and Local includes FIXED, but
        // not DRIVE_NETWORK.
        Assert.True(CoreDriveType.Optical.HasFlag(CoreDriveType.DRIVE_CDROM) && CoreDriveType.Local.HasFlag(CoreDriveType.FIXED));
        Assert.False(CoreDriveType.Local.HasFlag(CoreDriveType.DRIVE_NETWORK));

        // folders under a user folder, and which of them a picker shows
        string docs = pair.HomeA.UserFolder("Documents");
        Directory.CreateDirectory(Path.Combine(docs, "Visible"));
        var hidden = Directory.CreateDirectory(Path.Combine(docs, ".hidden"));
        hidden.Attributes |= FileAttributes.Hidden;
        List<CoreFileInfo> subFolders = local.GetSubFolders(docs);
        // Hidden folders are listed too; ".hidden" comes before "Visible".
        Assert.Equal(new[] { ".hidden", "Visible" }, subFolders.Select(f => f.Name));
        CoreFolderFilter folderOnly = local.GetFolderFilter(CoreFolderFilterType.FolderOnly);
        // The folder-only picker hides hidden folders and the home's Logs folder. The Files filter
        // still shows Logs.
        Assert.False(folderOnly.ShouldShowFolder(local.CombinePath(docs, ".hidden"), subFolders[0]));
        Assert.True(folderOnly.ShouldShowFolder(local.CombinePath(docs, "Visible"), subFolders[1]));
        var logsInfo = new CoreFileInfo("Logs", 0, DateTime.Now, DateTime.Now, DateTime.Now, (uint)FileAttributes.Directory);
        string logs = Directory.CreateDirectory(Path.Combine(pair.HomeA.Folder, "Logs")).FullName;
        Assert.False(folderOnly.ShouldShowFolder(logs, logsInfo));
        Assert.True(local.GetFolderFilter(CoreFolderFilterType.Files).ShouldShowFolder(logs, logsInfo));

        // folders that cannot be synced
        Assert.True(local.IsValidSyncFolder(docs));
        // A drive root, a folder that does not exist, the home folder and its Logs folder are all
        // refused as sync folders.
        Assert.False(local.IsValidSyncFolder(Path.GetPathRoot(docs)));
        Assert.False(local.IsValidSyncFolder(Path.Combine(docs, "missing")));
        Assert.False(local.IsValidSyncFolder(pair.HomeA.Folder));
        Assert.False(local.IsValidSyncFolder(logs));
    }
}
