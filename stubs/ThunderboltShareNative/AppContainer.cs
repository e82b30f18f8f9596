// Stand-in for the native MFC app container of Thunderbolt Share: it owns the engine's state for one running
// instance (home folder, single-instance mutex, the link to the other computer, the engines) and the devices and
// renderers that are not rebuilt here (remote-desktop window, drag-and-drop window, virtual display driver, toast
// notifications, OBS plug-in server, installer). Those keep and report their real state; what happens on the link
// is queued by the link thread and raised from HandleIdleProcessing, like the MFC idle pump.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using ThunderboltShare;

namespace ThunderboltShareNative
{
    // The wrapper's raise_* methods, called back from HandleIdleProcessing
    internal sealed class NativeEventSink
    {
        public Action<bool, bool, ConnectionSubstatus> ConnectionStatusChanged;
        public Action<uint> NetworkInterfaceUpdated;
        public Action RemotelyCanceled;
        public Action RemoteControlClosed;
        public Func<bool, bool> ControlVirtualMonitorWindow;
        public Action VirtualMonitorWindowClosed;
        public Action<bool, TransferInProgressStatus, TransferInProgressStatus> TransferInProgress;
        public Action UpdateAvailable;
    }

    internal sealed class AppContainer
    {
        public static readonly string[] UserFolderNames = { "Documents", "Desktop", "Downloads", "Music", "Pictures", "Videos" };

        private readonly ConcurrentQueue<Action<NativeEventSink>> m_Events = new ConcurrentQueue<Action<NativeEventSink>>();
        private readonly object m_AuthLock = new object();
        private LinkChannel m_ThunderboltChannel;
        private LinkChannel m_NetworkChannel;
        private PeerInfo m_LastPeer;
        private string m_LocalSecret;
        private string m_ExpectedRemoteSecret;
        private string m_ReceivedRemoteSecret;
        private bool m_RemoteSecretMatched;
        private bool m_LocalSecretAccepted;
        private TransferInProgressStatus m_RemoteWizardStatus = TransferInProgressStatus.eIdle;
        private volatile int m_ReconnectScenario;
        private long m_LinkDroppedAt;
        private long m_LastWaitNotice;
        private bool m_CheckingForUpdates;
        private bool m_RemoteControlActive;
        private bool m_RemoteControlForVirtualMonitor;
        private bool m_ExtendedDisplayActive;
        private CancellationTokenSource m_StressTestStop;
        private List<Thread> m_StressTestThreads = new List<Thread>();
        private TcpListener m_ObsListener;
        private readonly List<TcpClient> m_ObsClients = new List<TcpClient>();

        public AppContainer(string home)
        {
            Home = home;
            Directory.CreateDirectory(home);

            // the cable-detection service leaves this marker when it starts the program for a plugged-in cable
            string cableMarker = Path.Combine(home, "CableDetected");
            if (File.Exists(cableMarker))
            {
                File.Delete(cableMarker);
                LaunchedByCableDetection = !Policies.GetValueOrDefault("DisableCableDetection");
            }

            foreach (string folder in UserFolders.Values)
            {
                if (folder.StartsWith(home))
                {
                    Directory.CreateDirectory(folder);
                }
            }

            LocalFileSystem = new FileSystem(this, false);
            RemoteFileSystem = new FileSystem(this, true);
            SyncEngine = new SyncEngine(this);
            MigrationEngine = new MigrationEngine(this);
        }

        public string Home { get; }

        public NativeEventSink Sink { get; set; }

        public FileSystem LocalFileSystem { get; }

        public FileSystem RemoteFileSystem { get; }

        public SyncEngine SyncEngine { get; }

        public MigrationEngine MigrationEngine { get; }

        public EngineSettings Settings => EngineHome.Read(Home);

        public Dictionary<string, bool> Policies => EngineHome.ReadPolicies(Home);

        public bool LaunchedByCableDetection { get; }

        public bool IsTransferWizardActive { get; set; }

        // Opens the logs folder in the shell
        public void ShowLogs()
        {
            string logs = EngineHome.LogsFolder(Home);
            Directory.CreateDirectory(logs);
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(logs) { UseShellExecute = true });
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                NativeModule.LogError("Cannot open the logs folder " + logs + ": " + ex.Message);
            }
        }

        public void UpdateSettings(Action<EngineSettings> change)
        {
            EngineHome.Update(Home, change);
        }

        // This instance's user folders: from the settings, else the user's own folders, or folders in the home
        // when the home was given (each instance then has its own)
        public Dictionary<string, string> UserFolders
        {
            get
            {
                var folders = Settings.UserFolders ?? new Dictionary<string, string>();
                bool ownHome = !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(EngineHome.HomeVariable));
                foreach (string name in UserFolderNames)
                {
                    if (!folders.ContainsKey(name))
                    {
                        folders[name] = ownHome ? Path.Combine(Home, "UserFolders", name) : DefaultUserFolder(name);
                    }
                }
                return folders;
            }
        }

        // The other computer's user folders, as it told us in the handshake
        public Dictionary<string, string> RemoteUserFolders => m_LastPeer?.UserFolders ?? new Dictionary<string, string>();

        public string RemoteComputerName => m_LastPeer?.ComputerName ?? "";

        private static string DefaultUserFolder(string name)
        {
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return name switch
            {
                "Documents" => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                "Desktop" => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                "Music" => Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                "Pictures" => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                "Videos" => Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                _ => Path.Combine(profile, name)
            };
        }

        public PeerInfo LocalPeerInfo()
        {
            return new PeerInfo
            {
                Version = ThunderboltShareCore.AppVersion,
                ComputerName = Environment.MachineName,
                Brand = Settings.Brand,
                Licensed = ThunderboltHardware.CheckLicense().IsLicensed,
                UserFolders = UserFolders,
            };
        }

        // ============ single instance ============

        private sealed class AppMutex : IDisposable
        {
            public Mutex Mutex;

            public void Dispose()
            {
                try
                {
                    Mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                    // released by the thread that took it, or abandoned when it ends
                }
                Mutex.Dispose();
            }
        }

        // Returns a handle that owns the mutex named after the home folder, or null when another instance runs
        public unsafe ATL.CHandle* AcquireAppMutex(bool waitForMutex)
        {
            string name = "ThunderboltShare_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Home.ToLowerInvariant()))).Substring(0, 16);
            var mutex = new Mutex(true, name, out bool createdNew);
            bool owned = createdNew;
            if (!owned && waitForMutex)
            {
                try
                {
                    owned = mutex.WaitOne(TimeSpan.FromSeconds(30));
                }
                catch (AbandonedMutexException)
                {
                    owned = true;
                }
            }
            if (!owned)
            {
                mutex.Dispose();
                return null;
            }
            var handle = (ATL.CHandle*)System.Runtime.InteropServices.NativeMemory.AllocZeroed((nuint)sizeof(ATL.CHandle));
            *(nint*)handle = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(new AppMutex { Mutex = mutex }));
            return handle;
        }

        // ============ events ============

        private void Post(Action<NativeEventSink> raise)
        {
            m_Events.Enqueue(raise);
        }

        public void HandleIdleProcessing()
        {
            NativeEventSink sink = Sink;
            while (sink != null && m_Events.TryDequeue(out var raise))
            {
                raise(sink);
            }
        }

        // ============ the link ============

        private LinkChannel ActiveChannel
        {
            get
            {
                if (m_ThunderboltChannel != null && m_ThunderboltChannel.IsConnected)
                {
                    return m_ThunderboltChannel;
                }
                lock (m_AuthLock)
                {
                    if (m_NetworkChannel != null && m_NetworkChannel.IsConnected && m_RemoteSecretMatched && m_LocalSecretAccepted)
                    {
                        return m_NetworkChannel;
                    }
                }
                return null;
            }
        }

        public bool IsConnected => ActiveChannel != null;

        public bool IsConnectionPending => ActiveChannel == null
            && ((m_ThunderboltChannel != null && m_ThunderboltChannel.IsRunning) || (m_NetworkChannel != null && m_NetworkChannel.IsRunning));

        public CoreReconnectScenario ReconnectScenario
        {
            get { return (CoreReconnectScenario)m_ReconnectScenario; }
            set { m_ReconnectScenario = (int)value; }
        }

        private bool Send(string text)
        {
            LinkChannel channel = ActiveChannel;
            return channel != null && channel.SendControl(text);
        }

        public void StartThunderboltConnection()
        {
            if (m_ThunderboltChannel != null && m_ThunderboltChannel.IsRunning)
            {
                return;
            }
            EngineSettings settings = Settings;
            m_ThunderboltChannel = new LinkChannel(this, false, settings.LinkPort, settings.PeerLinkPort);
            m_ThunderboltChannel.Start();
        }

        // The Thunderbolt link starts over and waits for the other computer again
        public void RestartConnection()
        {
            m_ThunderboltChannel?.Stop();
            m_ThunderboltChannel = null;
            StartThunderboltConnection();
        }

        public void CloseAllChannels()
        {
            m_ThunderboltChannel?.Stop();
            CloseSecureNetworkChannel();
        }

        public bool ConnectSecureNetworkChannel(string passcode)
        {
            if (string.IsNullOrEmpty(passcode))
            {
                return false;
            }
            CloseSecureNetworkChannel();
            lock (m_AuthLock)
            {
                m_LocalSecret = passcode;
            }
            EngineSettings settings = Settings;
            m_NetworkChannel = new LinkChannel(this, true, settings.NetworkPort, settings.PeerNetworkPort);
            m_NetworkChannel.Start();
            return true;
        }

        public bool SetExpectedRemoteSecret(string remoteSecret)
        {
            if (string.IsNullOrEmpty(remoteSecret))
            {
                return false;
            }
            lock (m_AuthLock)
            {
                m_ExpectedRemoteSecret = remoteSecret;
            }
            CheckRemoteSecret();
            return true;
        }

        public bool CloseSecureNetworkChannel()
        {
            bool wasOpen = m_NetworkChannel != null;
            m_NetworkChannel?.Stop();
            lock (m_AuthLock)
            {
                m_NetworkChannel = null;
                m_LocalSecret = m_ExpectedRemoteSecret = m_ReceivedRemoteSecret = null;
                m_RemoteSecretMatched = m_LocalSecretAccepted = false;
            }
            return wasOpen;
        }

        // the other computer's secret has to be the one the user typed here
        private void CheckRemoteSecret()
        {
            string reply;
            LinkChannel channel;
            lock (m_AuthLock)
            {
                channel = m_NetworkChannel;
                if (channel == null || m_RemoteSecretMatched || m_ReceivedRemoteSecret == null || m_ExpectedRemoteSecret == null)
                {
                    return;
                }
                m_RemoteSecretMatched = CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(m_ReceivedRemoteSecret), Encoding.UTF8.GetBytes(m_ExpectedRemoteSecret));
                reply = m_RemoteSecretMatched ? "AUTHOK" : "AUTHFAIL";
            }
            channel.SendControl(reply);
            if (reply == "AUTHFAIL")
            {
                NativeModule.LogInfo("Network channel: the other computer's passcode does not match");
                Post(s => s.ConnectionStatusChanged(true, true, ConnectionSubstatus.PendingAuthError));
            }
            else
            {
                CheckAuthenticated(channel);
            }
        }

        private void CheckAuthenticated(LinkChannel channel)
        {
            lock (m_AuthLock)
            {
                if (!m_RemoteSecretMatched || !m_LocalSecretAccepted)
                {
                    return;
                }
            }
            ReportConnected(channel);
        }

        private void ReportConnected(LinkChannel channel)
        {
            m_LastPeer = channel.Peer;
            int versionOrder = CompareVersions(ThunderboltShareCore.AppVersion, channel.Peer.Version);
            if (m_CheckingForUpdates && versionOrder < 0)
            {
                Post(s => s.UpdateAvailable());
            }
            ConnectionSubstatus status = versionOrder != 0 ? ConnectionSubstatus.UpdateRequired
                : (IsEitherComputerLicensed() ? ConnectionSubstatus.Connected : ConnectionSubstatus.Unlicensed);
            NativeModule.LogInfo(string.Format("{0} up with {1} (version {2}): {3}", channel.IsNetwork ? "Network channel" : "Thunderbolt link",
                channel.Peer.ComputerName, channel.Peer.Version, status));
            Post(s => s.ConnectionStatusChanged(true, channel.IsNetwork, status));
        }

        internal void OnChannelConnected(LinkChannel channel)
        {
            m_LinkDroppedAt = 0;
            if (!channel.IsNetwork)
            {
                ReportConnected(channel);
                return;
            }
            string secret;
            lock (m_AuthLock)
            {
                m_LastPeer = channel.Peer;
                secret = m_LocalSecret;
            }
            channel.SendControl("SECRET " + secret);
        }

        internal void OnHandshakeFailed(LinkChannel channel)
        {
            NativeModule.LogError("The other computer did not answer the handshake");
            Post(s => s.ConnectionStatusChanged(true, channel.IsNetwork, ConnectionSubstatus.RemoteSideIsBad));
        }

        // Returns whether the channel keeps waiting for the other computer
        internal bool OnChannelDropped(LinkChannel channel)
        {
            NativeModule.LogInfo((channel.IsNetwork ? "Network channel" : "Thunderbolt link") + " dropped");
            m_RemoteWizardStatus = TransferInProgressStatus.eIdle;
            m_LinkDroppedAt = Environment.TickCount64;
            if (channel.IsNetwork)
            {
                // both sides prove their secrets again when the channel comes back
                lock (m_AuthLock)
                {
                    m_ReceivedRemoteSecret = null;
                    m_RemoteSecretMatched = m_LocalSecretAccepted = false;
                }
            }
            if (m_RemoteControlActive)
            {
                m_RemoteControlActive = false;
                Post(s => s.RemoteControlClosed());
            }
            Post(s => s.ConnectionStatusChanged(false, channel.IsNetwork, ConnectionSubstatus.eConnectedDirect));
            return ReconnectScenario != CoreReconnectScenario.None;
        }

        // While a migration waits for the link to come back, the engine reports how long it has waited
        internal void OnWaitingForPeer()
        {
            long droppedAt = m_LinkDroppedAt;
            long now = Environment.TickCount64;
            if (droppedAt != 0 && ReconnectScenario != CoreReconnectScenario.None && now - m_LastWaitNotice >= 1000)
            {
                m_LastWaitNotice = now;
                Post(s => s.NetworkInterfaceUpdated((uint)(now - droppedAt)));
            }
        }

        internal void OnControl(LinkChannel channel, string text)
        {
            int space = text.IndexOf(' ');
            string command = space < 0 ? text : text.Substring(0, space);
            string argument = space < 0 ? "" : text.Substring(space + 1);
            switch (command)
            {
                case "SECRET":
                    lock (m_AuthLock)
                    {
                        m_ReceivedRemoteSecret = argument;
                    }
                    CheckRemoteSecret();
                    break;
                case "AUTHOK":
                    lock (m_AuthLock)
                    {
                        m_LocalSecretAccepted = true;
                    }
                    CheckAuthenticated(channel);
                    break;
                case "AUTHFAIL":
                    Post(s => s.ConnectionStatusChanged(true, true, ConnectionSubstatus.PendingAuthError));
                    break;
                case "TIP":
                    SetRemoteWizardStatus(false, (TransferInProgressStatus)int.Parse(argument));
                    break;
                case "TIPCANCEL":
                    SetRemoteWizardStatus(true, TransferInProgressStatus.eIdle);
                    break;
                case "RCANCEL":
                    Post(s => s.RemotelyCanceled());
                    break;
                case "RECONNECT":
                    ReconnectScenario = (CoreReconnectScenario)int.Parse(argument);
                    break;
                case "RC_OPEN":
                    if (argument == "0")
                    {
                        SetRemoteWizardStatus(false, m_RemoteWizardStatus | TransferInProgressStatus.RemoteDesktop);
                    }
                    break;
                case "RC_CLOSE":
                    if (argument == "0")
                    {
                        SetRemoteWizardStatus(true, m_RemoteWizardStatus & ~TransferInProgressStatus.RemoteDesktop);
                    }
                    else
                    {
                        Post(s => s.VirtualMonitorWindowClosed());
                    }
                    break;
                case "VD_START":
                    Post(s => s.ControlVirtualMonitorWindow(true));
                    break;
                case "VD_STOP":
                    Post(s => s.ControlVirtualMonitorWindow(false));
                    break;
                default:
                    NativeModule.LogError("Unknown message from the other computer: " + command);
                    break;
            }
        }

        private void SetRemoteWizardStatus(bool canceled, TransferInProgressStatus newStatus)
        {
            TransferInProgressStatus oldStatus = m_RemoteWizardStatus;
            m_RemoteWizardStatus = newStatus;
            Post(s => s.TransferInProgress(canceled, oldStatus, newStatus));
        }

        // ============ the wizard on the other computer ============

        public CoreResult TellRemoteWizardTransferInProgress(TransferInProgressStatus status)
        {
            return Send("TIP " + (int)status) ? CoreResult.OK : CoreResult.DeviceNotConnected;
        }

        public void CancelRemoteTransferInProgress()
        {
            Send("TIPCANCEL");
        }

        // Tells the other computer what to do when the link resets
        public bool SetReconnectScenario(CoreReconnectScenario scenario)
        {
            return Send("RECONNECT " + (int)scenario);
        }

        // ============ licence and updates ============

        // Both computers' licences come from their hardware; the other computer's own claim is not proof
        public bool IsEitherComputerLicensed()
        {
            return ThunderboltHardware.CheckLicense().IsLicensed;
        }

        public void StartCheckingForUpdates()
        {
            m_CheckingForUpdates = true;
            PeerInfo peer = m_LastPeer;
            if (peer != null && CompareVersions(ThunderboltShareCore.AppVersion, peer.Version) < 0)
            {
                Post(s => s.UpdateAvailable());
            }
        }

        // An update exists when the other computer runs another version
        public bool CheckIfUpdateAvailable(out bool ourVersionIsOlder)
        {
            PeerInfo peer = m_LastPeer;
            ourVersionIsOlder = peer != null && CompareVersions(ThunderboltShareCore.AppVersion, peer.Version) < 0;
            return peer != null && CompareVersions(ThunderboltShareCore.AppVersion, peer.Version) != 0;
        }

        // The installer is not rebuilt: the request is logged for it
        public void StartUpdate()
        {
            NativeModule.LogInfo("Update requested from version " + ThunderboltShareCore.AppVersion);
        }

        public static int CompareVersions(string a, string b)
        {
            if (Version.TryParse(a, out Version va) && Version.TryParse(b, out Version vb))
            {
                return va.CompareTo(vb);
            }
            return string.CompareOrdinal(a, b);
        }

        // ============ remote desktop, drag and drop, extended display, toasts ============

        public CoreResult StartRemoteControl(bool fromVirtualMonitorWindow)
        {
            if (!Send("RC_OPEN " + (fromVirtualMonitorWindow ? 1 : 0)))
            {
                return CoreResult.DeviceNotConnected;
            }
            m_RemoteControlActive = true;
            m_RemoteControlForVirtualMonitor = fromVirtualMonitorWindow;
            return CoreResult.OK;
        }

        public void StopRemoteControl()
        {
            if (m_RemoteControlActive)
            {
                m_RemoteControlActive = false;
                Send("RC_CLOSE " + (m_RemoteControlForVirtualMonitor ? 1 : 0));
            }
        }

        // The drag-and-drop window is not rebuilt: it opens while the link is up
        public CoreResult StartDragDrop()
        {
            if (!IsConnected)
            {
                return CoreResult.DeviceNotConnected;
            }
            NativeModule.LogInfo("Drag and drop window opened");
            return CoreResult.OK;
        }

        public bool IsExtendedDisplayActive => m_ExtendedDisplayActive;

        // The virtual display driver is not rebuilt: the other computer shows the virtual monitor's window
        public CoreResult StartExtendedDisplay(CoreExtendedDisplayMonitorMode mode)
        {
            if (!Send("VD_START " + (int)mode))
            {
                return CoreResult.DeviceNotConnected;
            }
            NativeModule.LogInfo("Extended display started: " + mode);
            m_ExtendedDisplayActive = true;
            return CoreResult.OK;
        }

        public void StopExtendedDisplay()
        {
            if (m_ExtendedDisplayActive)
            {
                m_ExtendedDisplayActive = false;
                Send("VD_STOP");
            }
        }

        public void UninstallVirtualDisplayDriver()
        {
            m_ExtendedDisplayActive = false;
            NativeModule.LogInfo("Virtual display driver uninstalled");
        }

        // The notification service is not rebuilt: the toast is logged
        public void SendToastNotification(ToastEventType eventType)
        {
            NativeModule.LogInfo("Toast notification: " + eventType);
        }

        // ============ diagnostics ============

        public bool StartDiagnosticsStressTest(int numWorkerThreads, int bufferSize)
        {
            LinkChannel channel = ActiveChannel;
            if (channel == null || numWorkerThreads <= 0 || bufferSize <= 0)
            {
                return false;
            }
            StopDiagnosticsStressTest();
            var stop = new CancellationTokenSource();
            var threads = new List<Thread>();
            for (int i = 0; i < numWorkerThreads; i++)
            {
                var thread = new Thread(() =>
                {
                    var buffer = new byte[bufferSize];
                    Random.Shared.NextBytes(buffer);
                    while (!stop.IsCancellationRequested && channel.SendData(buffer))
                    {
                    }
                }) { IsBackground = true, Name = "Stress test " + i };
                threads.Add(thread);
                thread.Start();
            }
            m_StressTestStop = stop;
            m_StressTestThreads = threads;
            return true;
        }

        public void StopDiagnosticsStressTest()
        {
            m_StressTestStop?.Cancel();
            foreach (Thread thread in m_StressTestThreads)
            {
                thread.Join(2000);
            }
            m_StressTestThreads = new List<Thread>();
            m_StressTestStop = null;
        }

        public CoreChannelStatistics ChannelStatistics => ActiveChannel?.GetStatistics();

        // ============ OBS plug-in server ============

        public bool IsObsPluginServerEnabled => Settings.ObsPluginServerPort > 0;

        public bool IsObsPluginServerRunning => m_ObsListener != null;

        public bool IsObsPluginServerConnected
        {
            get
            {
                lock (m_ObsClients)
                {
                    return m_ObsClients.Count > 0;
                }
            }
        }

        public bool StartObsPluginServer()
        {
            if (m_ObsListener != null)
            {
                return true;
            }
            try
            {
                var listener = new TcpListener(IPAddress.Loopback, Settings.ObsPluginServerPort);
                listener.Start();
                m_ObsListener = listener;
                new Thread(() => AcceptObsPlugins(listener)) { IsBackground = true, Name = "OBS plug-in server" }.Start();
                return true;
            }
            catch (SocketException ex)
            {
                NativeModule.LogError("OBS plug-in server cannot listen: " + ex.Message);
                return false;
            }
        }

        private void AcceptObsPlugins(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                lock (m_ObsClients)
                {
                    m_ObsClients.Add(client);
                }
                new Thread(() =>
                {
                    var buffer = new byte[4096];
                    try
                    {
                        while (client.GetStream().Read(buffer, 0, buffer.Length) > 0)
                        {
                        }
                    }
                    catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                    {
                    }
                    lock (m_ObsClients)
                    {
                        m_ObsClients.Remove(client);
                    }
                    client.Close();
                }) { IsBackground = true }.Start();
            }
        }

        public bool StopObsPluginServer()
        {
            TcpListener listener = m_ObsListener;
            if (listener == null)
            {
                return true;
            }
            m_ObsListener = null;
            listener.Stop();
            lock (m_ObsClients)
            {
                foreach (TcpClient client in m_ObsClients)
                {
                    client.Close();
                }
                m_ObsClients.Clear();
            }
            return true;
        }

        // ============ shutdown ============

        public void Shutdown(bool cancelRemoteWizard)
        {
            if (cancelRemoteWizard && IsTransferWizardActive)
            {
                Send("RCANCEL");
            }
            SyncEngine.Stop();
            MigrationEngine.Stop();
            MigrationEngine.StopScan();
            StopDiagnosticsStressTest();
            StopObsPluginServer();
            CloseAllChannels();
        }
    }
}
