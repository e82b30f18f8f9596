/*
 * Holds the process-wide state behind the static Main instance: the core engine, view model,
 * brand, page and navigation services, controller and main window. Startup runs InitializeCore
 * (which may be called alone first), then Initialize, then InitializeMainWindow once MainWindow
 * has been assigned. Shutdown stops the controller and then the core, and clears those references.
 * Restart chains Shutdown, Initialize and InitializeMainWindow. The m_bInitialized flag, set only
 * when Initialize finishes, gates both Shutdown and Restart.
 */
using Misc;
using Microsoft.Windows.ApplicationModel.Resources;
using ThunderboltShare.Helpers;
using ThunderboltShare.Services;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;
using ThunderboltShare.Views;
using ThunderboltShare.Views.Pages;
using WinUIEx;

namespace ThunderboltShare
{
    public class AppState
    {
        bool m_bInitialized = false;
        public const string HomeGroupName = "HomeGroup";
        public const string ShortcutPrefix = "Shortcut_";
        public const string SpecialActionPrefix = "Special_";

        public AppState()
        {

        }

        public bool IsInitialized
        {
            get { return m_bInitialized; }
        }

        /// <summary>
        /// Calling this again has no effect: an existing Core is kept. The new core is stored only
        /// after its Initialize succeeds, so a failed attempt leaves Core null and a later call
        /// tries again.
        /// </summary>
        public bool InitializeCore(bool waitForMutex)
        {
            if (Core != null) return true;

            var temp = new ThunderboltShareCore();
            if (!temp.Initialize(waitForMutex))
            {
                return false;
            }

            Core = temp;
            return true;
        }

        /// <summary>
        /// Order matters here. Brand must exist before IsExpress is copied from it. PageService
        /// must exist before NavigationService is built on it. The controller is linked to
        /// navigation only after its own Initialize succeeds. Any early false return leaves
        /// m_bInitialized false.
        /// </summary>
        public bool Initialize(App app, bool waitForMutex)
        {
            Util.IfNullThrow(app);
            if (Core == null)
            {
                if (!InitializeCore(waitForMutex) || Core == null) return false;
            }

            App = app;

            ViewModel = new ThunderboltShareAppViewModel(Core.GroupPolicySettings);
            // Every brand other than Express gets the full-product resource key and "TBS". Only
            // Express is flagged as the express brand.
            if (Core.Brand != ThunderboltAppBrand.Express)
            {
                Brand = new ApplicationBrand(new ResourceLoader(), "AppBrandName_ThunderboltShare", "TBS", false);
            }
            else
            {
                Brand = new ApplicationBrand(new ResourceLoader(), "AppBrandName_ThunderboltShareExpress", "TBE", true);
            }
            ViewModel.ToolsViewModel.IsExpress = Brand.IsExpressBrand;

            PageService = CreatePageService();
            if (PageService == null) return false;

            NavigationService = new NavigationService(PageService);

            Controller = new Models.AppController(this);
            if (!Controller.Initialize()) { return false; }

            NavigationService.Controller = Controller;

            m_bInitialized = true;

            return true;
        }

        /// <summary>
        /// If the controller refuses to shut down, this returns false and leaves the core and every
        /// reference in place. MainWindow and Brand are not cleared, which lets Restart reuse the
        /// existing window.
        /// </summary>
        public bool Shutdown(bool cancelRemoteWizard)
        {
            if (!m_bInitialized) { return true; }

            if (!Controller.Shutdown()) { return false; }

            Core.Shutdown(cancelRemoteWizard);

            App = null;
            Core = null;
            Controller = null;
            NavigationService = null;
            PageService = null;
            ViewModel = null;

            m_bInitialized = false;

            return true;
        }

        /// <summary>
        /// The two connection flags are reset before Shutdown, because Shutdown nulls ViewModel.
        /// App is saved first for the same reason. Reinitializing passes waitForMutex as true and
        /// restartingApp as true.
        /// </summary>
        public bool Restart()
        {
            if (!m_bInitialized) { return false; }

            ViewModel.ToolsViewModel.IsConnectedAndLicensed = false;
            ViewModel.ToolsViewModel.IsAuthenticatedChannel = false;
            var temp = App;

            if (!Shutdown(false))
            {
                return false;
            }
            if (!Initialize(temp, true)) { return false; }

            if (!InitializeMainWindow(true)) { return false; }

            return true;
        }

        /// <summary>
        /// Requires that Initialize has succeeded and that MainWindow is set. The window handle is
        /// read only after Activate.
        /// </summary>
        public bool InitializeMainWindow(bool restartingApp = false)
        {

            NavigationService.Frame = MainWindow.MainFrame;
            NavigationService.MainWindow = MainWindow;
            MainWindow.ViewModelTools = AppState.Main.ViewModel.ToolsViewModel;
            MainWindow.Activate();
            Core.MainWindowHandle = MainWindow.GetWindowHandle();

            // On a restart this is always false, even if the core reports a cable-detection
            // launch.
            if (Core.LaunchedByCableDetection && !restartingApp)
            {
                ViewModel.WifiConnectionViewModel.LaunchedByCableDetection = true;
            }
            else
            {
                ViewModel.WifiConnectionViewModel.LaunchedByCableDetection = false;
            }

            // Only a fresh launch with ShowIntroPage set and no cable-detection launch opens
            // IntroPage. Otherwise Express opens ConnectMethodPage and any other brand opens
            // ConnectionPage. Navigation happens before the connection and update checks start.
            string initialPage = "";
            if (!restartingApp && Core.ShowIntroPage && !Core.LaunchedByCableDetection)
            {
                initialPage = "IntroPage";
            }
            else if (Brand.IsExpressBrand)
            {
                initialPage = "ConnectMethodPage";
            }
            else
            {
                initialPage = "ConnectionPage";
            }

            NavigationService.NavigateToPage(initialPage);
            Core.StartThunderboltConnection();

            Core.StartCheckingForUpdates();
            return true;
        }
        /// <summary>
        /// The names registered here are the strings that NavigateToPage looks up. The first twenty
        /// pages belong to HomeGroupName; the last three are registered with a null group.
        /// </summary>
        PageService CreatePageService()
        {
            var pageService = new PageService();
            pageService.AddPage("IntroPage", typeof(IntroPage), HomeGroupName);
            pageService.AddPage("ConnectMethodPage", typeof(ConnectMethodPage), HomeGroupName);
            pageService.AddPage("ConnectionPage", typeof(ConnectionPage), HomeGroupName);
            pageService.AddPage("ConnectWifiPage", typeof(ConnectWifiPage), HomeGroupName);
            pageService.AddPage("LicensingPage", typeof(LicensingPage), HomeGroupName);
            pageService.AddPage("ToolsPage", typeof(ToolsPage), HomeGroupName);
            pageService.AddPage("ExtendedDisplayPage", typeof(ExtendedDisplayPage), HomeGroupName);
            pageService.AddPage("DiagnosticsPage", typeof(DiagnosticsPage), HomeGroupName);
            pageService.AddPage("NowConnectedPage", typeof(NowConnectedPage), HomeGroupName);
            pageService.AddPage("SyncSelectionPage", typeof(SyncSelectionPage), HomeGroupName);
            pageService.AddPage("SyncProgressPage", typeof(SyncProgressPage), HomeGroupName);
            pageService.AddPage("SyncFinishedPage", typeof(SyncFinishedPage), HomeGroupName);
            pageService.AddPage("MigrationOldNewPage", typeof(MigrationOldNewPage), HomeGroupName);
            pageService.AddPage("MigrationScanPage", typeof(MigrationScanPage), HomeGroupName);
            pageService.AddPage("MigrationSelectionPage", typeof(MigrationSelectionPage), HomeGroupName);
            pageService.AddPage("MigrationProgressPage", typeof(MigrationProgressPage), HomeGroupName);
            pageService.AddPage("MigrationFinishedPage", typeof(MigrationFinishedPage), HomeGroupName);
            pageService.AddPage("UpdateNeededPage", typeof(UpdateNeededPage), HomeGroupName);
            pageService.AddPage("UpdateOtherComputerPage", typeof(UpdateOtherComputerPage), HomeGroupName);
            pageService.AddPage("ReconnectPage", typeof(ReconnectPage), HomeGroupName);

            pageService.AddPage("LicensingInfoPage", typeof(LicensingInfoPage), null);
            pageService.AddPage("SettingsPage", typeof(SettingsPage), null);
            pageService.AddPage("HelpPage", typeof(HelpPage), null);


            return pageService;
        }



        #region Members
        /// <summary>
        /// Created when the type is first used, so AppState.Main is never null unless it is
        /// reassigned.
        /// </summary>
        static public AppState Main { get; set; } = new AppState();

        public ThunderboltShareCore Core { get; private set; } = null;

        public ThunderboltShareAppViewModel ViewModel { get; private set; } = null;

        public App App { get; private set; } = null;

        public Models.AppController Controller { get; private set; } = null;

        public NavigationService NavigationService { get; private set; } = null;

        public PageService PageService { get; private set; } = null;

        /// <summary>
        /// Public setter, assigned from outside before InitializeMainWindow runs.
        /// </summary>
        public MainWindow MainWindow { get; set; } = null;

        public ApplicationBrand Brand { get; private set; } = null;

        #endregion
    }
}
