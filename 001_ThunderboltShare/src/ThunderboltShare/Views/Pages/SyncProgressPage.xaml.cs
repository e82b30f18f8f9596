/*
 * Shows sync progress through a view model taken from app-wide state when the page is built, and
 * refuses back navigation. The cancel button asks for confirmation first, and only then tells the
 * controller to cancel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.WinUI.Controls;
using System;
using ThunderboltShare.ViewModel;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using Windows.Foundation.Collections;
using ThunderboltShare.View;
using Microsoft.UI.Xaml;

namespace ThunderboltShare.Views.Pages
{
    /// <summary>
    /// Simple progress page.
    /// </summary>
    public sealed partial class SyncProgressPage : BasePage, INavigationPage
    {
        #region Properties
        /// <summary>
        /// Not created here: the constructor fills it from the application-wide main view model.
        /// </summary>
        public CoreProgressViewModel ViewModel;
        public const string PageName = "SyncProgressPage";
        #endregion //Properties

        #region Constructors
        public SyncProgressPage()
        {
            this.InitializeComponent();

            // Probably not the ideal way to do this...
            ViewModel = AppState.Main.ViewModel.SyncProgressViewModel;
        }

        /// <summary>
        /// Both navigation members return false, so a back request is refused while this page is
        /// shown.
        /// </summary>
        bool INavigationPage.CanGoBack()
        {
            return false;
        }

        bool INavigationPage.GoBack()
        {
            return false;
        }

        /// <summary>
        /// Awaits a yes/no warning dialog; any answer other than Yes leaves the sync running
        /// untouched.
        /// </summary>
        private async void Cancel_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var result = await AppState.Main.MainWindow.ShowMessageBoxUID("CancelSyncMessage", DialogIcon.Warning, DialogButtons.Yes_No);
            if (result == DialogResult.Yes)
            {
                AppState.Main.Controller.CancelSync();
            }
        }
        #endregion //Constructors
    }

    
}
