/*
 * Hosts the app's main window: a custom tall title bar, a Mica backdrop, and a NavigationView
 * whose selection drives the navigation service, with pages shown in WizardFrame. The constructor
 * initializes OLE on the UI thread and starts a 100 ms dispatcher timer that forwards idle
 * processing to the core; the Closed handler stops that timer and uninitializes OLE. Closing asks
 * for confirmation through a Yes/No message box, but only while the window is visible and the app
 * is initialized. RefreshNavigationState mirrors the navigation service back into the UI: back
 * buttons, the selected item, and the page flags for the Home group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Windowing;
using Microsoft.Windows.ApplicationModel.Resources;
using WinRT;
using WinRT.Interop;
using WinUIEx;
using ThunderboltShare.Views.Pages;
using ThunderboltShare.View;
using ThunderboltShare.Services;
using System.Linq;


namespace ThunderboltShare
{
    public sealed partial class MainWindow : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Win32 MessageBox style flags for Yes/No buttons with a warning icon; IDYES is the return
        /// value that means Yes was clicked.
        /// </summary>
        private const uint MB_YESNO = 0x00000004;
        private const uint MB_ICONWARNING = 0x00000030;
        private const int IDYES = 6;

        public event PropertyChangedEventHandler PropertyChanged;

        private ViewModel.ToolsViewModel _viewModel;
        /// <summary>
        /// PropertyChanged is raised only when a different reference is assigned, so re-assigning
        /// the same instance does not notify bindings.
        /// </summary>
        public ViewModel.ToolsViewModel ViewModelTools { get => _viewModel; 
            set
            {
                if (_viewModel != value)
                { 
                    _viewModel = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewModelTools)));
                }
            }
        }

        /// <summary>
        /// Paired with OleUninitialize: the constructor calls it once and MainWindow_Closed undoes
        /// it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ole32.dll")]
        private static extern int OleInitialize(IntPtr pvReserved);

        [System.Runtime.InteropServices.DllImport("ole32.dll")]
        private static extern void OleUninitialize();

        /// <summary>
        /// Ticks every 100 ms, about ten times per second, while the window is open and calls the
        /// core's idle processing.
        /// </summary>
        private Microsoft.UI.Xaml.DispatcherTimer m_MfcIdleTimer;

        public MainWindow()
        {
            this.InitializeComponent();

            SetWindowProperties();

            // RefreshNavigationState sets IsAtToolsPage through this same app-state path, so
            // bindings on this property see that flag.
            ViewModelTools = AppState.Main.ViewModel.ToolsViewModel;


            // The caption buttons are recolored on every theme change; RootGrid_Loaded applies the
            // colors once at load.
            RootGrid.ActualThemeChanged += (_, _) =>
            {
                TitleBarHelper.ApplySystemThemeToCaptionButtons(this, RootGrid.ActualTheme);
            };

            SystemBackdrop = new MicaBackdrop()
            {
                Kind = Microsoft.UI.Composition.SystemBackdrops.MicaKind.Base
            };

            this.Title = AppState.Main.Brand.Name;
            this.AppWindow.SetIcon(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets/PCSync.ico"));

            // Closing can cancel the close; Closed runs only once the close goes ahead and does
            // the cleanup.
            AppWindow.Closing += AppWindow_Closing;
            Closed += MainWindow_Closed;
            VisibilityChanged += MainWindow_VisibilityChanged;

            OleInitialize(IntPtr.Zero);

            m_MfcIdleTimer = new Microsoft.UI.Xaml.DispatcherTimer();
            m_MfcIdleTimer.Interval = TimeSpan.FromMilliseconds(100);
            m_MfcIdleTimer.Tick += MfcIdleTimer_Tick;
            m_MfcIdleTimer.Start();

            this.CenterOnScreen();
        }

        /// <summary>
        /// Defaults to true; the visibility handler sets it to false while the window is hidden, so
        /// a hidden window closes without a prompt.
        /// </summary>
        public bool ConfirmWindowClose { get; set; } = true;

        private void MainWindow_VisibilityChanged(object sender, WindowVisibilityChangedEventArgs args)
        {
            if (!args.Visible)
                ConfirmWindowClose = false;
            else ConfirmWindowClose = true;
        }

        private void AppWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
        {
            // There is no prompt when confirmation is off or before the app is initialized.
            if (!ConfirmWindowClose)
                return;

            if (AppState.Main.IsInitialized)
            {
                // Any result other than Yes, such as No or dismissing the box, cancels the close.
                if ((int)ThunderboltShareCore.ShowMessageBox(WindowNative.GetWindowHandle(this),
                    AppState.Main.Brand.BrandUid("ConfirmAppClose"),
                    AppState.Main.Brand.Name, MB_YESNO | MB_ICONWARNING) != IDYES)
                {
                    args.Cancel = true;
                }
            }
        }

        private void MainWindow_Closed(object sender, WindowEventArgs args)
        {
            // Stopping the timer keeps ticks from calling into the core after the window has
            // closed.
            m_MfcIdleTimer.Stop();

            OleUninitialize();
        }

        private void SetWindowProperties()
        {
            // The titleBar control becomes the drag region and caption area of the window.
            ExtendsContentIntoTitleBar = true;
            SetTitleBar(titleBar);
            titleBar.IsPaneToggleButtonVisible = true;
            this.AppWindow.TitleBar.PreferredHeightOption = TitleBarHeightOption.Tall;
        }
        
        private void RootGrid_Loaded(object sender, RoutedEventArgs e)
        {
            TitleBarHelper.ApplySystemThemeToCaptionButtons(this, RootGrid.ActualTheme);
        }

        private void TitleBar_PaneToggleRequested(TitleBar sender, object args)
        {
            mainNavView.IsPaneOpen = !mainNavView.IsPaneOpen;
        }

        private void TitleBar_BackRequested(TitleBar sender, object args)
        {
            // When app state or the service is null, the chain yields false and nothing happens.
            if (AppState.Main?.NavigationService?.CanGoBack()??false)
            {
                AppState.Main?.NavigationService?.GoBack();
            }
        }

        private void MfcIdleTimer_Tick(object sender, object e)
        {
            AppState.Main?.Core?.HandleIdleProcessing();
        }

        /// <summary>
        /// Exposes WizardFrame; the Settings check below reads its current page type.
        /// </summary>
        public Microsoft.UI.Xaml.Controls.Frame MainFrame
        {
            get => WizardFrame;
        }

        private void mainNavView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
        {
            // Settings is handled first and always returns, so its item never reaches the tag
            // lookup.
            if (args.IsSettingsSelected)
            {
                if (MainFrame.CurrentSourcePageType != typeof(SettingsPage))  // Avoid refresh page if already current!
                {
                    AppState.Main?.NavigationService?.NavigateToPage("SettingsPage");
                }
                return;
            }

            // A Tag names a page or a group; an item with a missing or empty tag is ignored.
            var groupOrPage = args.SelectedItemContainer?.Tag?.ToString();
            if (!string.IsNullOrEmpty(groupOrPage))
            {
                AppState.Main?.NavigationService?.NavigateToPageOrGroup(groupOrPage);
            }
        }

        private void mainNavView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
        {
            var pageTag = args.InvokedItemContainer?.Tag?.ToString();
            if (!string.IsNullOrEmpty(pageTag))
            {
                // Tags prefixed "Special_" run a controller action and do not navigate.
                if (pageTag.StartsWith("Special_"))
                {
                    AppState.Main?.Controller?.HandleSpecialAction(pageTag);
                }
                else if (args.InvokedItemContainer is NavigationViewItem { SelectsOnInvoked: false })
                {
                    // a shortcut that does not navigate runs on every click
                    AppState.Main?.NavigationService?.NavigateToPageOrGroup(pageTag);
                }
            }
        }

        /// <summary>
        /// Does nothing until the app is initialized; after that it copies the navigation service's
        /// state into the controls.
        /// </summary>
        public void RefreshNavigationState()
        {
            if (!AppState.Main.IsInitialized)
                return;

            mainNavView.IsBackEnabled = AppState.Main.NavigationService.CanGoBack();
            titleBar.IsBackButtonVisible = AppState.Main.NavigationService.CanGoBack();

            string groupOrPageSelected = AppState.Main.NavigationService.GetCurrentGroupOrPageName();

            if (!string.IsNullOrEmpty(groupOrPageSelected))
            {
                if (groupOrPageSelected == "SettingsPage")
                {
                    // "SettingsPage" maps to the NavigationView's built-in settings item and not
                    // to a tagged item.
                    mainNavView.SelectedItem = mainNavView.SettingsItem;
                }
                else
                {
                    NavigationViewItem selectedItem = null;
                    // Searches the top-level menu items first, then the footer items; nested
                    // children are not searched, and no match sets the selection to null.
                    selectedItem = FindNavigationViewItem(mainNavView.MenuItems.OfType<NavigationViewItem>(), groupOrPageSelected) ??
                            FindNavigationViewItem(mainNavView.FooterMenuItems.OfType<NavigationViewItem>(), groupOrPageSelected);

                    mainNavView.SelectedItem = selectedItem;
                }
            }

            var pageName = AppState.Main.NavigationService.GetGroupCurrentPage("HomeGroup");
            if (!string.IsNullOrEmpty(pageName))
            {
                // For example, "ToolsPage" gives IsTransferWizardActive false and IsAtToolsPage
                // true, while any other Home page except ExtendedDisplayPage makes the wizard
                // active.
                AppState.Main.Core.IsTransferWizardActive = pageName != "ToolsPage" && pageName != "ExtendedDisplayPage"; // DO NOT USE localized messages!
                AppState.Main.ViewModel.ToolsViewModel.IsAtToolsPage = pageName == "ToolsPage";
            }
            
        }

        /// <summary>
        /// Returns the first item whose Tag string exactly matches the name (the match is
        /// case-sensitive), or null.
        /// </summary>
        private NavigationViewItem FindNavigationViewItem(IEnumerable<NavigationViewItem> menuItems, string pageOrGroupName)
        {
            foreach (var item in menuItems)
            {
                if (item.Tag != null && item.Tag.ToString() == pageOrGroupName)
                {
                    return item;
                }
            }
            return null;
        }

        public bool IsBackSupported => AppState.Main?.NavigationService?.CanGoBack()??false;

        private void mainNavView_BackRequested(NavigationView sender, NavigationViewBackRequestedEventArgs args)
        {
            // Offered only when RefreshNavigationState has enabled the back button from CanGoBack.
            AppState.Main?.NavigationService?.GoBack();
        }
    }
}
