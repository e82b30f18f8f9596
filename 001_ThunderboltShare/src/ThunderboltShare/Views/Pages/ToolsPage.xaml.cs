/*
 * Tool-launch page: in its constructor it takes its two view models from AppState.Main, and every
 * action goes through AppState.Main.Controller. On each Loaded event it starts the OBS plugin
 * server, but only if the controller reports it enabled. The button handlers and the Ctrl+T
 * accelerator each call one controller navigation method, apart from the extended display button,
 * which toggles display state. GetDescVisibility hides a description while OBS or extended display
 * is active.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Windowing;
using ThunderboltShare.ViewModel;
using ThunderboltShare.View;
using System.Text.Json;
using System.Text.Json.Nodes;
using WinRT.Interop;
using WinUIEx;
using Microsoft.Web.WebView2.Core;
using Microsoft.UI.Dispatching;
using ThunderboltShare.Controls;
using Windows.Graphics;

namespace ThunderboltShare.Views.Pages
{
    public sealed partial class ToolsPage : BasePage
    {
        /// <summary>
        /// Both view models are read from AppState.Main in the constructor rather than created by
        /// the page.
        /// </summary>
        public ToolsViewModel ViewModel;
        public ObsPluginServerViewModel ObsViewModel;

        public const string PageName = "ToolsPage";
        public ToolsPage()
        {
            this.InitializeComponent();
            this.ViewModel = AppState.Main.ViewModel.ToolsViewModel;
            this.ObsViewModel = AppState.Main.ViewModel.ObsPluginServerViewModel;
            Loaded += ToolsPage_Loaded;
            Unloaded += ToolsPage_Unloaded;
        }

        /// <summary>
        /// Loaded can fire again when the page is re-added to the visual tree, so this check and
        /// start run on every load.
        /// </summary>
        private void ToolsPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (AppState.Main.Controller.IsObsPluginServerEnabled())
            {
                AppState.Main.Controller.StartObsPluginServer();
            }
        }

        private void ToolsPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public Microsoft.UI.Xaml.Visibility GetDescVisibility(bool obsActive, bool extendedDisplay)
        {
            // Visible only when both flags are false; for example (false, false) gives Visible,
            // while (true, false) or (false, true) gives Collapsed.
            return obsActive || extendedDisplay ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
        }

        private void RemoteDesktopButton_Click(object sender, RoutedEventArgs e)
        {
            AppState.Main.Controller.NavigateRemoteDesktop();
        }

        private void SyncButton_Click(object sender, RoutedEventArgs e)
        {
            AppState.Main.Controller.NavigateSync();
        }

        private void DragDropButton_Click(object sender, RoutedEventArgs e)
        {
            AppState.Main.Controller.NavigateDragDrop();
        }

        private void TransferButton_Click(object sender, RoutedEventArgs e)
        {
            AppState.Main.Controller.NavigateTransfer();
        }

        private void CtrlTAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
        {
            // Marking the event handled stops the key press from also being processed by other
            // handlers.
            args.Handled = true;
            AppState.Main.Controller.NavigateDiagnostics();
        }

        /// <summary>
        /// The toggle's direction comes from the view model's flag rather than the button's own
        /// state, and turning it on always uses mirror mode.
        /// </summary>
        private void ExtendedDisplayButton_Click(object sender, RoutedEventArgs e)
        {
            // Check current state from view model
            if (ViewModel.IsExtendedDisplayActive)
            {
                // Toggle off
                AppState.Main.Controller.StopExtendedDisplay();
            }
            else
            {
                // Toggle on - use mirror mode by default
                AppState.Main.Controller.StartExtendedDisplay(CoreExtendedDisplayMonitorMode.Mirror);
            }
        }

        private void ExtendedDisplayConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            AppState.Main.Controller.NavigateExtendedDisplay();
        }
    }
}
