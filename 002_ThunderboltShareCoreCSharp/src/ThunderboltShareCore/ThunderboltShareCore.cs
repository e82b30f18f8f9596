using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ThunderboltShare;

public unsafe partial class ThunderboltShareCore : IDisposable
{
    /// <summary>
    /// Backing delegates for the events below; they start null and stay null until a handler is
    /// added.
    /// </summary>
    private NetworkInterfaceUpdatedHandler m_NetworkInterfaceUpdatedHandler;

    private CoreGenericEventHandler m_RemoteControlClosedHandler;

    private ConnectionStatusChangedEventHandler m_ConnectionStatusChangedHandler;

    private RemotelyCanceledEventHandler m_RemotelyCanceledHandler;

    private ControlVirtualMonitorWindowHandler m_ControlVirtualMonitorWindowHandler;

    private CoreGenericEventHandler m_VirtualMonitorWindowClosedHandler;

    private TransferInProgressEventHandler m_TransferInProgressHandler;

    private UpdateAvailableEventHandler m_UpdateAvailableHandler;

    public const string AppVersion = "1.2.137.242";

    public const bool IsEval = false;

    /// <summary>
    /// Nonzero means initialized; the constructor sets zero and nothing here sets it otherwise.
    /// </summary>
    private int m_bInitialized;

    private nint m_MainWindowHandle;

    /// <summary>
    /// Native pointers are null from construction; code here never dereferences or frees them.
    /// </summary>
    private unsafe void* m_hAppMutex;

    private unsafe Transports.CWinsockInitializer* m_pWinsockInitializer;

    private unsafe CThunderboltShareMfcAppContainer* m_pAppContainer;

    private CoreSyncEngine m_SyncEngine;

    private CoreMigrationEngine m_MigrationEngine;

    private CoreGroupPolicySettings m_GroupPolicySettings;

    public event NetworkInterfaceUpdatedHandler NetworkInterfaceUpdated
    {
        // Synchronized locks on this instance, so every add and remove of every event takes one
        // shared lock, and any lock(this) elsewhere contends with them.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_NetworkInterfaceUpdatedHandler = (NetworkInterfaceUpdatedHandler)System.Delegate.Combine(m_NetworkInterfaceUpdatedHandler, value);
            // Only keeps this instance reachable up to here; it changes no state.
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_NetworkInterfaceUpdatedHandler = (NetworkInterfaceUpdatedHandler)System.Delegate.Remove(m_NetworkInterfaceUpdatedHandler, value);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// The ?. reads the field once, so a handler removed on another thread during the call cannot
    /// cause a null dereference. Handlers run synchronously on the caller's thread, and a throwing
    /// handler stops the rest.
    /// </summary>
    protected void raise_NetworkInterfaceUpdated(uint totalWaitTimeMs)
    {
        m_NetworkInterfaceUpdatedHandler?.Invoke(totalWaitTimeMs);
    }

    /// <summary>
    /// Public twin of raise_NetworkInterfaceUpdated so code outside the class can fire the event.
    /// </summary>
    public void RaiseNetworkInterfaceUpdated(uint totalWaitTimeMs)
    {
        m_NetworkInterfaceUpdatedHandler?.Invoke(totalWaitTimeMs);
    }

    /// <summary>
    /// Engines and group policy settings are not created here, so their properties return null
    /// until assigned elsewhere.
    /// </summary>
    public unsafe ThunderboltShareCore()
    {
        m_bInitialized = 0;
        m_MainWindowHandle = IntPtr.Zero;
        m_hAppMutex = null;
        m_pWinsockInitializer = null;
        m_pAppContainer = null;
    }

    public event CoreGenericEventHandler RemoteControlClosed
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_RemoteControlClosedHandler = (CoreGenericEventHandler)System.Delegate.Combine(m_RemoteControlClosedHandler, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_RemoteControlClosedHandler = (CoreGenericEventHandler)System.Delegate.Remove(m_RemoteControlClosedHandler, value);
            GC.KeepAlive(this);
        }
    }

    protected void raise_RemoteControlClosed()
    {
        m_RemoteControlClosedHandler?.Invoke();
    }

    public event ConnectionStatusChangedEventHandler ConnectionStatusChanged
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_ConnectionStatusChangedHandler = (ConnectionStatusChangedEventHandler)System.Delegate.Combine(m_ConnectionStatusChangedHandler, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_ConnectionStatusChangedHandler = (ConnectionStatusChangedEventHandler)System.Delegate.Remove(m_ConnectionStatusChangedHandler, value);
            GC.KeepAlive(this);
        }
    }

    protected void raise_ConnectionStatusChanged([MarshalAs(UnmanagedType.U1)] bool connected, [MarshalAs(UnmanagedType.U1)] bool isAuthenticatedChannel, ConnectionSubstatus subStatus)
    {
        m_ConnectionStatusChangedHandler?.Invoke(connected, isAuthenticatedChannel, subStatus);
    }

    public event RemotelyCanceledEventHandler RemotelyCanceled
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_RemotelyCanceledHandler = (RemotelyCanceledEventHandler)System.Delegate.Combine(m_RemotelyCanceledHandler, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_RemotelyCanceledHandler = (RemotelyCanceledEventHandler)System.Delegate.Remove(m_RemotelyCanceledHandler, value);
            GC.KeepAlive(this);
        }
    }

    protected void raise_RemotelyCanceled()
    {
        m_RemotelyCanceledHandler?.Invoke();
    }

    public void RaiseRemotelyCanceled()
    {
        m_RemotelyCanceledHandler?.Invoke();
    }

    public bool IsInitialized
    {
        // Marshalled as a one-byte bool wherever it crosses to native code.
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return m_bInitialized != 0;
        }
    }

    public event ControlVirtualMonitorWindowHandler ControlVirtualMonitorWindow
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_ControlVirtualMonitorWindowHandler = (ControlVirtualMonitorWindowHandler)System.Delegate.Combine(m_ControlVirtualMonitorWindowHandler, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_ControlVirtualMonitorWindowHandler = (ControlVirtualMonitorWindowHandler)System.Delegate.Remove(m_ControlVirtualMonitorWindowHandler, value);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// With no handler this returns false. With several handlers, every one runs but only the last
    /// one's return value is kept.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool raise_ControlVirtualMonitorWindow([MarshalAs(UnmanagedType.U1)] bool start)
    {
        if (m_ControlVirtualMonitorWindowHandler != null)
        {
            bool result = m_ControlVirtualMonitorWindowHandler(start);
            GC.KeepAlive(this);
            return result;
        }
        GC.KeepAlive(this);
        return false;
    }

    public event CoreGenericEventHandler VirtualMonitorWindowClosed
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_VirtualMonitorWindowClosedHandler = (CoreGenericEventHandler)System.Delegate.Combine(m_VirtualMonitorWindowClosedHandler, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_VirtualMonitorWindowClosedHandler = (CoreGenericEventHandler)System.Delegate.Remove(m_VirtualMonitorWindowClosedHandler, value);
            GC.KeepAlive(this);
        }
    }

    protected void raise_VirtualMonitorWindowClosed()
    {
        m_VirtualMonitorWindowClosedHandler?.Invoke();
    }

    public event TransferInProgressEventHandler TransferInProgress
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_TransferInProgressHandler = (TransferInProgressEventHandler)System.Delegate.Combine(m_TransferInProgressHandler, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_TransferInProgressHandler = (TransferInProgressEventHandler)System.Delegate.Remove(m_TransferInProgressHandler, value);
            GC.KeepAlive(this);
        }
    }

    protected void raise_TransferInProgress([MarshalAs(UnmanagedType.U1)] bool canceled, TransferInProgressStatus oldStatus, TransferInProgressStatus newStatus)
    {
        m_TransferInProgressHandler?.Invoke(canceled, oldStatus, newStatus);
    }

    /// <summary>
    /// Public twin of raise_TransferInProgress with identical arguments.
    /// </summary>
    public void RaiseTransferInProgress([MarshalAs(UnmanagedType.U1)] bool canceled, TransferInProgressStatus oldStatus, TransferInProgressStatus newStatus)
    {
        m_TransferInProgressHandler?.Invoke(canceled, oldStatus, newStatus);
    }

    public event UpdateAvailableEventHandler UpdateAvailable
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            m_UpdateAvailableHandler = (UpdateAvailableEventHandler)System.Delegate.Combine(m_UpdateAvailableHandler, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            m_UpdateAvailableHandler = (UpdateAvailableEventHandler)System.Delegate.Remove(m_UpdateAvailableHandler, value);
            GC.KeepAlive(this);
        }
    }

    protected void raise_UpdateAvailable()
    {
        m_UpdateAvailableHandler?.Invoke();
    }

    public void RaiseUpdateAvailable()
    {
        m_UpdateAvailableHandler?.Invoke();
    }

    public string Version => AppVersion;

    public CoreGroupPolicySettings GroupPolicySettings => m_GroupPolicySettings;

    public CoreSyncEngine SyncEngine => m_SyncEngine;

    public CoreMigrationEngine MigrationEngine => m_MigrationEngine;

    /// <summary>
    /// Paired with IsEval being false: the expiry never arrives, and HasEvalExpired always returns
    /// false.
    /// </summary>
    public static DateTime EvalExpirationTime => DateTime.MaxValue;

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool HasEvalExpired()
    {
        return false;
    }

    /// <summary>
    /// Zero until a caller sets it; the setter does no validation.
    /// </summary>
    public nint MainWindowHandle
    {
        get
        {
            return m_MainWindowHandle;
        }
        set
        {
            m_MainWindowHandle = value;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ShowReleaseNotes()
    {
        // Any nonzero native result counts as success.
        return NativeModule.ShowReleaseNotes(1) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool HandlePostUpdate()
    {
        return NativeModule.HandlePostUpdate() != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ReportEventImmediately(CoreMetricsEventCode eventCode)
    {
        return ReportEventImmediately(eventCode, "");
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool Report_Event(CoreMetricsEventCode eventCode)
    {
        return Report_Event(eventCode, "");
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ReportEventOnce(CoreMetricsEventCode eventCode)
    {
        return ReportEventOnce(eventCode, "");
    }

    /// <summary>
    /// Only a true argument releases anything; called with false, this does nothing.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            _Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Suppresses finalization once disposal has run explicitly. Calling Dispose twice calls
        // _Dispose twice.
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
