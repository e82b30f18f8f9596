/*
 * Runs two cores on this machine, each with its own home, and links them over loopback as if each
 * were the other computer. LinkedPair holds cores A and B with homes HomeA and HomeB. It records
 * each side's ConnectionStatusChanged as StatusA and StatusB tuples of (connected, a second flag,
 * substatus). Its Pump waits until a condition holds. Some tests stand in for the other computer
 * with a raw TcpListener. That listener takes the core's outgoing connection on the PeerLinkPort
 * read from settings.json, then sends frames built by SendFrame. Each test then checks the events,
 * results and counters that one side's calls raise on the other.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ThunderboltShare;

namespace ThunderboltShare.Tests;

// Two instances on this machine, each with its own home, linked on the loopback as the other computer
public class LinkTests
{
    [Fact]
    public void LinkedComputersAreUnlicensedOnBothSides()
    {
        using var pair = new LinkedPair();
        // Single means that connecting raises exactly one status change on each side.
        Assert.Equal((true, false, ConnectionSubstatus.Unlicensed), pair.StatusA.Single());
        Assert.Equal((true, false, ConnectionSubstatus.Unlicensed), pair.StatusB.Single());
        Assert.True(pair.A.IsConnected());
        Assert.False(pair.A.IsConnectionPending());
        Assert.False(pair.A.IsEitherComputerLicensed());
        Assert.False(pair.B.IsEitherComputerLicensed());
        // Both sides run the same version, so no update is reported; Unused exists only because a
        // ref argument needs a variable.
        Assert.False(pair.A.CheckIfUpdateAvailable(ref Unused));
    }

    private static bool Unused;

    [Fact]
    public void WithoutALinkTheToolsAnswerDeviceNotConnected()
    {
        using var pair = new LinkedPair(connect: false);
        // Without the other side, starting the connection leaves it pending and not connected.
        pair.A.StartThunderboltConnection();
        Assert.True(pair.A.IsConnectionPending());
        Assert.False(pair.A.IsConnected());
        // Each remote tool refuses with DeviceNotConnected, and there are no channel statistics
        // until a channel exists.
        Assert.Equal(CoreResult.DeviceNotConnected, pair.A.TellRemoteWizardTransferInProgress(TransferInProgressStatus.FileTransfer));
        Assert.Equal(CoreResult.DeviceNotConnected, pair.A.StartRemoteControl(false));
        Assert.Equal(CoreResult.DeviceNotConnected, pair.A.StartDragDrop());
        Assert.Equal(CoreResult.DeviceNotConnected, pair.A.StartExtendedDisplay(CoreExtendedDisplayMonitorMode.Extend));
        Assert.False(pair.A.IsExtendedDisplayActive);
        Assert.False(pair.A.StartDiagnosticsStressTest(2, 1024));
        Assert.Null(pair.A.ChannelStatistics);
        Assert.False(pair.A.SetReconnectScenario(CoreReconnectScenario.MigrationServer));
    }

    [Fact]
    public void AnotherVersionOnTheOtherSideRequiresAnUpdate()
    {
        foreach (var (version, older) in new[] { ("99.0.0.0", true), ("1.0.0.0", false) })
        {
            // PeerLinkPort is a free port that the test itself listens on, so the core's outgoing
            // link reaches this test's listener.
            using var home = new TestHome(new() { ["LinkPort"] = 1, ["PeerLinkPort"] = TestHome.FreePort() });
            var core = home.Start();
            var statuses = new List<ConnectionSubstatus>();
            bool updateAvailable = false;
            core.ConnectionStatusChanged += (c, a, s) => statuses.Add(s);
            core.UpdateAvailable += () => updateAvailable = true;
            core.StartCheckingForUpdates();

            // the other computer, an older or newer program
            var listener = new TcpListener(IPAddress.Loopback, FileSettingsPort(home));
            listener.Start();
            core.StartThunderboltConnection();
            using var peer = listener.AcceptTcpClient();
            // The fake peer answers with a HELLO frame whose JSON carries its version and computer
            // name.
            SendFrame(peer.GetStream(), "HELLO {\"Version\":\"" + version + "\",\"ComputerName\":\"OTHER\"}");
            TestHome.Pump(() => statuses.Count > 0, core);

            // A version mismatch in either direction raises exactly one UpdateRequired status.
            Assert.Equal(ConnectionSubstatus.UpdateRequired, statuses.Single());
            // The ref value starts as the opposite of the expected answer, so the next assert
            // proves that CheckIfUpdateAvailable wrote it.
            bool ourVersionIsOlder = !older;
            Assert.True(core.CheckIfUpdateAvailable(ref ourVersionIsOlder));
            Assert.Equal(older, ourVersionIsOlder);
            // UpdateAvailable fires only when the other side runs the newer version.
            Assert.Equal(older, updateAvailable);
            core.CloseAllChannels();
            listener.Stop();
            core.Dispose();
        }
    }

    /// <summary>
    /// Reads back the PeerLinkPort seeded through TestHome from the home's settings.json.
    /// </summary>
    private static int FileSettingsPort(TestHome home)
    {
        return System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(home.Folder, "settings.json"))).RootElement.GetProperty("PeerLinkPort").GetInt32();
    }

    /// <summary>
    /// A frame is a 5-byte header and then UTF-8 text. The first four bytes hold the payload length
    /// plus one as a little-endian Int32, and the fifth stays zero. For "GARBAGE" (7 bytes) the
    /// header is 08 00 00 00 00.
    /// </summary>
    private static void SendFrame(NetworkStream stream, string text)
    {
        byte[] payload = Encoding.UTF8.GetBytes(text);
        var header = new byte[5];
        BinaryPrimitives.WriteInt32LittleEndian(header, payload.Length + 1);
        stream.Write(header);
        stream.Write(payload);
    }

    [Fact]
    public void APeerThatDoesNotAnswerTheHandshakeIsBad()
    {
        using var home = new TestHome(new() { ["LinkPort"] = 1, ["PeerLinkPort"] = TestHome.FreePort() });
        var core = home.Start();
        var statuses = new List<ConnectionSubstatus>();
        core.ConnectionStatusChanged += (c, a, s) => statuses.Add(s);
        var listener = new TcpListener(IPAddress.Loopback, FileSettingsPort(home));
        listener.Start();
        core.StartThunderboltConnection();
        using var peer = listener.AcceptTcpClient();
        // A frame that is not a HELLO produces exactly one RemoteSideIsBad status and no
        // connection.
        SendFrame(peer.GetStream(), "GARBAGE");
        TestHome.Pump(() => statuses.Count > 0, core);
        Assert.Equal(ConnectionSubstatus.RemoteSideIsBad, statuses.Single());
        Assert.False(core.IsConnected());
        listener.Stop();
        core.Dispose();
    }

    [Fact]
    public void TheNetworkChannelAuthenticatesOnlyWithTheRightSecrets()
    {
        using var pair = new LinkedPair(connect: false);
        // Each side opens the network channel with its own secret and must then be told the secret
        // it expects from the other side.
        Assert.True(pair.A.ConnectSecureNetworkChannel("11112222"));
        Assert.True(pair.B.ConnectSecureNetworkChannel("33334444"));
        Assert.True(pair.A.SetExpectedRemoteSecret("33334444"));
        // While only A expects a secret, 300 ms passes without a connection, so both sides'
        // expectations are needed.
        Thread.Sleep(300);
        Assert.False(pair.A.IsConnected());
        Assert.True(pair.B.SetExpectedRemoteSecret("11112222"));
        pair.Pump(() => pair.StatusA.Count > 0 && pair.StatusB.Count > 0);
        // Here the second flag is true, unlike the Thunderbolt link's false in the first test.
        Assert.Equal((true, true, ConnectionSubstatus.Unlicensed), pair.StatusA.Single());
        Assert.Equal((true, true, ConnectionSubstatus.Unlicensed), pair.StatusB.Single());
        Assert.True(pair.A.IsConnected());
        Assert.Equal(CoreResult.OK, pair.A.TellRemoteWizardTransferInProgress(TransferInProgressStatus.FileTransfer));
        Assert.True(pair.A.CloseSecureNetworkChannel());
        Assert.False(pair.A.IsConnected());
        // Statuses are cleared so the next Pump only sees what the second attempt raises.
        pair.StatusA.Clear();
        pair.StatusB.Clear();

        Assert.True(pair.A.ConnectSecureNetworkChannel("55556666"));
        Assert.True(pair.B.ConnectSecureNetworkChannel("77778888"));
        pair.A.SetExpectedRemoteSecret("77778888");
        // B expects a secret that A never offered, and the mismatch on one side leaves both sides
        // in PendingAuthError and unconnected.
        pair.B.SetExpectedRemoteSecret("00000000");
        pair.Pump(() => pair.StatusA.Any(s => s.status == ConnectionSubstatus.PendingAuthError)
            && pair.StatusB.Any(s => s.status == ConnectionSubstatus.PendingAuthError));
        Assert.False(pair.A.IsConnected());
        Assert.False(pair.B.IsConnected());
    }

    [Fact]
    public void TheWizardOnOneSideIsSeenOnTheOther()
    {
        using var pair = new LinkedPair();
        var seen = new List<(bool canceled, TransferInProgressStatus oldStatus, TransferInProgressStatus newStatus)>();
        // B records each TransferInProgress as (canceled, old status, new status).
        pair.B.TransferInProgress += (c, o, n) => seen.Add((c, o, n));
        bool remotelyCanceled = false;
        pair.B.RemotelyCanceled += () => remotelyCanceled = true;

        Assert.Equal(CoreResult.OK, pair.A.TellRemoteWizardTransferInProgress(TransferInProgressStatus.FileTransfer));
        pair.Pump(() => seen.Count == 1);
        Assert.Equal((false, TransferInProgressStatus.eIdle, TransferInProgressStatus.FileTransfer), seen[0]);

        // Cancelling from A reaches B as a canceled change from FileTransfer back to eIdle.
        pair.A.CancelRemoteTransferInProgress();
        pair.Pump(() => seen.Count == 2);
        Assert.Equal((true, TransferInProgressStatus.FileTransfer, TransferInProgressStatus.eIdle), seen[1]);

        // SetReconnectScenario on A changes B's ReconnectScenario, which is why the pump watches
        // B.
        Assert.True(pair.A.SetReconnectScenario(CoreReconnectScenario.MigrationServer));
        pair.Pump(() => pair.B.ReconnectScenario == CoreReconnectScenario.MigrationServer);

        // closing the app with the wizard open cancels the other computer's side
        pair.A.IsTransferWizardActive = true;
        pair.A.Shutdown(true);
        pair.Pump(() => remotelyCanceled);
    }

    [Fact]
    public void ClosingTheAppWithoutAWizardCancelsNothing()
    {
        using var pair = new LinkedPair();
        bool remotelyCanceled = false;
        pair.B.RemotelyCanceled += () => remotelyCanceled = true;
        pair.A.Shutdown(true);
        // B sees the link drop, but with no wizard active no cancel is raised.
        pair.Pump(() => pair.StatusB.Any(s => !s.connected));
        Assert.False(remotelyCanceled);
    }

    [Fact]
    public void RemoteDesktopAndExtendedDisplayReachTheOtherSide()
    {
        using var pair = new LinkedPair();
        var windowRequests = new List<bool>();
        var transfers = new List<(bool canceled, TransferInProgressStatus newStatus)>();
        bool windowClosed = false, remoteControlClosed = false;
        // The handler answers true to every window request, and each request is recorded as start
        // (true) or stop (false).
        pair.B.ControlVirtualMonitorWindow += start => { windowRequests.Add(start); return true; };
        pair.A.VirtualMonitorWindowClosed += () => windowClosed = true;
        pair.B.TransferInProgress += (c, o, n) => transfers.Add((c, n));
        pair.A.RemoteControlClosed += () => remoteControlClosed = true;

        // extended display: the other computer opens the virtual monitor window, and closing it tells this side
        Assert.Equal(CoreResult.OK, pair.A.StartExtendedDisplay(CoreExtendedDisplayMonitorMode.Duplicate));
        Assert.True(pair.A.IsExtendedDisplayActive);
        // Starting extended display on A asks B to open the virtual monitor window.
        pair.Pump(() => windowRequests.Count == 1 && windowRequests[0]);
        Assert.Equal(CoreResult.OK, pair.B.StartRemoteControl(true));
        // B starting remote control with true and then stopping it is what raises
        // VirtualMonitorWindowClosed on A.
        pair.B.StopRemoteControl();
        pair.Pump(() => windowClosed);
        // Stopping extended display sends B a second, closing window request.
        pair.A.StopExtendedDisplay();
        Assert.False(pair.A.IsExtendedDisplayActive);
        pair.Pump(() => windowRequests.Count == 2 && !windowRequests[1]);

        // remote desktop: the other computer's wizard shows it is being viewed
        Assert.Equal(CoreResult.OK, pair.A.StartRemoteControl(false));
        // A remote desktop session from A shows on B as a RemoteDesktop transfer, and stopping it
        // shows as a canceled return to eIdle.
        pair.Pump(() => transfers.Count == 1);
        Assert.Equal((false, TransferInProgressStatus.RemoteDesktop), transfers[0]);
        pair.A.StopRemoteControl();
        pair.Pump(() => transfers.Count == 2);
        Assert.Equal((true, TransferInProgressStatus.eIdle), transfers[1]);

        // a viewer still open when the link drops is closed
        Assert.Equal(CoreResult.OK, pair.A.StartRemoteControl(false));
        Assert.Equal(CoreResult.OK, pair.A.StartDragDrop());
        // Disposing B while A's viewer and drag-drop are open closes A's viewer and reports A
        // disconnected.
        pair.B.Dispose();
        pair.Pump(() => remoteControlClosed);
        Assert.Contains(pair.StatusA, s => !s.connected);
        Assert.False(pair.A.IsConnected());
        // A fresh B is put back into the pair, so the pair holds a running second core again.
        pair.B = pair.StartB();
    }

    [Fact]
    public void TheStressTestMovesBytesBothCountersSee()
    {
        using var pair = new LinkedPair();
        Assert.True(pair.A.StartDiagnosticsStressTest(2, 64 * 1024));
        // The wait ends once B has received more than ten times the 64 KiB second argument in
        // payload.
        pair.Pump(() => pair.B.ChannelStatistics.PayloadBytesReceived > 10 * 64 * 1024);
        pair.A.StopDiagnosticsStressTest();

        // After the stop, the pump waits until B's received bytes match A's sent bytes, so
        // in-flight data cannot skew the counters.
        pair.Pump(() => pair.B.ChannelStatistics.BytesReceived == pair.A.ChannelStatistics.BytesSent);
        CoreChannelStatistics sent = pair.A.ChannelStatistics;
        CoreChannelStatistics received = pair.B.ChannelStatistics;
        // Packets and payload bytes match one for one between A's sent and B's received counters.
        Assert.Equal(sent.PacketsSent, received.PacketsReceived);
        Assert.Equal(sent.PayloadBytesSent, received.PayloadBytesReceived);
        Assert.True(sent.PacketsSent > 10);
    }

    [Fact]
    public void ADroppedLinkWaitsForTheOtherComputerDuringAMigration()
    {
        using var pair = new LinkedPair();
        var waits = new List<uint>();
        pair.A.NetworkInterfaceUpdated += ms => waits.Add(ms);
        // This is set locally on A only, making A the side that waits when the link drops.
        pair.A.ReconnectScenario = CoreReconnectScenario.MigrationClient;

        pair.B.Dispose();
        // When B goes away, A reports the drop and raises NetworkInterfaceUpdated with a wait in
        // milliseconds, and stays pending instead of idle.
        pair.Pump(() => pair.StatusA.Any(s => !s.connected) && waits.Count > 0);
        Assert.False(pair.A.IsConnected());
        Assert.True(pair.A.IsConnectionPending());

        // the other computer comes back and the link is up again
        pair.B = pair.StartB();
        pair.B.StartThunderboltConnection();
        // A new B that starts its connection is picked up by the waiting A, which reconnects with
        // the Unlicensed substatus.
        pair.Pump(() => pair.StatusA.Last().connected && pair.StatusB.Count > 0);
        Assert.Equal(ConnectionSubstatus.Unlicensed, pair.StatusA.Last().status);
        Assert.True(pair.A.IsConnected());
    }

    [Fact]
    public void TheObsPluginServerListensAndSeesThePlugIn()
    {
        using var pair = new LinkedPair(connect: false);
        // The OBS plug-in server is enabled by default, but it runs only after
        // StartObsPluginServer.
        Assert.True(pair.A.IsObsPluginServerEnabled());
        Assert.False(pair.A.IsObsPluginServerRunning());
        Assert.True(pair.A.StartObsPluginServer());
        Assert.True(pair.A.IsObsPluginServerRunning());
        Assert.False(pair.A.IsObsPluginServerConnected());

        // The server's port is read from A's settings.json.
        int port = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(pair.HomeA.Folder, "settings.json"))).RootElement.GetProperty("ObsPluginServerPort").GetInt32();
        using (var plugIn = new TcpClient())
        {
            plugIn.Connect(IPAddress.Loopback, port);
            pair.Pump(() => pair.A.IsObsPluginServerConnected());
        }
        // Leaving the using block closes the client, and the server then reports the plug-in gone.
        pair.Pump(() => !pair.A.IsObsPluginServerConnected());
        Assert.True(pair.A.StopObsPluginServer());
        Assert.False(pair.A.IsObsPluginServerRunning());
    }
}
