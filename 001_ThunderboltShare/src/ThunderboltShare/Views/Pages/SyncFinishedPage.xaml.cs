/*
 * Finished-sync page that shows the shared sync report, opens its log file on request, and on Next
 * returns to the tools page and cancels any remote transfer still running.
 */
namespace ThunderboltShare.Views.Pages {
    
    
    /// <summary>
    /// SyncFinishedPage.
    /// </summary>
    public sealed partial class SyncFinishedPage : global::ThunderboltShare.Views.Pages.BasePage, global::ThunderboltShare.View.INavigationPage {
        
        public const string PageName = "SyncFinishedPage";

        public global::ThunderboltShare.ViewModel.SyncReportViewModel ViewModel;

        public SyncFinishedPage() {
            InitializeComponent();
            // Reuses the app-wide report view model, so the page shows what earlier sync code
            // filled in.
            ViewModel = AppState.Main.ViewModel.SyncReportViewModel;
        }

        void Next_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e) {
            AppState.Main.NavigationService.NavigateToPageOrGroup("ToolsPage");
            AppState.Main.Core.CancelRemoteTransferInProgress();
        }

        void ShowLogsButton_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e) {
            string path = ViewModel.LogFileName;
            // A blank path or missing file does nothing, with no error shown.
            if (!string.IsNullOrWhiteSpace(path) && System.IO.File.Exists(path)) {
                Util.OpenFileInNotepad(path);
            }
        }
    };
}
