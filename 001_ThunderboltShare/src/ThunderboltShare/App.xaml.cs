using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.Windows.ApplicationModel.Resources;
using Microsoft.Windows.Globalization;
using System;
using System.Globalization;
using ThunderboltShare.Helpers;
using ThunderboltShare.Misc;
using ThunderboltShare.ViewModel;
using ThunderboltShare.Views;
using WinUIEx;

namespace ThunderboltShare
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        public const string ToolsPage = Views.Pages.ToolsPage.PageName;
        public const string ReconnectPage = Views.Pages.ReconnectPage.PageName;
        public const string SyncSelectionPage = Views.Pages.SyncSelectionPage.PageName;
        public const string SyncProgressPage = Views.Pages.SyncProgressPage.PageName;
        public const string SyncFinishedPage = Views.Pages.SyncFinishedPage.PageName;
        public const string MigrationOldNewPage = Views.Pages.MigrationOldNewPage.PageName;
        public const string MigrationProgressPage = Views.Pages.MigrationProgressPage.PageName;
        public const string MigrationFinishedPage = Views.Pages.MigrationFinishedPage.PageName;
        public const string ExtendedDisplayPage = Views.Pages.ExtendedDisplayPage.PageName;
        public const string DiagnosticsPage = Views.Pages.DiagnosticsPage.PageName;
        public const string Shortcut_RemoteDesktop = AppState.ShortcutPrefix + "RemoteDesktop";
        public const string Shortcut_DragDrop = AppState.ShortcutPrefix + "DragDrop";
        public const string Shortcut_Sync = AppState.ShortcutPrefix + "Sync";
        public const string Shortcut_Transfer = AppState.ShortcutPrefix + "Transfer";
        public const string Special_LicensingInfo = AppState.SpecialActionPrefix + "LicensingInfo";

        string m_SelectedLocale;

        public bool AppInitialized { get; private set; }

        public App()
        {
            m_SelectedLocale = "";
            AppInitialized = false;

            CrashHandler.Initialize();

            bool waitForMutex = false;
            if (ExecuteCommandLineOperation(out waitForMutex))
            {
                Exit();
                return;
            }

            if (!AppState.Main.InitializeCore(waitForMutex))
            {
                ThunderboltShareCore.LogError("Failed to initialize AppState Core");
                Exit();
                return;
            }

            ThunderboltShareCore.LogInfo("Initialized AppState Core");

            LoadLanguage();

            ElementTheme t = (ElementTheme)AppState.Main.Core.Theme;
            if (t == ElementTheme.Light)
            {
                Application.Current.RequestedTheme = ApplicationTheme.Light;
            }
            else if (t == ElementTheme.Dark)
            {
                Application.Current.RequestedTheme = ApplicationTheme.Dark;
            }

            this.InitializeComponent();

            LoadSoundSettings();

            if (!AppState.Main.Initialize(this, waitForMutex))
            {
                ThunderboltShareCore.LogInfo("Failed to initialize the main app state");
                Exit();
                return;
            }

            if (AppState.Main.Core.GroupPolicySettings.DisableApp)
            {
                ThunderboltShareCore.LogInfo("App launch disabled by group policy settings");
                Exit();
                return;
            }
            AppInitialized = true;
        }

        private void LoadLanguage()
        {
            // default the startup language
            string selectedLocale = (ApplicationLanguages.Languages.Count > 0) ? ApplicationLanguages.Languages[0] : "en-US";
#if !DEBUG
            if (!string.IsNullOrWhiteSpace(AppState.Main.Core.OverrideLanguage))
            {
                ApplicationLanguages.PrimaryLanguageOverride = AppState.Main.Core.OverrideLanguage;
                selectedLocale = AppState.Main.Core.OverrideLanguage;
            }
#endif
            var bestCulture = CreateBestCulture(selectedLocale);
            CultureInfo.DefaultThreadCurrentCulture = bestCulture;
            CultureInfo.DefaultThreadCurrentUICulture = bestCulture;
            CultureInfo.CurrentCulture = bestCulture;
            CultureInfo.CurrentUICulture = bestCulture;

            m_SelectedLocale = selectedLocale;
        }


        private void LoadLanguageStyleOverrides(string languageTag)
        {
            if (string.IsNullOrWhiteSpace(languageTag)) return;

            if (languageTag.StartsWith("zh-", StringComparison.OrdinalIgnoreCase))
            {
                Style titleTextBlockStyle = (Style)Application.Current.Resources["TitleTextBlockStyle"];

                Style pageTitleTextBlockStyle = new Style(typeof(TextBlock))
                {
                    BasedOn = titleTextBlockStyle
                };
                pageTitleTextBlockStyle.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeights.Bold));
                pageTitleTextBlockStyle.Setters.Add(new Setter(UIElement.IsTabStopProperty, true));

                Application.Current.Resources["PageTitleTextBlockStyle"] = pageTitleTextBlockStyle;
            }
        }


        private static CultureInfo CreateBestCulture(string languageTag)
        {
            try
            {
                var culture = new CultureInfo(languageTag);

                // Not all language tags are well known
                if (culture.IsNeutralCulture)
                {
                    culture = CultureInfo.CreateSpecificCulture(languageTag);
                }

                return culture;
            }
            catch (CultureNotFoundException)
            {
                // Use a safe fallback for an unknown language tag
                return new CultureInfo("en-US");
            }
        }

        private void LoadSoundSettings()
        {
            if (AppState.Main.Core.UISounds == CoreSoundPlayerMode.Disabled)
            {
                ElementSoundPlayer.State = ElementSoundPlayerState.Off;
            }

            if (AppState.Main.Core.SpatialAudio == CoreSoundPlayerMode.Disabled)
            {
                ElementSoundPlayer.SpatialAudioMode = ElementSpatialAudioMode.Off;
            }
        }

        private bool ExecuteCommandLineOperation(out bool waitForMutex)
        {

            waitForMutex = false;

            // possible operational cmd lines:
            // /update - indicates check version windows update, return to windows update quickly
            // /postupdate - indicates application launched after version was updated
            // /detectsys [exportpath] - detects the system and exports

            string cmd = "";
            string[] cmdlines = Environment.GetCommandLineArgs();
            if(cmdlines.Length >= 2)
            {
                cmd = cmdlines[1]; // executable is cmdlines[0]
            }
            if (cmd == "/update") 
            {
                // in this case, do not launch mutex
                // windows update only checking detection, this should return quickly
                return true; // exit process!
            }
            else if (cmd == "/oninstall") 
            {
                ThunderboltShareCore.ReportEventImmediately(CoreMetricsEventCode.OnInstall);
                return true; // exit process!
            }
            else if (cmd == "/onuninstall") 
            {
                ThunderboltShareCore.ReportEventImmediately(CoreMetricsEventCode.OnUninstall);
                return true; // exit process!
            }
            else if (cmd == "/postupdate")
            {
                ThunderboltShareCore.ReportEventImmediately(CoreMetricsEventCode.ApplicationUpdated);
                ThunderboltShareCore.HandlePostUpdate(); // version update logic
                ThunderboltShareCore.ShowReleaseNotes(); // if enabled in AppCast
                waitForMutex = true; // postupdate must wait for mutex
            }
            else if (cmd == "/detectsys")
            {
                String exportPath = "detected.xml"; // default name if none given
                if (cmdlines.Length == 3) // executable is cmdlines[0], path is cmdlines[2]
                {
                    exportPath = cmdlines[2];
                }

                ThunderboltShareCore.DetectSystemAndDevices(exportPath);
                return true; // exit process!
            }
            else if (cmd == "/exportlic")
            {
                String exportPath = "licensing.xml"; // default name if none given
                if (cmdlines.Length == 3)
                {
                    exportPath = cmdlines[2];
                }

                ThunderboltShareCore.ExportLicensingFile(exportPath);
                return true; // exit process!
            }
            else if (cmd == "/wait")
            {
                // this is just used for debug, so we can be sure the mutex workflow is tested.
                waitForMutex = true;
            }

            return false; // proceed normally
        }


        /// <summary>
        /// Invoked when the application is launched.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override async void OnLaunched(LaunchActivatedEventArgs args)
        {
            if (!AppInitialized) return;

            // if eval expired, show dialog and exit
            if (ThunderboltShareCore.HasEvalExpired())
            {
                string UID = AppState.Main.Brand.BrandUid("EvalExpiredMessage");
                string message = AppState.Main.Brand.Name;
                ThunderboltShareCore.LogInfo("Evaluation has expired");
                WindowsUtil.MessageBox(IntPtr.Zero, UID, message, 0x10);
                Environment.Exit(1); //User cannot dismiss the dialog, so quick exit w/o cleanup is okay
                return;
            }

            ThunderboltShareCore.LogInfo("Launching application...");
            if (!AppState.Main.Core.EulaAccepted)
            {
                ThunderboltShareCore.LogInfo("Showing Eula Dialog");
                var Dialog = new EulaWindow();
                Dialog.Activate();
                if (await Dialog.WaitForResultAsync())
                {
                    AppState.Main.Core.EulaAccepted = true;
                }
                else
                {
                    ThunderboltShareCore.LogInfo("User did not accept Eula");
                    Exit();
                    return;
                }
            }

            LoadLanguageStyleOverrides(m_SelectedLocale);
            ThunderboltShareCore.LogInfo(string.Format("Selected Locale: {0}", m_SelectedLocale));
            string XmlLocale = String.Format("<Locale Name=\"{0}\" />", m_SelectedLocale);
            ThunderboltShareCore.Report_Event(CoreMetricsEventCode.CurrentLocale, XmlLocale);

            ThunderboltShareCore.LogInfo("Creating main window");
            AppState.Main.MainWindow = new MainWindow();
            WindowHelper.TrackWindow(AppState.Main.MainWindow);
            AppState.Main.MainWindow.Closed += MainWindow_Closed;
            AppState.Main.InitializeMainWindow();
            ThunderboltShareCore.LogInfo("Finished creating main window");
        }

        private void MainWindow_Closed(object sender, WindowEventArgs args)
        {
            if (!AppInitialized) return;
            // when the main window is closed, shutdown the app state
            ThunderboltShareCore.LogInfo("Main Window closed");
            DispatcherQueue.GetForCurrentThread().TryEnqueue(() => { ThunderboltShareCore.LogInfo("Shutting down AppState"); AppState.Main.Shutdown(true); this.Exit(); }); // Graceful shutdown
        }
    }
}
