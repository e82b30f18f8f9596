/*
 * Forwards link, pairing, update, remote desktop, drag-and-drop, extended display, toast,
 * diagnostics and OBS plug-in calls to the native app container through the App property. App
 * throws InvalidOperationException before Initialize succeeds or after Shutdown, so every member
 * here needs an initialized core. No state is kept in this file; every result comes from the
 * native side.
 */
using System.Runtime.InteropServices;

namespace ThunderboltShare;

// The link to the other computer and the tools that run over it
public unsafe partial class ThunderboltShareCore
{
    public void StartThunderboltConnection()
    {
        App.StartThunderboltConnection();
    }

    public void RestartConnection()
    {
        App.RestartConnection();
    }

    public void CloseAllChannels()
    {
        App.CloseAllChannels();
    }

    /// <summary>
    /// MarshalAs U1 makes the bool marshal as a single byte in interop, and the same holds for the
    /// other members marked U1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsConnected()
    {
        return App.IsConnected;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsConnectionPending()
    {
        return App.IsConnectionPending;
    }

    /// <summary>
    /// A plain property on the native value. SetReconnectScenario below instead returns whether the
    /// native side took the change.
    /// </summary>
    public CoreReconnectScenario ReconnectScenario
    {
        get { return App.ReconnectScenario; }
        set { App.ReconnectScenario = value; }
    }

    // sets what the other computer does when the link resets
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetReconnectScenario(CoreReconnectScenario scenario)
    {
        return App.SetReconnectScenario(scenario);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ConnectSecureNetworkChannel(string passcode)
    {
        // The passcode goes unchanged to the native side, which reports whether the secure channel
        // was set up.
        return App.ConnectSecureNetworkChannel(passcode);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetExpectedRemoteSecret(string remoteSecret)
    {
        return App.SetExpectedRemoteSecret(remoteSecret);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool CloseSecureNetworkChannel()
    {
        return App.CloseSecureNetworkChannel();
    }

    public CoreResult TellRemoteWizardTransferInProgress(TransferInProgressStatus status)
    {
        return App.TellRemoteWizardTransferInProgress(status);
    }

    public void CancelRemoteTransferInProgress()
    {
        App.CancelRemoteTransferInProgress();
    }

    // ============ updates ============

    public void StartCheckingForUpdates()
    {
        App.StartCheckingForUpdates();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool CheckIfUpdateAvailable([MarshalAs(UnmanagedType.U1)] ref bool ourVersionIsOlder)
    {
        // The value ourVersionIsOlder holds on entry is not read: the native call takes it as out
        // and overwrites it.
        return App.CheckIfUpdateAvailable(out ourVersionIsOlder);
    }

    public void StartUpdate()
    {
        App.StartUpdate();
    }

    // ============ remote desktop, drag and drop, extended display, toasts ============

    public CoreResult StartRemoteControl([MarshalAs(UnmanagedType.U1)] bool fromVirtualMonitorWindow)
    {
        // fromVirtualMonitorWindow passes through, and the outcome comes back as a CoreResult
        // instead of a bool.
        return App.StartRemoteControl(fromVirtualMonitorWindow);
    }

    public void StopRemoteControl()
    {
        App.StopRemoteControl();
    }

    public CoreResult StartDragDrop()
    {
        return App.StartDragDrop();
    }

    /// <summary>
    /// Read from the native side on each access.
    /// </summary>
    public bool IsExtendedDisplayActive => App.IsExtendedDisplayActive;

    public CoreResult StartExtendedDisplay(CoreExtendedDisplayMonitorMode monitorMode)
    {
        return App.StartExtendedDisplay(monitorMode);
    }

    public void StopExtendedDisplay()
    {
        App.StopExtendedDisplay();
    }

    public void UninstallVirtualDisplayDriver()
    {
        App.UninstallVirtualDisplayDriver();
    }

    public void SendToastNotification(ToastEventType eventType)
    {
        App.SendToastNotification(eventType);
    }

    // ============ diagnostics ============

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StartDiagnosticsStressTest(int numWorkerThreads, int bufferSize)
    {
        // The thread count and buffer size go to the native side without validation here.
        return App.StartDiagnosticsStressTest(numWorkerThreads, bufferSize);
    }

    public void StopDiagnosticsStressTest()
    {
        App.StopDiagnosticsStressTest();
    }

    /// <summary>
    /// Read from the native side on each access; no copy is held.
    /// </summary>
    public CoreChannelStatistics ChannelStatistics => App.ChannelStatistics;

    // ============ OBS plug-in server ============

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsObsPluginServerEnabled()
    {
        return App.IsObsPluginServerEnabled;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsObsPluginServerRunning()
    {
        return App.IsObsPluginServerRunning;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsObsPluginServerConnected()
    {
        return App.IsObsPluginServerConnected;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StartObsPluginServer()
    {
        return App.StartObsPluginServer();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool StopObsPluginServer()
    {
        return App.StopObsPluginServer();
    }
}
