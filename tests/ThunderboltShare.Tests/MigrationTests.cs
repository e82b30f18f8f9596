/*
 * Drives the migration engine on core A of a LinkedPair in the order the migration pages use it.
 * The order is: set the direction, scan, edit the item tree, then migrate and read the sync
 * report. Test files go into the user folders of HomeA and HomeB. The tests then check what
 * reached the destination and the report's counters. A Resolver is called on each file conflict,
 * and its callback lets a test drop the link or stop the migration partway through.
 */
using ThunderboltShare;

namespace ThunderboltShare.Tests;

// PC migration through ThunderboltShareCore.MigrationEngine as the migration pages use it
public class MigrationTests
{
    /// <summary>
    /// Shared by every Write call, so file times keep rising across all tests in the run.
    /// </summary>
    private static int s_Files;

    // each file its own time: same size and time make the same file
    private static string Write(string folder, string relative, string text)
    {
        string path = Path.Combine(folder, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        // Each call sets a time one minute later than the last, so no two files written here share
        // a time.
        File.SetLastWriteTimeUtc(path, new DateTime(2024, 1, 1).AddMinutes(++s_Files));
        return path;
    }

    // old/new page, then the scan page
    private static CoreUiNode Scan(ThunderboltShareCore core, CoreMigrationDirection direction)
    {
        core.MigrationEngine.MigrationDirection = direction;
        var progress = new TestProgress();
        // Stopping first clears any scan still running before the new one starts.
        core.MigrationEngine.StopScan();
        Assert.True(core.MigrationEngine.StartScan(progress));
        progress.Wait();
        Assert.True(progress.Succeeded);
        // A successful scan ends with its progress ticks equal to the total.
        Assert.Equal(progress.TotalTicks, progress.Ticks);
        // The tree's root has exactly one child, the computer, whose children are the migration
        // items.
        return core.MigrationEngine.GetMigrationItemsTree().Children.Single();
    }

    private static CoreUiNode Item(CoreUiNode computer, string namePrefix)
    {
        // Item names carry more text after the folder name, as in "Documents (5 bytes)", so they
        // are matched by prefix; Single throws if no name or more than one name matches.
        return computer.Children.Single(n => n.Name.StartsWith(namePrefix));
    }

    // selection page Next, then the controller starts the migration
    private static CoreSyncReport Migrate(ThunderboltShareCore core, CoreConflictResolution resolution = CoreConflictResolution.Ask, ICoreConflictResolver resolver = null)
    {
        Assert.True(core.MigrationEngine.IsAtLeastOneItemSelected());
        core.MigrationEngine.ConflictResolutionMethod = resolution;
        core.MigrationEngine.VerifyFileIntegrity = core.VerifyFileIntegrity;
        core.MigrationEngine.ConflictResolver = resolver;
        var progress = new TestProgress();
        // As with the scan, any earlier migration is stopped before the new one starts.
        core.MigrationEngine.StopMigration();
        Assert.True(core.MigrationEngine.StartMigration(progress));
        progress.Wait();
        Assert.False(core.MigrationEngine.IsMigrationInProgress());
        // The report is read once per migration; the cancel test shows that a second call with
        // true returns null.
        return core.MigrationEngine.GetSyncReport(true);
    }

    [Fact]
    public void ToTheNewComputerCopiesThisComputersUserFolders()
    {
        using var pair = new LinkedPair();
        // Documents holds 5 bytes and Pictures 3, so migrating those two items sends 2 files and 8
        // bytes.
        Write(pair.HomeA.UserFolder("Documents"), Path.Combine("letters", "a.txt"), "12345");
        Write(pair.HomeA.UserFolder("Pictures"), "b.png", "123");
        Write(pair.HomeA.UserFolder("Music"), "c.mp3", "not selected");

        CoreUiNode computer = Scan(pair.A, CoreMigrationDirection.ToNewComputer);
        Assert.Equal(Environment.MachineName, computer.Name);
        Assert.StartsWith("Documents (5 bytes)", Item(computer, "Documents").Name);
        Assert.True(Item(computer, "Documents").IsChecked);
        // Unchecking one item leaves the computer node's IsChecked null, meaning mixed.
        Item(computer, "Music").IsChecked = false;
        Assert.Null(computer.IsChecked);
        // Toward the new computer, the destination is the other side's file system.
        Assert.Same(pair.A.RemoteFileSystem, pair.A.DestFileSystem);

        CoreSyncReport report = Migrate(pair.A);
        Assert.Equal(CoreSyncResult.FINISHED_SUCCESSFULLY, report.SyncResult);
        Assert.Equal("12345", File.ReadAllText(Path.Combine(pair.HomeB.UserFolder("Documents"), "letters", "a.txt")));
        Assert.True(File.Exists(Path.Combine(pair.HomeB.UserFolder("Pictures"), "b.png")));
        Assert.False(File.Exists(Path.Combine(pair.HomeB.UserFolder("Music"), "c.mp3")));
        Assert.Equal((2u, 8ul, 0u), (report.SendSuccesses, report.SentBytes, report.ReceiveSuccesses));
    }

    [Fact]
    public void ToTheOldComputerCopiesTheOtherComputersFoldersHere()
    {
        using var pair = new LinkedPair();
        Write(pair.HomeB.UserFolder("Videos"), "v.mp4", "video");

        CoreUiNode computer = Scan(pair.A, CoreMigrationDirection.ToOldComputer);
        // Toward the old computer, the destination is this side's file system, so files arrive
        // here and count as received.
        Assert.Same(pair.A.LocalFileSystem, pair.A.DestFileSystem);
        CoreSyncReport report = Migrate(pair.A);
        Assert.Equal("video", File.ReadAllText(Path.Combine(pair.HomeA.UserFolder("Videos"), "v.mp4")));
        Assert.Equal((0u, 1u, 5ul), (report.SendSuccesses, report.ReceiveSuccesses, report.ReceivedBytes));
    }

    [Fact]
    public void ChangedDestinationsAndCustomItemsAreUsed()
    {
        using var pair = new LinkedPair();
        Write(pair.HomeA.UserFolder("Documents"), "a.txt", "doc");
        string projects = Directory.CreateDirectory(Path.Combine(pair.HomeA.Folder, "Projects")).FullName;
        Write(projects, "p.cs", "code");
        string elsewhere = Path.Combine(pair.HomeB.Folder, "Elsewhere");
        string projectsDest = Path.Combine(pair.HomeB.Folder, "ProjectsCopy");

        CoreUiNode computer = Scan(pair.A, CoreMigrationDirection.ToNewComputer);
        // A folder outside the user folders is added as an item with its own destination.
        Assert.True(pair.A.MigrationEngine.AddMigrationItem(projects, projectsDest));
        // The same folder with a trailing separator is refused, so paths are compared without it.
        Assert.False(pair.A.MigrationEngine.AddMigrationItem(projects + Path.DirectorySeparatorChar, elsewhere));
        // The tree is fetched again so it includes the added item.
        computer = pair.A.MigrationEngine.GetMigrationItemsTree().Children.Single();

        CoreFolderMigrationTask task = CoreFolderMigrationTask.FromCoreUiNode(Item(computer, "Documents"));
        Assert.True(task.UserCanViewProperties && task.UserCanEditProperties);
        Assert.Equal(pair.HomeA.UserFolder("Documents"), task.SourceFolder);
        Assert.Equal(pair.HomeB.UserFolder("Documents"), task.DestFolder);
        // The new destination is set and the task disposed; the migration below then copies to it
        // and not to the default folder.
        task.DestFolder = elsewhere;
        task.Dispose();
        // A folder item yields no drive task.
        Assert.Null(CoreDriveMigrationTask.FromCoreUiNode(Item(computer, "Documents")));

        // Drive items may not exist on this machine. If one does, it maps to the same drive on
        // both sides and is not a folder task.
        CoreDriveMigrationTask drive = computer.Children.Select(CoreDriveMigrationTask.FromCoreUiNode).FirstOrDefault(t => t != null);
        if (drive != null)
        {
            Assert.Equal(drive.SourceDrive, drive.DestDrive);
            Assert.Null(CoreFolderMigrationTask.FromCoreUiNode(computer.Children.Last(n => CoreDriveMigrationTask.FromCoreUiNode(n) != null)));
        }
        foreach (CoreUiNode node in computer.Children)
        {
            // Only Documents and the added item, whose name is its path, stay checked.
            node.IsChecked = node.Name.StartsWith("Documents") || node.Name == projects;
        }

        Migrate(pair.A);
        Assert.Equal("doc", File.ReadAllText(Path.Combine(elsewhere, "a.txt")));
        Assert.False(File.Exists(Path.Combine(pair.HomeB.UserFolder("Documents"), "a.txt")));
        Assert.Equal("code", File.ReadAllText(Path.Combine(projectsDest, "p.cs")));

        // the defaults drop the custom item and the changed destination
        Assert.True(pair.A.MigrationEngine.ResetMigrationItems());
        computer = pair.A.MigrationEngine.GetMigrationItemsTree().Children.Single();
        Assert.DoesNotContain(computer.Children, n => n.Name == projects);
        Assert.Equal(pair.HomeB.UserFolder("Documents"), CoreFolderMigrationTask.FromCoreUiNode(Item(computer, "Documents")).DestFolder);
    }

    /// <summary>
    /// Returns whatever Answer gives, so a test can run its own code at the moment a conflict is
    /// asked about.
    /// </summary>
    private sealed class Resolver : ICoreConflictResolver
    {
        public Func<CoreConflictResolution> Answer;

        public CoreConflictResolution ResolveConflict(CoreFolderItem leftItem, CoreFolderItem rightItem, CoreFolder leftFolder, CoreFolder rightFolder)
        {
            return Answer();
        }
    }

    [Fact]
    public void ADroppedLinkDelaysTheMigrationAndARestartResumesIt()
    {
        using var pair = new LinkedPair();
        string source = pair.HomeA.UserFolder("Documents"), dest = pair.HomeB.UserFolder("Documents");
        // 1.txt copies first, 2.txt then conflicts with a file already at the destination, and
        // 3.txt comes after the conflict.
        Write(source, "1.txt", "first");
        Write(source, "2.txt", "conflict");
        Write(dest, "2.txt", "kept");
        Write(source, "3.txt", "third");
        Scan(pair.A, CoreMigrationDirection.ToNewComputer);

        // the controller's reconnect scenario: the other side waits as the server, this side resumes as the client
        Assert.True(pair.A.SetReconnectScenario(CoreReconnectScenario.MigrationServer));
        pair.A.ReconnectScenario = CoreReconnectScenario.MigrationClient;
        pair.Pump(() => pair.B.ReconnectScenario == CoreReconnectScenario.MigrationServer);

        var resolver = new Resolver();
        resolver.Answer = () =>
        {
            // At the conflict, B drops every channel and the callback waits until A sees the link
            // down, so the migration ends as TransferDelayed with 3.txt not yet copied.
            pair.B.CloseAllChannels();
            TestHome.Pump(() => !pair.A.IsConnected(), pair.A);
            return CoreConflictResolution.RightWins;
        };
        CoreSyncReport report = Migrate(pair.A, CoreConflictResolution.Ask, resolver);
        Assert.Equal(CoreSyncResult.TransferDelayed, report.SyncResult);
        Assert.True(File.Exists(Path.Combine(dest, "1.txt")));
        Assert.False(File.Exists(Path.Combine(dest, "3.txt")));

        // Once B restarts its connection and A reconnects, a second migration with RightWins sends
        // only 3.txt; 2.txt keeps the destination's text.
        pair.B.RestartConnection();
        pair.Pump(() => pair.A.IsConnected());
        report = Migrate(pair.A, CoreConflictResolution.RightWins);
        Assert.Equal(CoreSyncResult.FINISHED_SUCCESSFULLY, report.SyncResult);
        Assert.Equal(1u, report.SendSuccesses);
        Assert.Equal("third", File.ReadAllText(Path.Combine(dest, "3.txt")));
        Assert.Equal("kept", File.ReadAllText(Path.Combine(dest, "2.txt")));
    }

    [Fact]
    public void StoppingTheMigrationCancelsIt()
    {
        using var pair = new LinkedPair();
        string source = pair.HomeA.UserFolder("Documents"), dest = pair.HomeB.UserFolder("Documents");
        Write(source, "1.txt", "conflict");
        Write(dest, "1.txt", "kept");
        Write(source, "2.txt", "not copied");
        Scan(pair.A, CoreMigrationDirection.ToNewComputer);

        var resolver = new Resolver();
        resolver.Answer = () =>
        {
            // While the migration runs, the Documents task can no longer be edited.
            Assert.False(CoreFolderMigrationTask.FromCoreUiNode(Item(pair.A.MigrationEngine.GetMigrationItemsTree().Children.Single(), "Documents")).UserCanEditProperties);
            // Stopping from inside the conflict callback ends the run as USER_CANCELED, before
            // 2.txt is copied.
            Assert.True(pair.A.MigrationEngine.StopMigration());
            return CoreConflictResolution.RightWins;
        };
        CoreSyncReport report = Migrate(pair.A, CoreConflictResolution.Ask, resolver);
        Assert.Equal(CoreSyncResult.USER_CANCELED, report.SyncResult);
        Assert.False(File.Exists(Path.Combine(dest, "2.txt")));
        Assert.Null(pair.A.MigrationEngine.GetSyncReport(true));
    }

    [Fact]
    public void StoppingTheScanEndsItUnfinished()
    {
        using var pair = new LinkedPair();
        // 2000 empty files keep the scan busy long enough for StopScan to land while it is still
        // running.
        for (int i = 0; i < 2000; i++)
        {
            File.WriteAllText(Path.Combine(pair.HomeA.UserFolder("Documents"), i + ".txt"), "");
        }
        pair.A.MigrationEngine.MigrationDirection = CoreMigrationDirection.ToNewComputer;
        var progress = new TestProgress();
        Assert.True(pair.A.MigrationEngine.StartScan(progress));
        pair.A.MigrationEngine.StopScan();
        // the controller scans again at once
        Assert.True(pair.A.MigrationEngine.StartScan(new TestProgress()));
        progress.Wait();
        Assert.False(progress.Succeeded);
    }
}
