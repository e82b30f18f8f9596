/*
 * Owns the lifetime of the native app container. Initialize creates the container, takes the
 * single-instance app mutex, reads group policies, wraps the sync and migration engines and both
 * file systems, and installs the event sink. Shutdown undoes these steps in roughly reverse order
 * and clears m_bInitialized, so Initialize can run again. Every instance member that goes through
 * App depends on this order, because App throws until the container pointer is set. The static
 * members log, report metrics and show message boxes through NativeModule without going through
 * App.
 */
using System;
using System.Runtime.InteropServices;
using ThunderboltShareNative;

namespace ThunderboltShare;

public unsafe partial class ThunderboltShareCore
{
    private CoreFileSystem m_LocalFileSystem;

    private CoreFileSystem m_RemoteFileSystem;

    /// <summary>
    /// Dereferences the container on every use. Throwing here turns a call made before Initialize
    /// or after Shutdown into a clear exception rather than a null-pointer access.
    /// </summary>
    private AppContainer App
    {
        get
        {
            if (m_pAppContainer == null)
            {
                throw new InvalidOperationException("ThunderboltShareCore is not initialized");
            }
            return m_pAppContainer->Impl;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Initialize([MarshalAs(UnmanagedType.U1)] bool waitForMutex)
    {
        // A second call after success returns true without creating a second container.
        if (m_bInitialized != 0)
        {
            return true;
        }

        CThunderboltShareMfcAppContainer* pAppContainer = CThunderboltShareMfcAppContainer.Create(EngineHome.Current);
        ATL.CHandle* hAppMutex = pAppContainer->Impl.AcquireAppMutex(waitForMutex);
        // A null handle makes Initialize destroy the new container and return false, leaving
        // m_bInitialized at 0 so that a later call can try again.
        if (hAppMutex == null)
        {
            LogError("Another instance is already running on " + pAppContainer->Impl.Home);
            CThunderboltShareMfcAppContainer.Destroy(pAppContainer);
            return false;
        }
        // The container pointer is stored before App is first used below, since App throws while
        // it is null.
        m_pAppContainer = pAppContainer;
        m_hAppMutex = hAppMutex;
        m_pWinsockInitializer = Transports.CWinsockInitializer.Create();

        // GetValueOrDefault gives false for any policy missing from the dictionary, so an absent
        // key leaves that feature not disabled.
        Dictionary<string, bool> policies = App.Policies;
        m_GroupPolicySettings = new CoreGroupPolicySettings
        {
            DisableApp = policies.GetValueOrDefault("DisableApp"),
            DisableCableDetection = policies.GetValueOrDefault("DisableCableDetection"),
            DisableRemoteConnect = policies.GetValueOrDefault("DisableRemoteConnect"),
            DisableDragAndDrop = policies.GetValueOrDefault("DisableDragAndDrop"),
            DisableSync = policies.GetValueOrDefault("DisableSync"),
            DisableMigration = policies.GetValueOrDefault("DisableMigration"),
            DisableLan = policies.GetValueOrDefault("DisableLan"),
        };

        // Each wrapper gets its own native object around the container's engine or file system;
        // Shutdown disposes all four.
        m_SyncEngine = new CoreSyncEngine(NativeObject.Create<PCSyncLib.CSyncEngine>(App.SyncEngine));
        m_MigrationEngine = new CoreMigrationEngine(NativeObject.Create<PCSyncLib.CMigrationEngine>(App.MigrationEngine));
        m_LocalFileSystem = new CoreFileSystem(NativeObject.Create<Base.NativeFileSystem>(App.LocalFileSystem));
        m_RemoteFileSystem = new CoreFileSystem(NativeObject.Create<Base.NativeFileSystem>(App.RemoteFileSystem));

        // the native engine calls back into the wrapper from HandleIdleProcessing
        App.Sink = new NativeEventSink
        {
            ConnectionStatusChanged = raise_ConnectionStatusChanged,
            NetworkInterfaceUpdated = raise_NetworkInterfaceUpdated,
            RemotelyCanceled = raise_RemotelyCanceled,
            RemoteControlClosed = raise_RemoteControlClosed,
            ControlVirtualMonitorWindow = raise_ControlVirtualMonitorWindow,
            VirtualMonitorWindowClosed = raise_VirtualMonitorWindowClosed,
            TransferInProgress = raise_TransferInProgress,
            UpdateAvailable = raise_UpdateAvailable,
        };

        // Set last. HandleIdleProcessing and Shutdown check it before they use App.
        m_bInitialized = 1;
        LogInfo("ThunderboltShareCore " + AppVersion + " initialized on " + App.Home);
        return true;
    }

    /// <summary>
    /// Does nothing unless initialized. cancelRemoteWizard is passed to the native shutdown.
    /// </summary>
    public void Shutdown([MarshalAs(UnmanagedType.U1)] bool cancelRemoteWizard)
    {
        if (m_bInitialized == 0)
        {
            return;
        }
        LogInfo("ThunderboltShareCore shutting down");

        // The native side shuts down and the sink is removed before the wrappers are disposed, so
        // later native events are no longer routed to this object's raise methods.
        App.Shutdown(cancelRemoteWizard);
        App.Sink = null;

        m_SyncEngine.Dispose();
        m_MigrationEngine.Dispose();
        m_LocalFileSystem.Dispose();
        m_RemoteFileSystem.Dispose();
        m_SyncEngine = null;
        m_MigrationEngine = null;
        m_LocalFileSystem = null;
        m_RemoteFileSystem = null;

        Transports.CWinsockInitializer.Destroy(m_pWinsockInitializer);
        m_pWinsockInitializer = null;

        // The mutex handle is released and its native memory freed before the container that
        // produced it is destroyed.
        ATL.CHandle.Release((ATL.CHandle*)m_hAppMutex);
        NativeMemory.Free(m_hAppMutex);
        m_hAppMutex = null;

        // Destroyed last, because App cannot be used once this pointer is cleared, so every App
        // call has to come before this one.
        CThunderboltShareMfcAppContainer.Destroy(m_pAppContainer);
        m_pAppContainer = null;
        m_bInitialized = 0;
    }

    /// <summary>
    /// Dispose path. Shutdown(false) returns at once if the core was never initialized or is
    /// already shut down.
    /// </summary>
    private void _Dispose()
    {
        Shutdown(false);
    }

    public void HandleIdleProcessing()
    {
        // Before Initialize or after Shutdown this does nothing instead of throwing through App.
        if (m_bInitialized != 0)
        {
            App.HandleIdleProcessing();
        }
    }

    // ============ logging and metrics ============

    public static void LogInfo(string message)
    {
        NativeModule.LogInfo(message);
    }

    public static void LogError(string message)
    {
        NativeModule.LogError(message);
    }

    /// <summary>
    /// ReportEventImmediately and Report_Event make the same native ReportEvent call.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ReportEventImmediately(CoreMetricsEventCode eventCode, string paramXml)
    {
        return NativeModule.ReportEvent(eventCode, paramXml);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool Report_Event(CoreMetricsEventCode eventCode, string paramXml)
    {
        return NativeModule.ReportEvent(eventCode, paramXml);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ReportEventOnce(CoreMetricsEventCode eventCode, string paramXml)
    {
        return NativeModule.ReportEventOnce(eventCode, paramXml);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool DetectSystemAndDevices(string exportPath)
    {
        return NativeModule.DetectSystemAndDevices(exportPath);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ExportLicensingFile(string exportPath)
    {
        return NativeModule.ExportLicensingFile(exportPath);
    }

    public static int ShowMessageBox(nint hWnd, string text, string caption, uint type)
    {
        return NativeModule.ShowMessageBox(hWnd, text, caption, type);
    }

    /// <summary>
    /// An instance method that needs no initialized container: like CoreUiNode.Icon, it goes to
    /// NativeModule.
    /// </summary>
    public nint GetSystemIcon(CoreSystemIcon icon)
    {
        return NativeModule.GetSystemIcon(icon);
    }

    public void ShowLogs()
    {
        App.ShowLogs();
    }

    // ============ settings ============

    public CoreApplicationTheme Theme
    {
        // Stored as an int, so a stored 2 reads back as CoreApplicationTheme.Dark. Each setter
        // goes through UpdateSettings with a lambda that changes one field.
        get { return (CoreApplicationTheme)App.Settings.Theme; }
        set { App.UpdateSettings(s => s.Theme = (int)value); }
    }

    public string OverrideLanguage
    {
        get { return App.Settings.OverrideLanguage; }
        // null is stored as an empty string, so a value set here never reads back as null.
        set { App.UpdateSettings(s => s.OverrideLanguage = value ?? ""); }
    }

    public CoreSoundPlayerMode UISounds
    {
        get { return (CoreSoundPlayerMode)App.Settings.UISounds; }
        set { App.UpdateSettings(s => s.UISounds = (int)value); }
    }

    public CoreSoundPlayerMode SpatialAudio
    {
        get { return (CoreSoundPlayerMode)App.Settings.SpatialAudio; }
        set { App.UpdateSettings(s => s.SpatialAudio = (int)value); }
    }

    public bool EulaAccepted
    {
        get { return App.Settings.EulaAccepted; }
        set { App.UpdateSettings(s => s.EulaAccepted = value); }
    }

    public bool ShowIntroPage
    {
        get { return App.Settings.ShowIntroPage; }
        set { App.UpdateSettings(s => s.ShowIntroPage = value); }
    }

    public bool VerifyFileIntegrity
    {
        get { return App.Settings.VerifyFileIntegrity; }
        set { App.UpdateSettings(s => s.VerifyFileIntegrity = value); }
    }

    public bool ClipboardIntegration
    {
        get { return App.Settings.ClipboardIntegration; }
        set { App.UpdateSettings(s => s.ClipboardIntegration = value); }
    }

    /// <summary>
    /// Read-only; cast from the stored int.
    /// </summary>
    public ThunderboltAppBrand Brand => (ThunderboltAppBrand)App.Settings.Brand;

    public bool LaunchedByCableDetection => App.LaunchedByCableDetection;

    public bool IsTransferWizardActive
    {
        // Read and written straight through to the native container.
        get { return App.IsTransferWizardActive; }
        set { App.IsTransferWizardActive = value; }
    }

    // ============ licence ============

    public LicenseStatus LicenseInfo => ThunderboltHardware.CheckLicense();

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsEitherComputerLicensed()
    {
        return App.IsEitherComputerLicensed();
    }

    // ============ file systems ============

    public CoreFileSystem LocalFileSystem => m_LocalFileSystem;

    /// <summary>
    /// The other computer's file system. DestFileSystem below picks between this and
    /// LocalFileSystem by migration direction: with ToNewComputer the destination is this remote
    /// one, with ToOldComputer it is the local one.
    /// </summary>
    public CoreFileSystem RemoteFileSystem => m_RemoteFileSystem;

    // where a migration copies to
    public CoreFileSystem DestFileSystem => m_MigrationEngine.MigrationDirection == CoreMigrationDirection.ToNewComputer ? m_RemoteFileSystem : m_LocalFileSystem;
}
