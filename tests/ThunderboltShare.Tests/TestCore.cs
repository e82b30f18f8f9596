/*
 * Fixtures that run real ThunderboltShareCore instances in-process. TestHome creates a fresh
 * temporary folder, optionally writes settings.json into it, and points THUNDERBOLTSHARE_HOME at
 * it just before a core is created, because the variable is shared by the whole process.
 * LinkedPair starts two cores with crossed port settings and records every connection status each
 * one reports. Pump drives the cores' idle processing until a condition holds. TestProgress
 * records what an engine reports and lets a test block until it finishes.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using ThunderboltShare;

// Each core keeps its state under THUNDERBOLTSHARE_HOME, which is process-wide: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThunderboltShare.Tests;

// A home folder for one instance of the program, with the settings it starts with
public sealed class TestHome : IDisposable
{
    /// <summary>
    /// With null settings no settings.json is written.
    /// </summary>
    public TestHome(Dictionary<string, object> settings = null)
    {
        // The "N" format gives 32 hex digits, so every home is a separate folder under tbs-tests.
        Folder = Path.Combine(Path.GetTempPath(), "tbs-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        if (settings != null)
        {
            // Values declared as object are serialized by their runtime type, so ints become JSON
            // numbers.
            File.WriteAllText(Path.Combine(Folder, "settings.json"), JsonSerializer.Serialize(settings));
        }
    }

    public string Folder { get; }

    public string UserFolder(string name) => Path.Combine(Folder, "UserFolders", name);

    public string LogText(string fileName) => File.ReadAllText(Path.Combine(Folder, "Logs", fileName));

    public void Select()
    {
        // This affects every core created afterwards in the process until another home is
        // selected.
        Environment.SetEnvironmentVariable("THUNDERBOLTSHARE_HOME", Folder);
    }

    public ThunderboltShareCore Start()
    {
        Select();
        var core = new ThunderboltShareCore();
        // The test fails here if Initialize returns false.
        Assert.True(core.Initialize(false));
        return core;
    }

    public void Dispose()
    {
        try
        {
            // Only IOException is swallowed, which leaves the folder behind; other exceptions
            // still propagate.
            Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
        }
    }

    public static string RepositoryRoot()
    {
        string folder = AppContext.BaseDirectory;
        // This walks up the parent folders. If no solution file is found, GetDirectoryName reaches
        // null at the root and Path.Combine throws.
        while (!File.Exists(Path.Combine(folder, "ThunderboltShare.sln")))
        {
            folder = Path.GetDirectoryName(folder);
        }
        return folder;
    }

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port, which is read back and then released.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Runs the idle pump of the cores, as the main window's timer does, until the condition holds
    public static void Pump(Func<bool> condition, params ThunderboltShareCore[] cores)
    {
        // The condition is tested before the first pump, so a condition that is already true
        // returns at once. Otherwise the test fails after 15 seconds.
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "timed out waiting");
            foreach (var core in cores)
            {
                core.HandleIdleProcessing();
            }
            Thread.Sleep(20);
        }
    }
}

// Two instances on this machine joined by the link; A dials, B listens
public sealed class LinkedPair : IDisposable
{
    public readonly TestHome HomeA;
    public readonly TestHome HomeB;
    public ThunderboltShareCore A;
    public ThunderboltShareCore B;
    public readonly List<(bool connected, bool authenticated, ConnectionSubstatus status)> StatusA = new();
    public readonly List<(bool connected, bool authenticated, ConnectionSubstatus status)> StatusB = new();

    public LinkedPair(bool connect = true)
    {
        // A always takes the lower port of each pair and B the higher. For example, with first
        // 50123 and second 50011, A links on 50011 and B on 50123.
        int first = TestHome.FreePort(), second = TestHome.FreePort(), third = TestHome.FreePort(), fourth = TestHome.FreePort();
        int portA = Math.Min(first, second), portB = Math.Max(first, second);
        int networkA = Math.Min(third, fourth), networkB = Math.Max(third, fourth);
        // Each side's peer ports are the other side's own ports. Only A gets ObsPluginServerPort.
        HomeA = new TestHome(new() { ["LinkPort"] = portA, ["PeerLinkPort"] = portB, ["NetworkPort"] = networkA, ["PeerNetworkPort"] = networkB, ["ObsPluginServerPort"] = TestHome.FreePort() });
        HomeB = new TestHome(new() { ["LinkPort"] = portB, ["PeerLinkPort"] = portA, ["NetworkPort"] = networkB, ["PeerNetworkPort"] = networkA });
        A = HomeA.Start();
        // The handler is attached after Start, so statuses raised during Initialize are not
        // recorded.
        A.ConnectionStatusChanged += (c, a, s) => StatusA.Add((c, a, s));
        // StartB selects HomeB last, so THUNDERBOLTSHARE_HOME is left pointing at HomeB.
        B = StartB();
        if (connect)
        {
            A.StartThunderboltConnection();
            B.StartThunderboltConnection();
            // This waits for at least one status from each side, not for a completed connection.
            Pump(() => StatusA.Count > 0 && StatusB.Count > 0);
        }
    }

    /// <summary>
    /// Starting B again on the same home appends its statuses to the same StatusB list.
    /// </summary>
    public ThunderboltShareCore StartB()
    {
        var core = HomeB.Start();
        core.ConnectionStatusChanged += (c, a, s) => StatusB.Add((c, a, s));
        return core;
    }

    public void Pump(Func<bool> condition)
    {
        TestHome.Pump(condition, A, B);
    }

    public void Dispose()
    {
        // The cores are disposed before their homes, so the folders are deleted only afterwards.
        A.Dispose();
        B.Dispose();
        HomeA.Dispose();
        HomeB.Dispose();
    }
}

// Records what an engine reports, as CoreProgressHandler does for the pages
public sealed class TestProgress : ICoreProgress
{
    /// <summary>
    /// Done is set by Finished and never reset.
    /// </summary>
    public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
    /// <summary>
    /// TotalTicks and Ticks keep only the latest values reported.
    /// </summary>
    public uint TotalTicks;
    public uint Ticks;
    public bool? Succeeded;
    public readonly List<string> Statuses = new();
    /// <summary>
    /// OnStatus runs after the text is added to Statuses; by default it does nothing.
    /// </summary>
    public Action<string> OnStatus = _ => { };

    public void SetTotalTicks(uint totalTicks) => TotalTicks = totalTicks;
    public void TicksCompleted(uint totalTicksCompleted) => Ticks = totalTicksCompleted;
    public void TimeRemaining(double timeInSeconds) { }
    public void Log(string text) { }
    public void StatusUpdate(string text)
    {
        Statuses.Add(text);
        OnStatus(text);
    }

    public void Finished(bool succeeded)
    {
        // Succeeded is written before Done is set, so a caller returning from Wait sees it.
        Succeeded = succeeded;
        Done.Set();
    }

    public void Wait()
    {
        Assert.True(Done.Wait(TimeSpan.FromSeconds(30)), "the engine did not finish");
    }
}
