/*
 * Checks the core against a throwaway TestHome, one home per test. A test either calls Start for a
 * running core, or calls Select before the static calls so they act on that home. Settings, the
 * once-only metric, the cable marker and the recorded version are disposed, then read back from a
 * second Start or a second call on the same home, so each must be kept in the home and not only in
 * memory. Exports and log lines are checked by reading the XML and log files the core leaves in
 * the home folder.
 */
using System.Xml.Linq;
using ThunderboltShare;

namespace ThunderboltShare.Tests;

// The core as the app starts and uses it: settings, single instance, command-line exports, logs and metrics, licence
public class CoreTests
{
    [Fact]
    public void SettingsSurviveANewInstanceOnTheSameHome()
    {
        using var home = new TestHome();
        var core = home.Start();
        Assert.True(core.ShowIntroPage);
        Assert.False(core.EulaAccepted);
        core.Theme = CoreApplicationTheme.Dark;
        core.OverrideLanguage = "de-DE";
        core.UISounds = CoreSoundPlayerMode.Off;
        core.SpatialAudio = CoreSoundPlayerMode.On;
        core.EulaAccepted = true;
        core.ShowIntroPage = false;
        core.VerifyFileIntegrity = true;
        core.ClipboardIntegration = false;
        // The core is disposed before the next Start because, as the next test shows, a second
        // core cannot initialize while another holds the same home.
        core.Dispose();

        core = home.Start();
        Assert.Equal(CoreApplicationTheme.Dark, core.Theme);
        Assert.Equal("de-DE", core.OverrideLanguage);
        // Off is written but Disabled is expected back, so the stored sound mode does not come
        // back as the value that was set.
        Assert.Equal(CoreSoundPlayerMode.Disabled, core.UISounds);
        Assert.Equal(CoreSoundPlayerMode.On, core.SpatialAudio);
        Assert.True(core.EulaAccepted);
        Assert.False(core.ShowIntroPage);
        Assert.True(core.VerifyFileIntegrity);
        Assert.False(core.ClipboardIntegration);
        // Brand was never set, so with no Brand entry in the home it reads as ThunderboltShare.
        Assert.Equal(ThunderboltAppBrand.ThunderboltShare, core.Brand);
        core.Dispose();
    }

    [Fact]
    public void OnlyOneInstanceRunsOnAHome()
    {
        using var home = new TestHome();
        var first = home.Start();
        Assert.True(first.IsInitialized);

        // This second core is built directly and not through home.Start; while the first core
        // holds the home, its Initialize returns false and leaves it uninitialized.
        var second = new ThunderboltShareCore();
        Assert.False(second.Initialize(false));
        Assert.False(second.IsInitialized);

        // A second home is started and disposed in between, so another home's core is no hindrance
        // to the first home's lock.
        using var otherHome = new TestHome();
        otherHome.Start().Dispose();

        first.Shutdown(false);
        // Select points back at the first home after otherHome was started, so the retried
        // Initialize targets the home that Shutdown has just released.
        home.Select();
        Assert.True(second.Initialize(false));
        second.Dispose();
    }

    [Fact]
    public void DetectSystemWritesThisMachinesFacts()
    {
        using var home = new TestHome();
        home.Select();
        string path = Path.Combine(home.Folder, "detected.xml");
        Assert.True(ThunderboltShareCore.DetectSystemAndDevices(path));

        XElement system = XDocument.Load(path).Root;
        Assert.Equal(Environment.MachineName, system.Element("ComputerName").Value);
        Assert.Equal(Environment.ProcessorCount.ToString(), system.Element("Processors").Value);
        Assert.Equal(ThunderboltShareCore.AppVersion, system.Element("AppVersion").Value);
        // The export has to list the drive that holds the home folder among its Drives, each keyed
        // by a Root attribute.
        Assert.Contains(system.Element("Drives").Elements(), d => d.Attribute("Root").Value == Path.GetPathRoot(home.Folder));
        Assert.NotNull(system.Element("NetworkAdapters"));
        Assert.NotNull(system.Element("ThunderboltControllers"));

        // The folder "missing" does not exist, so the write fails; the export returns false and
        // logs the error instead of throwing.
        Assert.False(ThunderboltShareCore.DetectSystemAndDevices(Path.Combine(home.Folder, "missing", "detected.xml")));
        Assert.Contains("[ERROR] Failed to export System", home.LogText("ThunderboltShare.log"));
    }

    [Fact]
    public void ExportedLicensingFileSaysNotLicensed()
    {
        using var home = new TestHome();
        home.Select();
        string path = Path.Combine(home.Folder, "licensing.xml");
        Assert.True(ThunderboltShareCore.ExportLicensingFile(path));

        XElement license = XDocument.Load(path).Root.Element("License");
        Assert.Equal("false", license.Attribute("IsLicensed").Value);
        Assert.Equal("NotLicensed", license.Attribute("Type").Value);
    }

    [Fact]
    public void TheComputerIsNeverLicensed()
    {
        // TestHome takes initial settings as a dictionary, and the brand is stored as its integer
        // value.
        using var home = new TestHome(new() { ["Brand"] = (int)ThunderboltAppBrand.Express });
        var core = home.Start();
        Assert.False(core.IsEitherComputerLicensed());
        Assert.False(core.LicenseInfo.IsLicensed);
        Assert.Equal(LicenseStatus.LicenseStatusType.NO_LICENSE, core.LicenseInfo.LicenseType);
        Assert.Equal(ThunderboltAppBrand.Express, core.Brand);
        Assert.False(ThunderboltShareCore.HasEvalExpired());
        core.Dispose();
    }

    [Fact]
    public void MetricsAreLoggedAndOnceOnlyEventsStayReported()
    {
        using var home = new TestHome();
        home.Select();
        Assert.True(ThunderboltShareCore.ReportEventImmediately(CoreMetricsEventCode.OnInstall));
        // ReportEventOnce returns true only the first time the event is reported on a home.
        Assert.True(ThunderboltShareCore.ReportEventOnce(CoreMetricsEventCode.LicenseStatusLicensed));
        Assert.False(ThunderboltShareCore.ReportEventOnce(CoreMetricsEventCode.LicenseStatusLicensed));

        var core = home.Start();
        Assert.True(ThunderboltShareCore.Report_Event(CoreMetricsEventCode.NavigatePage, "<Page Name=\"ToolsPage\" />"));
        // Still false after a core starts, so the once-only mark lives in the home and not in the
        // running core.
        Assert.False(ThunderboltShareCore.ReportEventOnce(CoreMetricsEventCode.LicenseStatusLicensed));
        core.Dispose();

        // Three lines are left: OnInstall, the one accepted LicenseStatusLicensed and
        // NavigatePage; the refused repeats write nothing.
        string[] metrics = home.LogText("Metrics.log").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(3, metrics.Length);
        Assert.EndsWith("OnInstall", metrics[0].Trim());
        // The event's extra text is appended after the code name and a single space.
        Assert.EndsWith("NavigatePage <Page Name=\"ToolsPage\" />", metrics[2].Trim());
    }

    [Fact]
    public void LogLinesGoToTheHomesLog()
    {
        using var home = new TestHome();
        home.Select();
        ThunderboltShareCore.LogInfo("hello info");
        ThunderboltShareCore.LogError("hello error");
        string log = home.LogText("ThunderboltShare.log");
        Assert.Contains("[INFO] hello info", log);
        Assert.Contains("[ERROR] hello error", log);
    }

    [Fact]
    public void PostUpdateRecordsTheNewVersionOnce()
    {
        // The seeded LastVersion gives HandlePostUpdate a version that differs from AppVersion.
        using var home = new TestHome(new() { ["LastVersion"] = "1.0.0.0" });
        home.Select();
        Assert.True(ThunderboltShareCore.HandlePostUpdate());
        // The first call records the current version, so the second finds nothing to update and
        // returns false.
        Assert.False(ThunderboltShareCore.HandlePostUpdate());
        Assert.Contains("Updated from version '1.0.0.0' to " + ThunderboltShareCore.AppVersion, home.LogText("ThunderboltShare.log"));
        Assert.False(ThunderboltShareCore.ShowReleaseNotes());
    }

    [Fact]
    public void GroupPolicyComesFromThePoliciesFile()
    {
        using var home = new TestHome();
        var core = home.Start();
        // With no policies.json every policy flag is false.
        Assert.False(core.GroupPolicySettings.DisableApp);
        Assert.False(core.GroupPolicySettings.DisableLan);
        core.Dispose();

        File.WriteAllText(Path.Combine(home.Folder, "policies.json"), "{ \"DisableApp\": true, \"DisableSync\": true }");
        core = home.Start();
        Assert.True(core.GroupPolicySettings.DisableApp);
        Assert.True(core.GroupPolicySettings.DisableSync);
        // Keys missing from the JSON stay false, so the file only needs to name the policies it
        // turns on.
        Assert.False(core.GroupPolicySettings.DisableMigration);
        core.Dispose();
    }

    [Fact]
    public void CableDetectionLaunchIsSeenOnceAndPolicyCanTurnItOff()
    {
        using var home = new TestHome();
        // An empty file named CableDetected in the home is enough to mark a launch by cable
        // detection.
        File.WriteAllText(Path.Combine(home.Folder, "CableDetected"), "");
        var core = home.Start();
        Assert.True(core.LaunchedByCableDetection);
        core.Dispose();
        core = home.Start();
        // The second start sees false, so the first start consumed the marker.
        Assert.False(core.LaunchedByCableDetection);
        core.Dispose();

        // With DisableCableDetection set, a fresh marker is ignored.
        File.WriteAllText(Path.Combine(home.Folder, "policies.json"), "{ \"DisableCableDetection\": true }");
        File.WriteAllText(Path.Combine(home.Folder, "CableDetected"), "");
        core = home.Start();
        Assert.False(core.LaunchedByCableDetection);
        core.Dispose();
    }

    [Theory]
    [InlineData(0, "0 bytes")]
    [InlineData(1023, "1023 bytes")]
    [InlineData(1536, "1.50 KB")]
    [InlineData(15L * 1024 * 1024, "15.0 MB")]
    [InlineData(150L * 1024 * 1024 * 1024, "150 GB")]
    public void ByteSizesReadLikeExplorer(long bytes, string text)
    {
        // Commas become dots so the check holds in cultures with a comma decimal separator. 1023
        // stays in bytes because it is below 1024, while 1536 / 1024 = 1.5 prints as 1.50 KB. The
        // three-digit examples show the decimals shrinking as the whole part grows: 15.0 MB, then
        // 150 GB.
        Assert.Equal(text, CoreConverter.FormatByteSize(bytes).Replace(',', '.'));
        // The speed format is the size text followed by "/s".
        Assert.Equal(text + "/s", CoreConverter.FormatNetworkSpeed(bytes).Replace(',', '.'));
    }
}
