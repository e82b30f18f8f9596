/*
 * Connects the core's events to the WinUI window. Initialize subscribes eight core events and
 * builds four DispatcherTimers, and Shutdown undoes both and deletes the self-signed certificate.
 * Each core event handler queues its work on the main window's DispatcherQueue before it touches
 * view models, navigation or dialogs. Connection status decides between navigation, an error
 * dialog and an app restart. A migration reconnect scenario, set when a migration starts, steers
 * how drops and reconnects resume the transfer. File conflicts from the core block the calling
 * thread on a ManualResetEventSlim until a dialog on the UI thread returns an answer.
 */
using System.Diagnostics;
using WinUIEx;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.ApplicationModel.Resources;
using ThunderboltShare.Controls;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;
using Windows.System;

namespace ThunderboltShare.Models
{
    // CoreConflictResolver allows dialog boxes to be displayed in the thunderbolt share app,
    // but as they are made by the core, we can not use MainWindow.ShowContentDialog()
    // this class does by using the DispatcherQueue and ManualResetEventSlim (not async)
    public class AppController : ICoreConflictResolver
    {
        /// <summary>
        /// Every handler reaches the core, window, view model and navigation service through this
        /// one shared state object, so it is assigned once in the constructor and never replaced.
        /// </summary>
        AppState m_AppState;
        /// <summary>
        /// Set at the end of Initialize and cleared at the end of Shutdown. A Shutdown call with
        /// this false returns true at once, so a second Shutdown, or one without Initialize,
        /// detaches nothing and deletes no certificate.
        /// </summary>
        bool m_bInitialized = false;
        /// <summary>
        /// Polls license data for the license status view. StartLicenseStatusCheck and
        /// StopLicenseStatusCheck start and stop it, and its tick stops it once either computer
        /// reports a license.
        /// </summary>
        DispatcherTimer? m_LicenseStatusCheckTimer;
        /// <summary>
        /// Started only when a connection reports the Unlicensed substatus. Its tick stops it and
        /// moves to the tools page as soon as either computer is licensed.
        /// </summary>
        DispatcherTimer? m_LicensePageCheckTimer;
        /// <summary>
        /// While true, ResolveConflict returns m_LastConflictAnswer with no dialog. The dialog's
        /// repeat-for-all choice sets it, and ResetConflictResolver clears it at each sync or
        /// migration start.
        /// </summary>
        bool m_RepeatConflictAnswer = false;
        /// <summary>
        /// Only read when m_RepeatConflictAnswer is true, so the Left default never reaches the
        /// core on its own.
        /// </summary>
        CoreConflictResolution m_LastConflictAnswer = CoreConflictResolution.Left;
        /// <summary>
        /// Passed to each FileConflictDialog that ResolveConflict builds. ResetConflictResolver
        /// sets it to Sync or Migration.
        /// </summary>
        TransferDialogMode m_TransferDialogMode = TransferDialogMode.Migration; // default to simplist dialog
        /// <summary>
        /// Each start method replaces its handler with a new one bound to the matching progress
        /// view model and the UI dispatcher.
        /// </summary>
        CoreProgressHandler? m_CoreSyncProgressHandler = null;
        CoreProgressHandler? m_CoreMigrationProgressHandler = null;
        CoreProgressHandler? m_CoreMigrationScanProgressHandler = null;
        /// <summary>
        /// One name is used both to create the certificate in StartWifiLanConnection and to remove
        /// it in Shutdown, so the two stay paired.
        /// </summary>
        public const string DefaultCertName = "tbtshare";
        /// <summary>
        /// Created with a one-second interval in Initialize, started by StartDiagnosticsStressTest
        /// and stopped by StopDiagnosticsStressTest.
        /// </summary>
        DispatcherTimer? m_DiagnosticsStatusTimer = null;
        /// <summary>
        /// Measures the real time between diagnostics ticks, so the rates use actual elapsed
        /// milliseconds instead of the nominal one-second interval.
        /// </summary>
        Stopwatch m_DiagnosticsStopwatch = new Stopwatch();
        /// <summary>
        /// Stopwatch reading in milliseconds at the previous tick. ResetDiagnosticsData sets it
        /// back to 0.
        /// </summary>
        double m_LastDiagnosticsUpdate = 0;

        /// <summary>
        /// Statistics snapshot taken when a stress test starts. ResetDiagnosticsData swaps in empty
        /// objects for both snapshots.
        /// </summary>
        CoreChannelStatistics m_DiagnosticsInitialStats = new();
        CoreChannelStatistics m_DiagnosticsLastStats = new();
        /// <summary>
        /// Baseline counters. The tick fills them only while both are zero, which after
        /// ResetDiagnosticsData means on the first tick of a run.
        /// </summary>
        ulong m_InitialBytesSent = 0;
        ulong m_InitialBytesReceived = 0;
        /// <summary>
        /// Counter values from the previous reading. The next tick subtracts them from the current
        /// counters to get bytes moved per interval.
        /// </summary>
        ulong m_LastBytesSent = 0;
        ulong m_LastBytesReceived = 0;

        /// <summary>
        /// Only stores the state. No core event is subscribed and no timer exists until Initialize
        /// runs.
        /// </summary>
        public AppController(AppState appState)
        {
            Util.IfNullThrow(appState);
            m_AppState = appState;
        }

        /// <summary>
        /// Must run before any method that starts or stops a timer, since the four timers are
        /// created only here. Timers are created but not started. The timers are DispatcherTimers,
        /// so their ticks run on the creating thread's dispatcher, and the tick handlers set view
        /// model properties directly without queueing.
        /// </summary>
        public bool Initialize()
        {
            // Each subscription here has a matching removal in Shutdown, and a new event must be
            // added to both lists.
            m_AppState.Core.ConnectionStatusChanged += Core_ConnectionStatusChanged;
            m_AppState.Core.RemotelyCanceled += Core_RemotelyCanceled;
            m_AppState.Core.TransferInProgress += Core_TransferInProgress;
            m_AppState.Core.UpdateAvailable += Core_UpdateAvailable;
            m_AppState.Core.ControlVirtualMonitorWindow += Core_ControlVirtualMonitorWindow;
            m_AppState.Core.RemoteControlClosed += Core_RemoteControlClosed;
            m_AppState.Core.VirtualMonitorWindowClosed += Core_VirtualMonitorWindowClosed;
            m_AppState.Core.NetworkInterfaceUpdated += Core_NetworkInterfaceUpdated;

            // Both license timers poll four times a second (250 ms), so the page reacts quickly
            // once a license appears.
            m_LicensePageCheckTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            m_LicensePageCheckTimer.Tick += OnLicensePageTimerTick;

            m_LicenseStatusCheckTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            m_LicenseStatusCheckTimer.Tick += OnLicenseStatusTimerTick;

            m_DiagnosticsStatusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            m_DiagnosticsStatusTimer.Tick += OnDiagnosticsStatusTimerTick;

            // This timer polls whether the plugin server is running and connected.
            // StartObsPluginServer and StopObsPluginServer start and stop it.
            m_ObsPluginServerStatusCheckTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            m_ObsPluginServerStatusCheckTimer.Tick += OnObsPluginServerStatusTimerTick;

            // Returns true in every case, since nothing above reports failure.
            m_bInitialized = true;
            return true;
        }

        /// <summary>
        /// totalWaitTimeMs is the accumulated wait the core reports while a network interface
        /// change is pending. Nothing happens until it passes 600000 ms. For example, 599999 only
        /// logs, and 600001 queues a check that may restart the app.
        /// </summary>
        private void Core_NetworkInterfaceUpdated(uint totalWaitTimeMs)
        {
            ThunderboltShareCore.LogInfo($"AppController.Core_NetworkInterfaceUpdated() called: {totalWaitTimeMs} ms");
            const uint MAX_TIMEOUT = 600000;    // wait up to 10 minutes
            if (totalWaitTimeMs > MAX_TIMEOUT)
            {
                m_AppState.MainWindow.DispatcherQueue.TryEnqueue(() =>
                {
                    // Re-checked on the UI thread, since the app may have begun shutting down
                    // between the event and the queued work.
                    if (m_AppState == null || !m_AppState.IsInitialized || m_AppState.ViewModel == null) return;

                    // A restart happens only when a reconnect scenario is active and the core is
                    // neither connected nor still connecting. An ordinary long wait with no
                    // migration in progress never restarts.
                    if (m_AppState.Core != null
                        && m_AppState.Core.ReconnectScenario != CoreReconnectScenario.None
                        && !m_AppState.Core.IsConnected()
                        && !m_AppState.Core.IsConnectionPending())
                    {
                        ThunderboltShareCore.LogInfo("AppController.Core_NetworkInterfaceUpdated() max timeout ellapsed, restarting application");
                        AppState.Main.Restart();
                    }
                });
            }
        }

        /// <summary>
        /// Keeps the tools view in step when the core reports that its virtual monitor window has
        /// closed. The display is stopped, and the flag cleared, only if the core still reports the
        /// extended display as active.
        /// </summary>
        private void Core_VirtualMonitorWindowClosed()
        {
            ThunderboltShareCore.LogInfo("AppController.Core_VirtualMonitorWindowClosed() called");
            m_AppState.MainWindow.DispatcherQueue.TryEnqueue(() =>
            {
                if (m_AppState == null || !m_AppState.IsInitialized || m_AppState.ViewModel == null) return;

                if (m_AppState.Core.IsExtendedDisplayActive)
                {
                    m_AppState.Core.StopExtendedDisplay();
                    m_AppState.ViewModel.ToolsViewModel.IsExtendedDisplayActive = false;
                }
            });
        }

        /// <summary>
        /// Runs the view model update on the UI thread, because the event is raised by the core and
        /// the flag drives page state.
        /// </summary>
        private void Core_RemoteControlClosed()
        {
            ThunderboltShareCore.LogInfo("AppController.Core_RemoteControlClosed() called");
            m_AppState.MainWindow.DispatcherQueue.TryEnqueue(() =>
            {
                if (m_AppState == null || !m_AppState.IsInitialized || m_AppState.ViewModel == null) return;

                // page state has changed (maybe because close link)
                // so update the view model to keep them in sync
                // (the view model will trigger the page to update accordingly)
                m_AppState.ViewModel.ToolsViewModel.IsRemoteDesktopActive = false;
            });
        }

        /// <summary>
        /// The handler returns true as soon as the work is queued, so the core learns only that the
        /// request was taken. The outcome of the remote control start or stop is not passed back.
        /// </summary>
        private bool Core_ControlVirtualMonitorWindow(bool start)
        {
            ThunderboltShareCore.LogInfo($"AppController.Core_ControlVirtualMonitorWindow() called: start={start}");

            m_AppState.MainWindow.DispatcherQueue.TryEnqueue(() =>
            {
                if (m_AppState == null || !m_AppState.IsInitialized || m_AppState.ViewModel == null) return;

                if (start)
                {
                    // Passes true, whereas NavigateRemoteDesktop passes false to the same call.
                    m_AppState.Core.StartRemoteControl(true);
                }
                else
                {
                    m_AppState.Core.StopRemoteControl();
                }
            });

            return true;
        }

        /// <summary>
        /// Mirrors Initialize in reverse: it detaches the same eight core handlers, stops and
        /// detaches the same four timers, then removes the certificate.
        /// </summary>
        public bool Shutdown()
        {
            if (!m_bInitialized) return true;

            m_AppState.Core.ConnectionStatusChanged -= Core_ConnectionStatusChanged;
            m_AppState.Core.RemotelyCanceled -= Core_RemotelyCanceled;
            m_AppState.Core.TransferInProgress -= Core_TransferInProgress;
            m_AppState.Core.UpdateAvailable -= Core_UpdateAvailable;
            m_AppState.Core.ControlVirtualMonitorWindow -= Core_ControlVirtualMonitorWindow;
            m_AppState.Core.RemoteControlClosed -= Core_RemoteControlClosed;
            m_AppState.Core.VirtualMonitorWindowClosed -= Core_VirtualMonitorWindowClosed;
            m_AppState.Core.NetworkInterfaceUpdated -= Core_NetworkInterfaceUpdated;

            // Timers are stopped before their Tick handlers are removed, so no tick is delivered
            // to a half-detached controller.
            m_LicensePageCheckTimer.Stop();
            m_LicenseStatusCheckTimer.Stop();
            m_DiagnosticsStatusTimer.Stop();
            m_ObsPluginServerStatusCheckTimer.Stop();
            m_LicensePageCheckTimer.Tick -= OnLicensePageTimerTick;
            m_LicenseStatusCheckTimer.Tick -= OnLicenseStatusTimerTick;
            m_DiagnosticsStatusTimer.Tick -= OnDiagnosticsStatusTimerTick;
            m_ObsPluginServerStatusCheckTimer.Tick -= OnObsPluginServerStatusTimerTick;

            // Runs on every initialized shutdown, even when StartWifiLanConnection never created a
            // certificate in this session.
            CertificateManager certificateManager = new CertificateManager();
            certificateManager.RemoveSelfSignedCertificate(DefaultCertName);

            m_bInitialized = false;
            return true;
        }

        /// <summary>
        /// Mirrors the core's transfer flags into the view model, then opens or leaves the transfer
        /// screen. Toasts fire only for flags that newly turned on. For example, going from
        /// FileTransfer to FileTransfer|RemoteDesktop sends only the RemoteDesktopConnected toast
        /// and minimizes the window.
        /// </summary>
        private void Core_TransferInProgress(bool canceled, TransferInProgressStatus oldStatus, TransferInProgressStatus newStatus)
        {
            m_AppState.MainWindow.DispatcherQueue.TryEnqueue(() =>
            {
                if (m_AppState == null || !m_AppState.IsInitialized || m_AppState.ViewModel == null) return;

                // "In progress" is simply the inverse of canceled; the status flags themselves do
                // not decide it.
                m_AppState.ViewModel.TransferInProgressViewModel.IsInProgress = !canceled;
                m_AppState.ViewModel.TransferInProgressViewModel.RemoteDesktopActive = newStatus.HasFlag(TransferInProgressStatus.RemoteDesktop);
                m_AppState.ViewModel.TransferInProgressViewModel.FileTransferActive = newStatus.HasFlag(TransferInProgressStatus.FileTransfer);

                {
                    // the transfer dialog page is deciding wether to keep the transfer dlg
                    // open from status changes, so we generally need to handle opening/closing it
                    if (canceled)
                    {
                        // On cancel the user goes back to the tools page, and a minimized window
                        // is restored so that page is visible.
                        m_AppState.NavigationService.NavigateToPage(App.ToolsPage);

                        if (m_AppState.MainWindow.WindowState == WindowState.Minimized)
                        {
                            WindowExtensions.Restore(m_AppState.MainWindow);
                        }
                    }
                    else
                    {
                        // A flag counts as newly on only if the old status lacked it and the new
                        // status has it, so repeated events with unchanged flags send no duplicate
                        // toasts.
                        if (!oldStatus.HasFlag(TransferInProgressStatus.FileTransfer) && newStatus.HasFlag(TransferInProgressStatus.FileTransfer))
                        {
                            m_AppState.Core.SendToastNotification(ToastEventType.SyncConnected);
                        }
                        if (!oldStatus.HasFlag(TransferInProgressStatus.RemoteDesktop) && newStatus.HasFlag(TransferInProgressStatus.RemoteDesktop))
                        {
                            m_AppState.Core.SendToastNotification(ToastEventType.RemoteDesktopConnected);
                            // Minimizing is the counterpart of the Restore in the cancel branch
                            // above.
                            m_AppState.MainWindow.Minimize();
                        }

                        // Every non-canceled status change ends on NowConnectedPage, whether or
                        // not a toast was sent.
                        m_AppState.NavigationService.NavigateToPage("NowConnectedPage");
                    }
                }
            });
        }

        /// <summary>
        /// A remote cancel ends the whole app. ConfirmWindowClose is cleared first so hiding and
        /// exiting raise no close prompt. App is read before Shutdown(false), and if it is null the
        /// process ends with exit code 0.
        /// </summary>
        private void Core_RemotelyCanceled()
        {
            m_AppState.MainWindow.DispatcherQueue.TryEnqueue(() =>
            {
                m_AppState.MainWindow.ConfirmWindowClose = false;
                m_AppState.MainWindow.Hide();
                var app = m_AppState.App;
                m_AppState.Shutdown(false);
                if (app != null)
                {
                    app.Exit();
                }
                else
                {
                    Environment.Exit(0);
                }
            });
        }

        /// <summary>
        /// Starts as an already completed task, so the first burst can start and a wait with no
        /// burst running returns at once.
        /// </summary>
        Task m_TrafficSendBurstTask = Task.CompletedTask;

        /// <summary>
        /// Allows one burst at a time and returns false while an earlier one is still running. With
        /// the default 3000 ms, the task waits 3 s, runs the core stress test with 2 workers and a
        /// 1024000 buffer for 3 s, then stops it, about 6 s in all.
        /// </summary>
        private bool StartTrafficSendBurst(int milliseconds = 3000)
        {
            if (!m_TrafficSendBurstTask.IsCompleted)
            {
                return false;
            }
            m_TrafficSendBurstTask = Task.Run(async () =>
            {
                await Task.Delay(milliseconds);
                // Calls the core directly, not this class's StartDiagnosticsStressTest, so the
                // stress test view model, the stopwatch and the diagnostics timer stay untouched.
                AppState.Main.Core.StartDiagnosticsStressTest(2, 1024000);
                try
                {
                    await Task.Delay(milliseconds);
                }
                finally
                {
                    AppState.Main.Core.StopDiagnosticsStressTest();
                }
            });
            return true;
        }

        /// <summary>
        /// Completes at once when no burst was started, for example on an authenticated channel
        /// where no priming runs.
        /// </summary>
        private async Task WaitForTrafficSendBurstAsync()
        {
            await m_TrafficSendBurstTask;
        }

        /// <summary>
        /// Decides the app's reaction to each connection change on the UI thread. Error cases set
        /// needRestart and await their dialog first, so the user reads the message before the app
        /// restarts at the end. Other cases only navigate.
        /// </summary>
        private void Core_ConnectionStatusChanged(bool connected, bool isAuthenticatedChannel, ConnectionSubstatus subStatus)
        {
            ThunderboltShareCore.LogInfo($"Core_ConnectionStatusChanged called.  Connected: {connected}, IsAuthChannel: {isAuthenticatedChannel}, SubStatus: {subStatus}, ReconnectScenario: {AppState.Main?.Core?.ReconnectScenario}");
            m_AppState.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                // Collected across the switch and acted on once, after every dialog awaited above
                // has closed.
                bool needRestart = false;
                if (connected == true)
                {
                    // A substatus with no case below changes nothing, and needRestart stays false.
                    switch (subStatus)
                    {
                        // Channels are closed before the dialog, so the link is down while the
                        // user reads the error.
                        case ConnectionSubstatus.PendingAuthError:
                            ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - auth error");
                            m_AppState.Core.CloseAllChannels();
                            needRestart = true;
                            await m_AppState.MainWindow.ShowMessageDialogAsync("Authentication Error", "");
                            break;
                        case ConnectionSubstatus.PendingOtherFailure:
                            ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - other failure");
                            m_AppState.Core.CloseAllChannels();
                            needRestart = true;
                            await m_AppState.MainWindow.ShowMessageDialogAsync("Other failure", "");
                            break;
                        case ConnectionSubstatus.Connected:
                            ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - connected");
                            // Set through the static AppState.Main, which the rest of this handler
                            // also uses alongside m_AppState.
                            AppState.Main.ViewModel.ToolsViewModel.IsConnectedAndLicensed = true;
                            AppState.Main.ViewModel.ToolsViewModel.IsAuthenticatedChannel = isAuthenticatedChannel;
                            if (!isAuthenticatedChannel)
                            {
                                // prime the pump on the unauthenticated channel
                                StartTrafficSendBurst();
                            }

                            // During a migration reconnect the current page is kept, and
                            // HandleReconnectScenario resumes the transfer instead of going to the
                            // tools page. That method is async void and is not awaited, so this
                            // case finishes before any burst wait ends.
                            if (AppState.Main.Core.ReconnectScenario != CoreReconnectScenario.None)
                            {
                                ThunderboltShareCore.LogInfo($"Core_ConnectionStatusChanged - connected - handling reconnect scenario {AppState.Main.Core.ReconnectScenario}");
                                // if we are reconnecting after a change in network interface,
                                // recover and restore migration if that is the scenario
                                HandleReconnectScenario(AppState.Main.Core.ReconnectScenario);
                            }
                            else
                            {
                                ThunderboltShareCore.LogInfo($"Core_ConnectionStatusChanged - connected - navigate to tools page");
                                m_AppState.NavigationService.NavigateToPage(App.ToolsPage);
                            }
                            break;
                        // IsConnectedAndLicensed is not set here. The license page timer started
                        // below sets it and moves to the tools page once either side is licensed.
                        case ConnectionSubstatus.Unlicensed:
                            ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - not licensed");
                            AppState.Main.ViewModel.ToolsViewModel.IsAuthenticatedChannel = isAuthenticatedChannel;
                            m_AppState.NavigationService.NavigateToPage("LicensingPage");
                            m_LicensePageCheckTimer.Start();
                            if (!isAuthenticatedChannel)
                            {
                                // prime the pump on the unauthenticated channel
                                StartTrafficSendBurst();
                            }
                            break;
                        case ConnectionSubstatus.UpdateRequired:
                            ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - update required");
                            // CheckIfUpdateAvailable fills ourVersionIsOlder. When the check
                            // itself returns false, this side is assumed older, so the user sees
                            // the download page instead of being told to update the other
                            // computer.
                            bool ourVersionIsOlder = false;
                            if (!m_AppState.Core.CheckIfUpdateAvailable(ref ourVersionIsOlder))
                            {
                                ourVersionIsOlder = true;       // default to open download link
                            }
                            // Channels close in both outcomes, and needRestart stays false, so the
                            // chosen update page stays on screen.
                            m_AppState.Core.CloseAllChannels();
                            if (ourVersionIsOlder)
                            {
                                m_AppState.NavigationService.NavigateToPage("UpdateNeededPage");
                            }
                            else
                            {
                                m_AppState.NavigationService.NavigateToPage("UpdateOtherComputerPage");
                            }
                            break;
                        case ConnectionSubstatus.RemoteSideIsBad:
                            ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - remote side not responding");
                            {
                                m_AppState.Core.CloseAllChannels();
                                needRestart = true;
                                await m_AppState.MainWindow.ShowMessageDialogAsync("Remote Side Not Responding", "");
                            }
                            break;
                    }

                }
                else
                {
                    // Skipped entirely when AppState.Main is not initialized, for example during
                    // shutdown, so no dialog or restart is triggered.
                    ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - disconnected");
                    if (AppState.Main.IsInitialized == true)
                    {
                        // The virtual display driver is uninstalled on any disconnect while the
                        // extended display is active, before any page decision.
                        if (m_AppState.Core.IsExtendedDisplayActive)
                        {
                            m_AppState.Core.UninstallVirtualDisplayDriver();
                        }

                        // The current page can say, through CanShowConnectionLost, that it expects
                        // a disconnect. Reconnect scenarios take precedence over that check.
                        INavigationPage? currPage = AppState.Main.NavigationService.GetCurrentPage();

                        if (AppState.Main.Core.ReconnectScenario != CoreReconnectScenario.None)
                        {
                            ThunderboltShareCore.LogInfo($"Core_ConnectionStatusChanged - disconnected - ReconnectScenario: {AppState.Main.Core.ReconnectScenario}");
                            // migration scenario if TB reconnects before we get notification that network interface changed
                            // actually, this is actually common
                            if (AppState.Main.Core.ReconnectScenario == CoreReconnectScenario.MigrationServer)
                            {
                                // Both migration roles restart the connection and show the
                                // reconnect page. Reconnect scenarios other than these two do
                                // nothing in this branch.
                                AppState.Main.Core.RestartConnection();
                                AppState.Main.NavigationService.NavigateToPage(App.ReconnectPage);
                            }
                            else if (AppState.Main.Core.ReconnectScenario == CoreReconnectScenario.MigrationClient)
                            {
                                AppState.Main.Core.RestartConnection();
                                AppState.Main.NavigationService.NavigateToPage(App.ReconnectPage);
                            }
                        }
                        else if (currPage != null && !currPage.CanShowConnectionLost())
                        {
                            // do not navigate...  we are in a scenario where we are expecting a disconnect
                        }
                        else
                        {
                            // This is the only disconnect path that restarts the app, and it does
                            // so after the user closes the connection lost box.
                            ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - disconnected - showing connection lost message");
                            needRestart = true;
                            AppState.Main.Core.StopRemoteControl();
                            await AppState.Main.MainWindow.ShowMessageBoxUID("ConnectionLostMessage", DialogIcon.Error, DialogButtons.Ok);
                        }
                    }
                }
                
                // Runs after every awaited dialog above has closed, so the restart never cuts a
                // message short.
                if (needRestart)
                {
                    ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - completed - restarting app");
                    AppState.Main.Restart();
                } else
                {
                    ThunderboltShareCore.LogInfo("Core_ConnectionStatusChanged - completed - NOT restarting app");
                }
            });
        }

        /// <summary>
        /// Resumes a migration once a reconnect has settled. The client side waits for any priming
        /// burst to end, then calls RestartMigration, which tells the remote side and restarts the
        /// engine. The server side only waits. Any other scenario does nothing.
        /// </summary>
        private async void HandleReconnectScenario(CoreReconnectScenario reconnectScenario)
        {
            // So.... we expect a flapping state with a path MTU response 
            // The state will flap back and forth as the connection / disconnection happens
            // Finally, we prime it with some traffic to stabilize
            // eventually, we notify the migration thread to try to pick up if
            // the traffic is still streaming

            if (reconnectScenario == CoreReconnectScenario.MigrationClient)
            {
                ThunderboltShareCore.LogInfo("HandleReconnectScenario - MigrationClient - waiting for traffic burst");
                await WaitForTrafficSendBurstAsync();
                ThunderboltShareCore.LogInfo("HandleReconnectScenario - MigrationClient - finished traffic burst");
                ThunderboltShareCore.LogInfo("HandleReconnectScenario - MigrationClient - restarting migration");
                RestartMigration();
            }
            else if (reconnectScenario == CoreReconnectScenario.MigrationServer)
            {
                ThunderboltShareCore.LogInfo("HandleReconnectScenario - MigrationServer - waiting for traffic burst");
                // Let the traffic prime
                await WaitForTrafficSendBurstAsync();
                ThunderboltShareCore.LogInfo("HandleReconnectScenario - MigrationServer - finished traffic burst");
            }
        }

        /// <summary>
        /// Skips ticks until the core is initialized. When a license appears, it stops itself and
        /// opens the tools page. The same tick still copies license data into the view model, so
        /// the last state shown is current.
        /// </summary>
        private void OnLicensePageTimerTick(object sender, object e)
        {
            if (m_AppState.Core == null || !m_AppState.Core.IsInitialized)
            {
                return;
            }
            if (m_AppState.Core.IsEitherComputerLicensed())
            {
                m_LicensePageCheckTimer.Stop();
                AppState.Main.ViewModel.ToolsViewModel.IsConnectedAndLicensed = true;
                m_AppState.NavigationService.NavigateToPage(App.ToolsPage);
            }
            var info = m_AppState.Core.LicenseInfo;
            if (info != null)
            {
                m_AppState.ViewModel.LicenseStatusViewModel.IsLicensed = info.IsLicensed;
                m_AppState.ViewModel.LicenseStatusViewModel.LicenseStatus = info.LicenseType;
                m_AppState.ViewModel.LicenseStatusViewModel.Description = info.Description;
                // Reported only for the Licensed type, not for other types that
                // IsEitherComputerLicensed may accept.
                if (info.LicenseType == LicenseStatus.LicenseStatusType.Licensed)
                {
                    ThunderboltShareCore.ReportEventOnce(CoreMetricsEventCode.LicenseStatusLicensed);
                }

                // With feature text present, the plain description is replaced by the localized
                // template, with the description as argument 0 and the features as argument 1.
                // With whitespace only or null features, the plain description stays.
                if (!string.IsNullOrWhiteSpace(info.FeatureDescriptions))
                {
                    string template = ResourceLoaderUtil.Localize(ResourceLoaderUtil.LicenseDescriptionWithFeatures);
                    m_AppState.ViewModel.LicenseStatusViewModel.Description = string.Format(template, info.Description, info.FeatureDescriptions);
                }
            }
        }

        /// <summary>
        /// Same view model refresh as the license page tick, with no navigation and no metric
        /// event. It stops itself once either computer is licensed, after one final refresh in that
        /// tick.
        /// </summary>
        private void OnLicenseStatusTimerTick(object sender, object e)
        {
            if (m_AppState.Core == null || !m_AppState.Core.IsInitialized)
            {
                return;
            }
            if (m_AppState.Core.IsEitherComputerLicensed())
            {
                m_LicenseStatusCheckTimer.Stop();
            }
            var info = m_AppState.Core.LicenseInfo;
            if (info != null)
            {
                m_AppState.ViewModel.LicenseStatusViewModel.IsLicensed = info.IsLicensed;
                m_AppState.ViewModel.LicenseStatusViewModel.LicenseStatus = info.LicenseType;
                m_AppState.ViewModel.LicenseStatusViewModel.Description = info.Description;

                if (!string.IsNullOrWhiteSpace(info.FeatureDescriptions))
                {
                    string template = ResourceLoaderUtil.Localize(ResourceLoaderUtil.LicenseDescriptionWithFeatures);
                    m_AppState.ViewModel.LicenseStatusViewModel.Description = string.Format(template, info.Description, info.FeatureDescriptions);
                }
            }
        }

        /// <summary>
        /// Both methods assume Initialize has already created the timer.
        /// </summary>
        public void StartLicenseStatusCheck()
        {
            m_LicenseStatusCheckTimer.Start();
        }

        public void StopLicenseStatusCheck()
        {
            m_LicenseStatusCheckTimer.Stop();
        }

        /// <summary>
        /// Clears any repeat-for-all answer from the previous operation, so a choice made during
        /// one sync or migration never carries into the next.
        /// </summary>
        private void ResetConflictResolver(TransferDialogMode transferDialogMode)
        {
            m_RepeatConflictAnswer = false;
            m_LastConflictAnswer = CoreConflictResolution.Left;
            m_TransferDialogMode = transferDialogMode;
        }

        /// <summary>
        /// Blocks the calling thread until the dialog queued on the UI thread finishes. A stored
        /// repeat answer returns at once with no dialog. OK returns the dialog's choice, and a
        /// cancelled dialog or a thrown exception returns Cancel.
        /// </summary>
        public CoreConflictResolution ResolveConflict(CoreFolderItem leftItem, CoreFolderItem rightItem, CoreFolder leftFolder, CoreFolder rightFolder)
        {
            if (m_RepeatConflictAnswer) return m_LastConflictAnswer;

            var currDispatcher = m_AppState.MainWindow.DispatcherQueue;
            // Starts unsignaled. The finally block in the queued work always sets it once that
            // work runs, even after an exception.
            ManualResetEventSlim resetEvent = new ManualResetEventSlim(false);
            // Captured by the queued lambda. The value returned is what the lambda wrote before
            // calling Set.
            CoreConflictResolution resolution = CoreConflictResolution.Left;
            currDispatcher.TryEnqueue(async () =>
            {
                try
                {
                    FileConflictDialog dialog = new FileConflictDialog(m_TransferDialogMode);
                    dialog.XamlRoot = m_AppState.MainWindow.Content.XamlRoot;
                    dialog.FileName = leftItem.ItemName;
                    dialog.LeftComputer = leftFolder.ComputerName;
                    dialog.RightComputer = rightFolder.ComputerName;
                    dialog.LeftLocation = leftFolder.FullPath;
                    dialog.RightLocation = rightFolder.FullPath;
                    // A null FileInfo marks the item as a folder. Its size slot shows localized
                    // folder text and its modified time is left empty.
                    if (leftItem.FileInfo != null)
                    {
                        dialog.LeftSize = CoreConverter.FormatByteSize((long)leftItem.FileInfo.Size);
                        dialog.LeftModified = leftItem.FileInfo.LastWriteTime;
                    }
                    else
                    {
                        dialog.LeftSize = ResourceLoaderUtil.Localize(ResourceLoaderUtil.ItIsAFolder);
                        dialog.LeftModified = null;
                    }
                    if (rightItem.FileInfo != null)
                    {
                        dialog.RightSize = CoreConverter.FormatByteSize((long)rightItem.FileInfo.Size);
                        dialog.RightModified = rightItem.FileInfo.LastWriteTime;
                    }
                    else
                    {
                        dialog.RightSize = ResourceLoaderUtil.Localize(ResourceLoaderUtil.ItIsAFolder);
                        dialog.RightModified = null;
                    }

                    DialogResult result = await AppState.Main.MainWindow.ShowContentDialog(dialog, ResourceLoaderUtil.LoadString("FileConflict"), DialogButtons.OK_Cancel);
                    if (result == DialogResult.OK)
                    {
                        resolution = dialog.Resolution;
                        // Storing the answer here makes every later conflict in this operation
                        // return it at once, until ResetConflictResolver runs.
                        if (dialog.RepeatForAll)
                        {
                            m_RepeatConflictAnswer = true;
                            m_LastConflictAnswer = resolution;
                        }
                    }
                    else
                    {
                        // canceled, or the dialog could not be shown
                        resolution = CoreConflictResolution.Cancel;
                    }
                }
                catch (Exception)
                {
                    resolution = CoreConflictResolution.Cancel;
                }
                finally
                {
                    resetEvent.Set();
                }
            });

            // The calling thread waits here while the UI thread shows the dialog.
            resetEvent.Wait();
            
            return resolution;
        }

        // it is tempting to pass a ProgressHandler to AppController so that it 
        // Can perform the logic of cancelling and rejigging....
        // BUT.... we would most likely need a lot of state variables that line up with each progrom control
        // so we eventually will have to make them know about each other... so that's probably not the way to go
        public bool StartSync()
        {
            // Builds a new progress view model on every sync, so the Finished subscription is
            // never doubled. The handler is bound to that model and the UI dispatcher. Any running
            // sync is stopped first, and the progress page opens only if the engine accepts the
            // new start.
            ResetConflictResolver(TransferDialogMode.Sync);
            m_AppState.ViewModel.SyncProgressViewModel = new CoreProgressViewModel();
            m_AppState.ViewModel.SyncProgressViewModel.Finished += SyncProgressViewModel_Finished;
            m_CoreSyncProgressHandler = new CoreProgressHandler(m_AppState.ViewModel.SyncProgressViewModel, m_AppState.MainWindow.DispatcherQueue, m_AppState.MainWindow);
            m_AppState.Core.SyncEngine.StopSync();
            if (m_AppState.Core.SyncEngine.StartSync(m_CoreSyncProgressHandler))
            {
                AppState.Main.NavigationService.NavigateToPageOrGroup(App.SyncProgressPage);
                return true;
            }
            return false;
        }

        public bool CancelSync()
        {
            if (!m_AppState.Core.SyncEngine.IsSyncInProgress()) return false;

            if (m_AppState.Core.SyncEngine.StopSync())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The finished flag argument is ignored. The report is fetched, wrapped in a new report
        /// view model and shown on the finished page.
        /// </summary>
        private void SyncProgressViewModel_Finished(object sender, bool args)
        {
            var syncReport = m_AppState.Core.SyncEngine.GetSyncReport(true);
            m_AppState.ViewModel.SyncReportViewModel = new SyncReportViewModel(syncReport);
            AppState.Main.NavigationService.NavigateToPageOrGroup(App.SyncFinishedPage);
        }

        /// <summary>
        /// Unlike StartSync, this reuses the existing migration progress view model and resets it.
        /// So Finished is removed and then added, keeping exactly one subscription across repeated
        /// starts.
        /// </summary>
        public bool StartMigration()
        {
            ResetConflictResolver(TransferDialogMode.Migration);
            m_AppState.ViewModel.MigrationProgressViewModel.Reset();
            m_AppState.ViewModel.MigrationProgressViewModel.Finished -= MigrationProgressViewModel_Finished;
            m_AppState.ViewModel.MigrationProgressViewModel.Finished += MigrationProgressViewModel_Finished;
            m_CoreMigrationProgressHandler = new CoreProgressHandler(m_AppState.ViewModel.MigrationProgressViewModel, m_AppState.MainWindow.DispatcherQueue, m_AppState.MainWindow);

            // The reconnect scenario set here is what Core_ConnectionStatusChanged checks to
            // choose reconnect handling over the normal tools page navigation.
            if (m_AppState.Core.SetReconnectScenario(CoreReconnectScenario.MigrationServer))
            {
                // If the method above runs, it failed, so this method will not receive notification of success
                // so, just set the state so resumption will happen if TB reset occurs
                m_AppState.Core.ReconnectScenario = CoreReconnectScenario.MigrationClient;
            }

            // Stops any running migration before the new start, as StartSync does.
            m_AppState.Core.MigrationEngine.StopMigration();
            
            if (m_AppState.Core.MigrationEngine.StartMigration(m_CoreMigrationProgressHandler))
            {
                AppState.Main.NavigationService.NavigateToPageOrGroup(App.MigrationProgressPage);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by HandleReconnectScenario after a reconnect. It first tells the remote wizard
        /// that a file transfer is in progress. If that fails it logs and returns false without
        /// touching the engine. Otherwise it repeats StartMigration's setup and restart.
        /// </summary>
        public bool RestartMigration()
        {
            ThunderboltShareCore.LogInfo("AppController.RestartMigration() called");
            var hr = AppState.Main.Core.TellRemoteWizardTransferInProgress(TransferInProgressStatus.FileTransfer);
            if (hr != CoreResult.OK)
            {
                ThunderboltShareCore.LogError($"AppController.RestartMigration() - TellRemoteWizardTransferInProgress() failed {hr}");
                return false;
            }

            ResetConflictResolver(TransferDialogMode.Migration);
            m_AppState.ViewModel.MigrationProgressViewModel.Reset();
            m_AppState.ViewModel.MigrationProgressViewModel.Finished -= MigrationProgressViewModel_Finished;
            m_AppState.ViewModel.MigrationProgressViewModel.Finished += MigrationProgressViewModel_Finished;
            m_CoreMigrationProgressHandler = new CoreProgressHandler(m_AppState.ViewModel.MigrationProgressViewModel, m_AppState.MainWindow.DispatcherQueue, m_AppState.MainWindow);
            if (m_AppState.Core.SetReconnectScenario(CoreReconnectScenario.MigrationServer))
            {
                // If the method above runs, it failed, so this method will not receive notification of success
                // so, just set the state so resumption will happen if TB reset occurs
                m_AppState.Core.ReconnectScenario = CoreReconnectScenario.MigrationClient;
            }

            m_AppState.Core.MigrationEngine.StopMigration();
            if (m_AppState.Core.MigrationEngine.StartMigration(m_CoreMigrationProgressHandler))
            {
                ThunderboltShareCore.LogInfo("AppController.RestartMigration() - succeeded");
                AppState.Main.NavigationService.NavigateToPageOrGroup(App.MigrationProgressPage);
                return true;
            }
            ThunderboltShareCore.LogError("AppController.RestartMigration() - StartMigration() failed");
            return false;
        }

        /// <summary>
        /// Returns false when no migration is running or the engine does not confirm the stop.
        /// </summary>
        public bool CancelMigration()
        {
            if (!m_AppState.Core.MigrationEngine.IsMigrationInProgress()) return false;

            if (m_AppState.Core.MigrationEngine.StopMigration())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// TransferDelayed and Canceled results return early and keep the reconnect scenario, so a
        /// later reconnect can resume the transfer. Any other result, or a null report, ends the
        /// scenario and opens the finished page.
        /// </summary>
        private void MigrationProgressViewModel_Finished(object sender, bool args)
        {
            if (m_AppState.Core == null || !m_AppState.Core.IsInitialized)
            {
                return;
            }
            var migrationReport = m_AppState.Core.MigrationEngine.GetSyncReport(true);
            var migrationReportViewModel = new SyncReportViewModel(migrationReport);
            m_AppState.ViewModel.MigrationReportViewModel = migrationReportViewModel;
            ThunderboltShareCore.LogInfo($"Migration Completed: {migrationReport?.SyncResult}");

            if (migrationReport != null && (migrationReport.SyncResult == CoreSyncResult.TransferDelayed || migrationReport.SyncResult == CoreSyncResult.Canceled))
            {
                // user or system has cancelled the migration, probably due to a connection reset
                // we are needing to wait for resumption
                return;
            }

            // we done
            AppState.Main.Core.SetReconnectScenario(CoreReconnectScenario.None);
            // Assigned directly as well, since the return value of SetReconnectScenario above is
            // ignored. StartMigration also assigns the property after that call.
            AppState.Main.Core.ReconnectScenario = CoreReconnectScenario.None;
            AppState.Main.NavigationService.NavigateToPageOrGroup(App.MigrationFinishedPage);

        }
        /// <summary>
        /// Follows the same reset, rewire and replace pattern as StartMigration, but opens no page.
        /// Navigation waits for the scan's Finished event, and the return value is the engine's
        /// start result.
        /// </summary>
        public bool StartMigrationScan()
        {
            m_AppState.ViewModel.MigrationScanViewModel.Reset();
            m_AppState.ViewModel.MigrationScanViewModel.Finished -= MigrationScanProgressViewModel_Finished;
            m_AppState.ViewModel.MigrationScanViewModel.Finished += MigrationScanProgressViewModel_Finished;
            m_CoreMigrationScanProgressHandler = new CoreProgressHandler(m_AppState.ViewModel.MigrationScanViewModel, m_AppState.MainWindow.DispatcherQueue, m_AppState.MainWindow);
            m_AppState.Core.MigrationEngine.StopScan();
            return m_AppState.Core.MigrationEngine.StartScan(m_CoreMigrationScanProgressHandler);
        }

        private void MigrationScanProgressViewModel_Finished(object sender, bool args)
        {
            // Only a true FinishedStatus opens the selection page, so a failed or stopped scan
            // leaves the user where they are.
            if (m_AppState.ViewModel.MigrationScanViewModel.FinishedStatus == true)
            {
                AppState.Main.NavigationService.NavigateToPageOrGroup("MigrationSelectionPage");
            }
        }

        /// <summary>
        /// A new passcode is made on each call. It goes into the view model and the out parameter
        /// before the certificate is built, so the caller has it even when this returns false. The
        /// certificate embeds the passcode, and the secure channel opens only after the certificate
        /// is generated.
        /// </summary>
        public bool StartWifiLanConnection(out string localSecret)
        {
            string passcode = PasscodeGenerator.GeneratePasscode(8);
            m_AppState.ViewModel.WifiConnectionViewModel.LocalSecret = passcode;
            localSecret = passcode;

            // We generate a self-signed certificate, and add the local secret
            // at the end of an extended key usage.
            CertificateManager certificateManager = new CertificateManager();

            // Right now just make a unique value per launch of the app as a way to uniquely identify users
            ulong hardwareId = Util.GenerateRandomUInt64();
            // Both identifiers are new random values on every call, so two calls in one session
            // produce different ones.
            ulong installId = Util.GenerateRandomUInt64();

            DateTime usageDate = DateTime.Now;
            byte[] extraData = CertificateManager.CreateExtraDataBuffer(hardwareId, installId, usageDate);

            if (!certificateManager.GenerateSelfSignedCertificate(DefaultCertName, "1.3.6.1.4.1.57424.1.1", "1.3.6.1.4.1.57424.1.2", extraData, passcode))
            {
                return false;
            }
            // Ok, now we can start the WiFi connection
            return AppState.Main.Core.ConnectSecureNetworkChannel(passcode);
        }

        /// <summary>
        /// The remote secret is kept in the view model for display, and the return value is the
        /// core's result.
        /// </summary>
        public bool SetExpectedWifiLanRemoteSecret(string remoteSecret)
        {
            m_AppState.ViewModel.WifiConnectionViewModel.RemoteSecret = remoteSecret;
            return AppState.Main.Core.SetExpectedRemoteSecret(remoteSecret);
        }

        /// <summary>
        /// The view model is replaced even when closing fails, which clears both secrets. The
        /// return value is the close result. The certificate stays until Shutdown.
        /// </summary>
        public bool StopWifiLanConnection()
        {
            var status = AppState.Main.Core.CloseSecureNetworkChannel();
            m_AppState.ViewModel.WifiConnectionViewModel = new WifiConnectionViewModel();
            return status;
        }

        // ========= Diagnostics =====================
        private void OnDiagnosticsStatusTimerTick(object sender, object e)
        {
            // Rates are bytes per measured second. For example, counters going from 10,000,000 to
            // 12,048,000 bytes over 1000 ms give 2,048,000 B/s. A tick arriving after 1250 ms for
            // the same change gives 1,638,400 B/s. Null statistics end the whole stress test.
            if (m_AppState.Core == null || !m_AppState.Core.IsInitialized)
            {
                return;
            }
            CoreChannelStatistics stats = m_AppState.Core.ChannelStatistics;
            if (stats == null)
            {
                StopDiagnosticsStressTest();
                return;
            }

            var nowMs = m_DiagnosticsStopwatch.Elapsed.TotalMilliseconds;
            var deltaMs = nowMs - m_LastDiagnosticsUpdate;
            m_LastDiagnosticsUpdate = nowMs;

            // Both baselines are zero only right after ResetDiagnosticsData, so the baseline is
            // captured once per run.
            if (m_InitialBytesSent == 0 && m_InitialBytesReceived == 0)
            {
                m_InitialBytesSent = stats.BytesSent;
                m_InitialBytesReceived = stats.BytesReceived;
            }
            var byteSent = stats.BytesSent;
            var byteReceived = stats.BytesReceived;
            var delSent = stats.BytesSent - m_LastBytesSent;
            var delReceived = stats.BytesReceived - m_LastBytesReceived;
            var bytesSentPerSec = delSent / (deltaMs / 1000.0);
            var bytesReceivedPerSec = delReceived / (deltaMs / 1000.0);
            m_LastBytesSent = stats.BytesSent;
            m_LastBytesReceived = stats.BytesReceived;

            // Totals are raw counters from the channel, not counts since the test started, cast
            // from unsigned to long for the view model.
            m_AppState.ViewModel.StressTestViewModel.BytesSent = (long)stats.BytesSent;
            m_AppState.ViewModel.StressTestViewModel.BytesReceived = (long)stats.BytesReceived;
            m_AppState.ViewModel.StressTestViewModel.BytesSentPerSec = (long)bytesSentPerSec;
            m_AppState.ViewModel.StressTestViewModel.BytesReceivedPerSec = (long)bytesReceivedPerSec;

            m_DiagnosticsLastStats = stats;
        }

        /// <summary>
        /// A second call while running returns true and changes nothing. The view model's IsRunning
        /// records whether the core really started. On success, the previous-count fields take the
        /// current counters, so the first rate covers only traffic since the start. Then the
        /// stopwatch restarts and the timer begins.
        /// </summary>
        public bool StartDiagnosticsStressTest(int numWorkerThreads, int bufferSize)
        {
            if (m_AppState.ViewModel.StressTestViewModel.IsRunning)
            {
                // already running
                return true;
            }

            m_AppState.ViewModel.StressTestViewModel.IsRunning = m_AppState.Core.StartDiagnosticsStressTest(numWorkerThreads, bufferSize);
            if (m_AppState.ViewModel.StressTestViewModel.IsRunning)
            {
                // Reset must run before the snapshot, since it replaces both statistics fields
                // with empty objects.
                ResetDiagnosticsData();
                m_DiagnosticsInitialStats = m_AppState.Core.ChannelStatistics;
                m_DiagnosticsLastStats = m_DiagnosticsInitialStats;
                if (m_DiagnosticsLastStats == null)
                {
                    return false;   // shouldn't happen
                }
                // the first reading counts only what was sent since the test started
                m_LastBytesSent = m_DiagnosticsInitialStats.BytesSent;
                m_LastBytesReceived = m_DiagnosticsInitialStats.BytesReceived;
                m_DiagnosticsStopwatch.Restart();
                m_DiagnosticsStatusTimer.Start();
            }
            return true;
        }

        /// <summary>
        /// Stops the core test, clears the view model and stops the timer, and returns true in
        /// every case. The diagnostics tick also calls this when the core has no statistics.
        /// </summary>
        public bool StopDiagnosticsStressTest()
        {
            m_AppState.Core.StopDiagnosticsStressTest();
            m_AppState.ViewModel.StressTestViewModel.Clear();
            m_DiagnosticsStatusTimer.Stop();
            ResetDiagnosticsData();
            return true;
        }

        /// <summary>
        /// The stopwatch is stopped but not zeroed here. StartDiagnosticsStressTest calls Restart,
        /// which zeroes it for the next run.
        /// </summary>
        private void ResetDiagnosticsData()
        {
            m_DiagnosticsStopwatch.Stop();
            m_LastDiagnosticsUpdate = 0;
            m_InitialBytesSent = 0;
            m_InitialBytesReceived = 0;
            m_LastBytesSent = 0;
            m_LastBytesReceived = 0;
            m_DiagnosticsInitialStats = new CoreChannelStatistics();
            m_DiagnosticsLastStats = new CoreChannelStatistics();
        }

        // a case could be made for putting all of the nav methods below into the core as well...
        // not sure
        public bool NavigateRemoteDesktop()
        {
            // Each Navigate method returns whether its work was queued, not whether the action
            // worked. Core failures appear later in a message box built from the CoreResult. Here
            // a successful start marks remote desktop active and sends the started toast.
            ThunderboltShareCore.LogInfo("AppController.NavigateRemoteDesktop called");

            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                ThunderboltShareCore.Report_Event(CoreMetricsEventCode.RemoteDesktopRequest);
                CoreResult hr = AppState.Main.Core.StartRemoteControl(false);
                if (hr != CoreResult.OK)
                {
                    await AppState.Main.MainWindow.ShowMessageBoxForCoreResult(hr);
                }
                else
                {
                    m_AppState.ViewModel.ToolsViewModel.IsRemoteDesktopActive = true;
                    AppState.Main.Core.SendToastNotification(ToastEventType.RemoteDesktopStarted);
                }
            });
        }

        public bool NavigateExtendedDisplay()
        {
            ThunderboltShareCore.LogInfo("AppController.NavigateExtendedDisplay called");

            // Only opens the extended display page. The display itself starts later, through
            // StartExtendedDisplay.
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                AppState.Main.NavigationService.NavigateToPageOrGroup(App.ExtendedDisplayPage);
            });
        }

        public bool NavigateDragDrop()
        {
            ThunderboltShareCore.LogInfo("AppController.NavigateDragDrop called");
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                // On success the toast sent is of the SyncStarted type.
                ThunderboltShareCore.Report_Event(CoreMetricsEventCode.DragDropRequest);
                CoreResult hr = AppState.Main.Core.StartDragDrop();
                if (hr != CoreResult.OK)
                {
                    await AppState.Main.MainWindow.ShowMessageBoxForCoreResult(hr);
                }
                else
                {
                    AppState.Main.Core.SendToastNotification(ToastEventType.SyncStarted);
                }
            });
        }

        public bool NavigateSync()
        {
            ThunderboltShareCore.LogInfo("AppController.NavigateSync called");
            // The remote wizard must accept the file transfer status before the selection page
            // opens. If it refuses, the user gets the error box and stays on the current page.
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                ThunderboltShareCore.Report_Event(CoreMetricsEventCode.SyncRequest);
                CoreResult hr = AppState.Main.Core.TellRemoteWizardTransferInProgress(TransferInProgressStatus.FileTransfer);
                if (hr != CoreResult.OK)
                {
                    await AppState.Main.MainWindow.ShowMessageBoxForCoreResult(hr);
                }
                else
                {
                    AppState.Main.NavigationService.NavigateToPageOrGroup(App.SyncSelectionPage);
                    AppState.Main.Core.SendToastNotification(ToastEventType.SyncSelect);
                }
            });
        }
             public bool NavigateTransfer()
        {
            ThunderboltShareCore.LogInfo("AppController.NavigateTransfer called");
            // Same gate as NavigateSync, leading to the migration old/new page with its own metric
            // event and toast.
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                ThunderboltShareCore.Report_Event(CoreMetricsEventCode.MigrateRequest);

                CoreResult hr = AppState.Main.Core.TellRemoteWizardTransferInProgress(TransferInProgressStatus.FileTransfer);
                if (hr != CoreResult.OK)
                {
                    await AppState.Main.MainWindow.ShowMessageBoxForCoreResult(hr);
                }
                else
                {
                    AppState.Main.NavigationService.NavigateToPageOrGroup(App.MigrationOldNewPage);
                    AppState.Main.Core.SendToastNotification(ToastEventType.TransferSelect);
                }
            });
        }
        public bool NavigateDiagnostics() 
        { 
            // intentionally omit the telemetry tie-in here
            ThunderboltShareCore.LogInfo("AppController.NavigateDiagnostics called");
            // Uses the same FileTransfer announcement to the remote side as sync and transfer
            // before the diagnostics page opens.
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                CoreResult hr = AppState.Main.Core.TellRemoteWizardTransferInProgress(TransferInProgressStatus.FileTransfer);
                if (hr != CoreResult.OK)
                {
                    await AppState.Main.MainWindow.ShowMessageBoxForCoreResult(hr);
                }
                else
                {
                    AppState.Main.NavigationService.NavigateToPageOrGroup(App.DiagnosticsPage);
                }
            });
        }

        private bool OpenLicensingInfo()
        { 
            // Launches the licensing web page in the system's default handler, queued on the UI
            // thread. The return value reports only whether the work was queued.
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(
                async () => { await Launcher.LaunchUriAsync(new Uri("https://www.vendor.example/app/?findProducts")); });
        }

        /// <summary>
        /// Maps four shortcut names to their Navigate methods. Any other name returns false,
        /// including extended display and diagnostics, which have no shortcut case.
        /// </summary>
        public bool HandleShortcut(string pageOrGroupName)
        {
            switch (pageOrGroupName)
            {
                case App.Shortcut_RemoteDesktop:
                    return NavigateRemoteDesktop();
                case App.Shortcut_DragDrop:
                    return NavigateDragDrop();
                case App.Shortcut_Sync:
                    return NavigateSync();
                case App.Shortcut_Transfer:
                    return NavigateTransfer();
            }
            return false;
        }

        public bool HandleSpecialAction(string actionName)
        {
            // Only the licensing info action is known, and every other name returns false.
            if (actionName == App.Special_LicensingInfo)
            {
                return OpenLicensingInfo();
            }
            return false;
        }

        /// <summary>
        /// Sends a metric whose data is a small XML element with the mode's enum name as its
        /// attribute. It waits 250 ms, then starts the display. On failure it calls
        /// StopExtendedDisplay to undo any partial start, so the flag is true only after an OK
        /// result.
        /// </summary>
        public bool StartExtendedDisplay(CoreExtendedDisplayMonitorMode monitorMode)
        {
            ThunderboltShareCore.LogInfo($"AppController.StartExtendedDisplay called, monitorMode={monitorMode}");
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                string data = $"<SecondScreen Mode=\"{monitorMode}\" />";
                ThunderboltShareCore.Report_Event(CoreMetricsEventCode.SecondScreenMetricId, data);
                await Task.Delay(250);
                CoreResult hr = AppState.Main.Core.StartExtendedDisplay(monitorMode);
                if (hr == CoreResult.OK)
                {
                    m_AppState.ViewModel.ToolsViewModel.IsExtendedDisplayActive = true;
                }
                else
                {
                    AppState.Main.Core.StopExtendedDisplay();
                    m_AppState.ViewModel.ToolsViewModel.IsExtendedDisplayActive = false;
                }
            });
        }

        public bool StopExtendedDisplay()
        {
            ThunderboltShareCore.LogInfo("AppController.StopExtendedDisplay called");
            return AppState.Main.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                // Uses the same 250 ms pause as the start path, and the active flag is cleared
                // even if the stop does nothing.
                await Task.Delay(250);
                AppState.Main.Core.StopExtendedDisplay();
                m_AppState.ViewModel.ToolsViewModel.IsExtendedDisplayActive = false;
            });
        }

        // =============== OBS =========================
        DispatcherTimer m_ObsPluginServerStatusCheckTimer;

        /// <summary>
        /// Copies the server's running and connected states into the view model on every tick.
        /// Ticks before the core is initialized are skipped.
        /// </summary>
        private void OnObsPluginServerStatusTimerTick(object sender, object e)
        {
            if (m_AppState.Core == null || !m_AppState.Core.IsInitialized)
            {
                return;
            }
            m_AppState.ViewModel.ObsPluginServerViewModel.Running = m_AppState.Core.IsObsPluginServerRunning();
            m_AppState.ViewModel.ObsPluginServerViewModel.Active = m_AppState.Core.IsObsPluginServerConnected();
        }

        public bool IsObsPluginServerEnabled()
        {
            return m_AppState.Core.IsObsPluginServerEnabled();
        }

        public bool StartObsPluginServer()
        {
            // A disabled server returns false without starting the status timer.
            if (!m_AppState.Core.IsObsPluginServerEnabled())
            {
                return false;
            }

            // An already running server returns true without touching the timer, which the earlier
            // start has already begun.
            if (m_AppState.Core.IsObsPluginServerRunning())
            {
                // already running
                return true;
            }
            // The status timer starts before the server, so the view model begins polling as soon
            // as the start is requested.
            m_ObsPluginServerStatusCheckTimer.Start();
            return m_AppState.Core.StartObsPluginServer();
        }

        public bool StopObsPluginServer()
        {
            // A server that is not running returns true at once, with no stop call and no timer
            // change.
            if (!m_AppState.Core.IsObsPluginServerRunning())
            {
                // already not running
                return true;
            }
            m_ObsPluginServerStatusCheckTimer.Stop();
            return m_AppState.Core.StopObsPluginServer();
        }


        // ====== Update Service =================
        private void Core_UpdateAvailable()
        {
            // Unlike the UpdateRequired substatus, this path does not check which computer is
            // older. It always closes all channels and opens the update needed page.
            m_AppState.MainWindow.DispatcherQueue.TryEnqueue(() =>
            {
                if (m_AppState.Core == null || !m_AppState.Core.IsInitialized) return;

                m_AppState.Core.CloseAllChannels();
                m_AppState.NavigationService.NavigateToPage("UpdateNeededPage");
            });
        }
    }
}
