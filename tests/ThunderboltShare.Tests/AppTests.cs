/*
 * Tests the app's logic that runs without the UI by driving its own classes: the passcode and the
 * self-signed certificate with its key usage encoding, the rules for showing tools, page
 * registration and navigation, path and pattern checks, display formatting, and how ticking a node
 * in the migration tree reaches the engine. A second class reads the XAML and code-behind from the
 * repository and checks that every navigation tag and click handler is joined to code. Tests that
 * need the engine build it through TestHome or LinkedPair, and each test disposes of these with
 * using.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using ThunderboltShare;
using ThunderboltShare.Services;
using ThunderboltShare.View;
using ThunderboltShare.View.Display;
using ThunderboltShare.ViewModel;
using ThunderboltShareCore;

namespace ThunderboltShare.Tests;

// The app's logic that runs without the WinUI runtime, through the app's own classes
public class AppTests
{
    [Fact]
    public void TheWifiCertificateCarriesTheOidsExtraDataAndPasscode()
    {
        // The passcode must be exactly eight decimal digits.
        string passcode = PasscodeGenerator.GeneratePasscode(8);
        Assert.Matches("^[0-9]{8}$", passcode);
        Assert.NotEqual(passcode, PasscodeGenerator.GeneratePasscode(8) + PasscodeGenerator.GeneratePasscode(8));

        // The 24-byte buffer puts the 64-bit value at byte 0 with its low byte 0x08 first, the 42
        // at byte 8, and the date as Unix seconds in an Int64 at byte 16.
        byte[] extraData = CertificateManager.CreateExtraDataBuffer(0x0102030405060708, 42, new DateTime(2026, 1, 2, 0, 0, 0, DateTimeKind.Utc));
        Assert.Equal(24, extraData.Length);
        Assert.Equal(0x08, extraData[0]);
        Assert.Equal(42, extraData[8]);
        Assert.Equal(new DateTimeOffset(2026, 1, 2, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(), BitConverter.ToInt64(extraData, 16));

        // A GUID in the name keeps this certificate apart from any other in the store, so the
        // lookup by subject below finds exactly one.
        string name = "tbtshare-test-" + Guid.NewGuid().ToString("N");
        var manager = new CertificateManager();
        Assert.True(manager.GenerateSelfSignedCertificate(name, "1.3.6.1.4.1.57424.1.1", "1.3.6.1.4.1.57424.1.2", extraData, passcode));
        using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadOnly);
            // Single throws when the store holds zero or several matches for the subject.
            X509Certificate2 certificate = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, "CN=" + name, false).Single();
            Assert.True(certificate.HasPrivateKey);
            var usages = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().Single().EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Select(o => o.Value).ToList();
            Assert.Equal("1.3.6.1.4.1.57424.1.1", usages[0]);
            // The third usage carries the second OID followed by one decimal arc per byte, first
            // the extra data and then the UTF-8 passcode, so extra data starting 8, 7, 6 gives
            // "1.3.6.1.4.1.57424.1.2.8.7.6…".
            Assert.Equal("1.3.6.1.4.1.57424.1.2." + string.Join(".", extraData.Concat(System.Text.Encoding.UTF8.GetBytes(passcode))), usages[2]);
        }
        // The first removal returns true and clears the store, and the second returns false
        // because nothing is left to remove.
        Assert.True(manager.RemoveSelfSignedCertificate(name));
        Assert.False(manager.RemoveSelfSignedCertificate(name));
    }

    /// <summary>
    /// Starts the core from the test home and builds the view model from its group policy settings,
    /// then disposes of the core and keeps only the tools part. Any policies file must be written
    /// before this call.
    /// </summary>
    private static ToolsViewModel Tools(TestHome home)
    {
        ThunderboltShareCore core = home.Start();
        var viewModel = new ThunderboltShareAppViewModel(core.GroupPolicySettings);
        core.Dispose();
        return viewModel.ToolsViewModel;
    }

    [Fact]
    public void ToolsShowOnlyWhenConnectedLicensedAndAllowed()
    {
        using var home = new TestHome();
        ToolsViewModel tools = Tools(home);
        // A new view model shows no tool until the other computer is connected and licensed.
        Assert.False(tools.RemoteDesktopTool || tools.DragDropTool || tools.SyncTool || tools.TransferTool || tools.ExtendedDisplayTool);
        var changed = new List<string>();
        tools.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        // This single flag turns on all five tools and raises a change for ToolsLabels.
        tools.IsConnectedAndLicensed = true;
        Assert.True(tools.RemoteDesktopTool && tools.DragDropTool && tools.SyncTool && tools.TransferTool && tools.ExtendedDisplayTool);
        Assert.Contains(nameof(ToolsViewModel.ToolsLabels), changed);
        Assert.True(tools.RemoteDesktopShortcut && tools.DragDropShortcut && tools.ToolsMenuShortcut);
        // The sync shortcut stays off until the tools page is the current one.
        Assert.False(tools.SyncShortcut);
        tools.IsAtToolsPage = true;
        Assert.True(tools.SyncShortcut && tools.TransferShortcut);

        // a transfer on the other computer hides the shortcuts
        tools.TransferInProgress.IsInProgress = true;
        Assert.False(tools.ToolsMenuShortcut);
        tools.TransferInProgress.IsInProgress = false;

        // Wi-Fi/LAN and the Express brand allow only the transfer
        tools.IsAuthenticatedChannel = true;
        Assert.False(tools.RemoteDesktopTool || tools.DragDropTool || tools.SyncTool || tools.ExtendedDisplayTool || tools.ToolsLabels);
        Assert.True(tools.TransferTool);
        tools.IsAuthenticatedChannel = false;
        // The list is cleared so that the next check proves the IsExpress setter itself raised the
        // ToolsLabels change.
        changed.Clear();
        tools.IsExpress = true;
        Assert.False(tools.RemoteDesktopTool || tools.SyncTool);
        Assert.Contains(nameof(ToolsViewModel.ToolsLabels), changed);
        Assert.True(tools.TransferTool);
        tools.IsExpress = false;

        // one screen tool at a time, none while OBS is on
        tools.IsExtendedDisplayActive = true;
        // An active extended display turns off the remote desktop tool.
        Assert.False(tools.RemoteDesktopToolEnabled);
        tools.IsExtendedDisplayActive = false;
        tools.ObsPluginServer.Active = true;
        // While the OBS plugin server is active, both screen tools are disabled, and LAN stays
        // allowed because no policy denies it.
        Assert.False(tools.RemoteDesktopToolEnabled || tools.ExtendedDisplayToolEnabled);
        Assert.True(tools.AllowLan);
    }

    [Fact]
    public void GroupPolicyTakesToolsAway()
    {
        using var home = new TestHome();
        // The policies file goes in the home folder before Tools starts the core. Each Disable
        // flag takes away its tool, and no flag here covers the extended display.
        File.WriteAllText(Path.Combine(home.Folder, "policies.json"),
            "{ \"DisableRemoteConnect\": true, \"DisableDragAndDrop\": true, \"DisableSync\": true, \"DisableMigration\": true, \"DisableLan\": true }");
        ToolsViewModel tools = Tools(home);
        tools.IsConnectedAndLicensed = true;
        Assert.False(tools.RemoteDesktopTool || tools.DragDropTool || tools.SyncTool || tools.TransferTool || tools.AllowLan);
        Assert.True(tools.ExtendedDisplayTool);
    }

    [Fact]
    public void PagesGroupAndRejectDuplicates()
    {
        var pages = new PageService();
        pages.AddPage("IntroPage", typeof(object), AppState.HomeGroupName);
        pages.AddPage("ToolsPage", typeof(string), AppState.HomeGroupName);
        // A null group leaves the page outside any group.
        pages.AddPage("SettingsPage", typeof(int), null);
        // Both a repeated page name and a page name equal to a group name are refused.
        Assert.Throws<InvalidArgumentException>(() => pages.AddPage("ToolsPage", typeof(object)));
        Assert.Throws<InvalidArgumentException>(() => pages.AddPage(AppState.HomeGroupName, typeof(object)));
        // Group pages come back in the order they were added.
        Assert.Equal(new[] { "IntroPage", "ToolsPage" }, pages.GetGroupPages(AppState.HomeGroupName).Select(p => p.PageName));
        Assert.Null(pages.GetPageInfo("HelpPage"));
        Assert.Equal(typeof(string), pages.GetPageInfo("ToolsPage").PageType);

        // the group starts at its first page; without a frame nothing navigates
        var navigation = new NavigationService(pages);
        Assert.Equal("IntroPage", navigation.GetGroupCurrentPage(AppState.HomeGroupName));
        // A page outside any group has no group current page.
        Assert.Null(navigation.GetGroupCurrentPage("SettingsPage"));
        // Without a frame, navigation returns false and leaves no current page or group.
        Assert.False(navigation.NavigateToPageOrGroup(AppState.HomeGroupName));
        Assert.Null(navigation.GetCurrentGroupOrPageName());
    }

    [Fact]
    public void PathChecksAndPatternsRefuseWhatTheyCannotTake()
    {
        Assert.True(UnixPathUtil.IsValidPath("/home/user/Documents"));
        // A path that ends in ".." is refused.
        Assert.False(UnixPathUtil.IsValidPath("/home/user/.."));
        Assert.True(global::Misc.StringPattern.MatchAndAllowNull("*.txt", "notes.txt"));
        Assert.False(global::Misc.StringPattern.MatchAndAllowNull("notes^", "notes.txt"));
    }

    [Fact]
    public void DisplayHelpersFormatSizesSpeedsAndGlyphs()
    {
        // The replace makes the check independent of the culture's decimal separator: 1572864 /
        // 1048576 = 1.5.
        Assert.Equal("1.50 MB", SyncDisplay.ShowFileSize(1572864).Replace(',', '.'));
        // 102400 bytes per second / 1024 = 100 KB/s.
        Assert.Equal("100 KB/s", SyncDisplay.ShowNetworkSpeed(102400));
        Assert.Equal("\uEC61", SyncDisplay.ShowSyncResultGlyph(CoreSyncResult.FINISHED_SUCCESSFULLY));
        Assert.Equal("\uE814", SyncDisplay.ShowSyncResultGlyph(CoreSyncResult.USER_CANCELED));
        // A lost connection and a missing licence show the same glyph, and so do a finished sync
        // and a connected computer.
        Assert.Equal("\uEB90", SyncDisplay.ShowSyncResultGlyph(CoreSyncResult.PEER_LOST_CONNECTION));
        Assert.Equal("\uE9CE", LicensingDisplay.ShowLicensingGlyph(LicenseStatus.LicenseStatusType.CheckingStatus));
        Assert.Equal("\uEB90", LicensingDisplay.ShowLicensingGlyph(LicenseStatus.LicenseStatusType.NotLicensed));
        Assert.Equal("\uEC61", LicensingDisplay.ShowLicensingGlyph(LicenseStatus.LicenseStatusType.ConnectedPC));
    }

    [Fact]
    public void CheckingATreeNodeChecksItsChildrenAndTheEngineCountsThem()
    {
        // LinkedPair gives two connected engines, and the file is placed in the Documents folder
        // of the first computer's home.
        using var pair = new LinkedPair();
        File.WriteAllText(Path.Combine(pair.HomeA.UserFolder("Documents"), "a.txt"), "a");
        pair.A.MigrationEngine.MigrationDirection = CoreMigrationDirection.ToNewComputer;
        var progress = new TestProgress();
        Assert.True(pair.A.MigrationEngine.StartScan(progress));
        // The scan runs in the background, so the test waits on the progress object before reading
        // the tree.
        progress.Wait();

        List<IUiNode> roots = UiNodeUtil.ConvertToUiNodes(pair.A.MigrationEngine.GetMigrationItemsTree());
        IUiNode computer = roots.Single();
        // The single root node is this machine.
        Assert.Equal(Environment.MachineName, computer.Name);
        var changed = new List<string>();
        computer.Children[0].PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        // Unchecking the root passes down to every child and into the engine's selection, and each
        // child raises a PropertyChanged for IsChecked.
        computer.IsChecked = false;
        Assert.All(computer.Children, c => Assert.False(c.IsChecked));
        Assert.False(pair.A.MigrationEngine.IsAtLeastOneItemSelected());
        Assert.Contains("IsChecked", changed);

        computer.Children[0].IsChecked = true;
        // With one child checked and the rest unchecked, the root reads null, the mixed state.
        Assert.Null(computer.IsChecked);
        Assert.True(pair.A.MigrationEngine.IsAtLeastOneItemSelected());
    }
}

// How the app's pages and controls are joined to their code
public class JoinTests
{
    /// <summary>
    /// Source paths are found from the repository root, so these tests need the repository checked
    /// out.
    /// </summary>
    private static readonly string s_Source = Path.Combine(TestHome.RepositoryRoot(), "001_ThunderboltShare", "src");

    [Fact]
    public void EveryNavigationItemReachesAPageOrAnAction()
    {
        var window = System.Xml.Linq.XDocument.Load(Path.Combine(s_Source, "ThunderboltShare", "Views", "MainWindow.xaml"));
        // Collects the Tag of any element in the main window that has one.
        List<string> tags = window.Descendants().Select(e => (string)e.Attribute("Tag")).Where(t => t != null).ToList();
        // Page names come from a static PageName field on any type in the app assembly.
        var pages = typeof(App).Assembly.GetTypes().Select(t => t.GetField("PageName")?.GetValue(null) as string).Where(n => n != null);
        // Actions are the app's constants whose names start with Shortcut_ or Special_.
        var actions = typeof(App).GetFields().Where(f => f.IsLiteral && (f.Name.StartsWith("Shortcut_") || f.Name.StartsWith("Special_"))).Select(f => (string)f.GetValue(null));
        Assert.All(tags, tag => Assert.True(pages.Contains(tag) || actions.Contains(tag), tag + " reaches nothing"));
        Assert.Contains(App.Shortcut_RemoteDesktop, tags);
        Assert.Contains(App.Special_LicensingInfo, tags);
        Assert.Contains("HelpPage", tags);
    }

    [Fact]
    public void EveryClickHandlerIsWiredInItsXaml()
    {
        int handlers = 0;
        foreach (string xamlFile in Directory.EnumerateFiles(s_Source, "*.xaml", SearchOption.AllDirectories))
        {
            string xaml = File.ReadAllText(xamlFile);
            // Takes the last segment of x:Class. When the file has none, the class name is empty
            // and the file is skipped below.
            string className = Regex.Match(xaml, @"x:Class=""[\w.]*\.(\w+)""").Groups[1].Value;
            foreach (string codeFile in Directory.EnumerateFiles(Path.GetDirectoryName(xamlFile), "*.cs"))
            {
                string code = File.ReadAllText(codeFile);
                // The trailing space stops a class name from matching a longer class name that
                // starts with it.
                if (className.Length == 0 || !code.Contains("partial class " + className + " "))
                {
                    continue;
                }
                // Matches click handler signatures, with or without the Microsoft.UI.Xaml prefix
                // on RoutedEventArgs.
                foreach (Match handler in Regex.Matches(code, @"void (\w+)\(object sender, (?:Microsoft\.UI\.Xaml\.)?RoutedEventArgs e\)"))
                {
                    string name = handler.Groups[1].Value;
                    // Handlers attached in code with += are exempt. Every other handler must
                    // appear as a quoted attribute value in the XAML.
                    if (!code.Contains("+= " + name))
                    {
                        handlers++;
                        Assert.True(xaml.Contains("\"" + name + "\""), name + " of " + className + " is not wired");
                    }
                }
            }
        }
        // The lower bound fails the test if the patterns stop matching, because otherwise the loop
        // would pass without checking anything.
        Assert.True(handlers > 30);
    }
}
