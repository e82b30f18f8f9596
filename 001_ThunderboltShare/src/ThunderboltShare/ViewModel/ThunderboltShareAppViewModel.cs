/*
 * Root view model that builds one instance of each feature view model at construction. Sync and
 * migration use separate instances of the same types. Sync gets one progress model and one report.
 * Migration gets two progress models, for scan and progress, plus one report. The tools view model
 * is handed the transfer-in-progress and OBS plugin server instances created just before it,
 * together with the group policy settings. Those objects are therefore shared with it rather than
 * duplicated.
 */
namespace ThunderboltShare.ViewModel
{
    public class ThunderboltShareAppViewModel
    {
        public ThunderboltShareAppViewModel(CoreGroupPolicySettings groupPolicySettings)
        {
            TransferInProgressViewModel = new TransferInProgressViewModel();
            LicenseStatusViewModel = new LicenseStatusViewModel();
            SyncProgressViewModel = new CoreProgressViewModel();
            SyncReportViewModel = new SyncReportViewModel();
            MigrationScanViewModel = new CoreProgressViewModel();
            MigrationProgressViewModel = new CoreProgressViewModel();
            MigrationReportViewModel = new SyncReportViewModel();
            WifiConnectionViewModel = new WifiConnectionViewModel();
            StressTestViewModel = new StressTestViewModel();
            ObsPluginServerViewModel = new ObsPluginServerViewModel();
            // Must stay after the two assignments it reads; moved earlier, it would receive null
            // for both.
            ToolsViewModel = new ToolsViewModel(TransferInProgressViewModel, ObsPluginServerViewModel, groupPolicySettings);
        }

        public TransferInProgressViewModel TransferInProgressViewModel { get; set; }

        public LicenseStatusViewModel LicenseStatusViewModel { get; set; }

        public CoreProgressViewModel SyncProgressViewModel { get; set; }

        public SyncReportViewModel SyncReportViewModel { get; set; }

        public CoreProgressViewModel MigrationScanViewModel { get; set; }

        public CoreProgressViewModel MigrationProgressViewModel { get; set; }

        public SyncReportViewModel MigrationReportViewModel { get; set; }

        public WifiConnectionViewModel WifiConnectionViewModel { get; set; }

        public ToolsViewModel ToolsViewModel { get; set; }

        public StressTestViewModel StressTestViewModel { get; set; }

        public ObsPluginServerViewModel ObsPluginServerViewModel { get; set; }
    }
}
