/*
 * Shows modal dialogs and drives taskbar progress for any window that derives from this class.
 * ShowMessageBoxForCoreResult picks an icon and a resource key, and ShowMessageBoxUID looks up
 * that key's text and title. ShowMessageBox then builds a ContentDialog with an emoji icon and
 * localized buttons, and turns the button pressed into a DialogResult. ShowContentDialog follows
 * the same show-and-map path but hosts a caller-supplied UserControl instead of text. Both dialog
 * paths return DialogResult.Error instead of showing anything if another ContentDialog is already
 * open, and the taskbar helpers hand this window to TaskbarProgress.
 */
using Microsoft.UI;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.ApplicationModel.Resources;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Windows.UI;
using Windows.UI.WindowManagement;
using WinRT.Interop;
using WinUIEx;
using DataPackage = Windows.ApplicationModel.DataTransfer.DataPackage;
using System.Diagnostics.Eventing.Reader;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.View
{
    /// <summary>
    /// Dialogs are anchored to this window's content, so the window must have its Content set
    /// before any dialog method is called.
    /// </summary>
    public class BaseWindow : WindowEx
    {
        /// <summary>
        /// Any CoreResult not listed below keeps the Error icon set here. The resource key is
        /// "CoreResult" plus the enum name, so CoreResult.NotFound gives "CoreResultNotFound", and
        /// its message comes from "CoreResultNotFound_Text" with a Warning icon.
        /// </summary>
        public async Task<DialogResult> ShowMessageBoxForCoreResult(CoreResult coreResult)
        {
            var dialogIcon = DialogIcon.Error;
            switch (coreResult)
            {
                case CoreResult.Failure:
                    dialogIcon = DialogIcon.Error;
                    break;
                case CoreResult.NotFound:
                case CoreResult.NotSupported:
                case CoreResult.DeviceNotConnected:
                    dialogIcon = DialogIcon.Warning;
                    break;
                case CoreResult.Success:
                    dialogIcon = DialogIcon.Info;
                    break;
            }
            return await ShowMessageBoxUID("CoreResult"+ coreResult.ToString(), dialogIcon, DialogButtons.Ok);
		}

		// Messagebox
		// Example: await ShowMessageBoxUID("[dialogname]", DialogIcon.Warning, DialogButtons.Yes_No)
		// Reads [dialogname]_Text += "..." and [dialogname]_Title += "..." from .resw files
		public async Task<DialogResult> ShowMessageBoxUID(string messageUID, DialogIcon icon = DialogIcon.Warning, DialogButtons buttons = DialogButtons.Ok)
        {
            // Text and title are looked up in separate try blocks, so a missing or failing text
            // key still lets the title load, and the reverse.
            var resourceLoader = new ResourceLoader();
            var text = "";
            var title = "";

            try
            {
                text = resourceLoader.GetString(messageUID + "_Text");
                // Whitespace-only resources count as missing and become "", which lets
                // ShowMessageBox swap in a generic title.
                if(string.IsNullOrWhiteSpace(text))
                {
                    text = "";
                }
            }
            catch
            {
                text = "";
            }
            try
            {
                title = resourceLoader.GetString(messageUID + "_Title");
                if (string.IsNullOrWhiteSpace(title))
                {
                    title = "";
                }
            }
            catch
            {
                title = "";
            }
            ThunderboltShareCore.LogInfo("ShowMessageBoxUID called: "+ messageUID);
            return await ShowMessageBox(text, title, icon, buttons);
		}

        /// <summary>
        /// Builds the fallback title used when a message box has none. The key is the icon name
        /// plus "_Title", so DialogIcon.Warning reads "Warning_Title". If that key is blank or
        /// throws, the brand name is used instead.
        /// </summary>
        private string LoadGenericTitle(DialogIcon icon)
        {
            var title = AppState.Main.Brand.Name;
            var resourceLoader = new ResourceLoader();
            try
            {
                title = resourceLoader.GetString(icon.ToString() + "_Title");
                if (string.IsNullOrWhiteSpace(title))
                {
                    title = AppState.Main.Brand.Name;
                }
            }
            catch
            {
                title = AppState.Main.Brand.Name;
            }
            return title; 
		}

        // shows a program messagebox
        // Example: await ShowMessageBox("Do you want to install the update?", "", DialogIcon.Warning, DialogButtons.Yes_No)
        public async Task<DialogResult> ShowMessageBox(string text, string title, DialogIcon icon = DialogIcon.Warning, DialogButtons buttons = DialogButtons.Ok)
        {
            try
            {
                // A blank title, including one set to "" by ShowMessageBoxUID, is replaced by the
                // icon-specific generic title.
                if(string.IsNullOrWhiteSpace(title))
                {
                    title = LoadGenericTitle(icon);
                }

                var iconString = "";

                // An icon value not handled here leaves iconString empty, so the first TextBlock
                // shows nothing and only the message remains.
                switch (icon)
                {
                    case DialogIcon.Info:
                        iconString = "ℹ️";
                        break;
                    case DialogIcon.Warning:
                        iconString = "⚠️";
                        break;
                    case DialogIcon.Error:
                        iconString = "❌";
                        break;
                }

                var primaryButtonText = "";
                var secondaryButtonText = "";
                var resourceLoader = new ResourceLoader();

                // Button labels come from the "Ok", "Cancel", "Yes" and "No" resources. For
                // DialogButtons.Ok the secondary text stays empty, so the dialog shows only the
                // primary button.
                switch (buttons)
                {
                    case DialogButtons.Ok:
                        primaryButtonText = resourceLoader.GetString("Ok");
                        break;
                    case DialogButtons.OK_Cancel:
                        primaryButtonText = resourceLoader.GetString("Ok");
                        secondaryButtonText = resourceLoader.GetString("Cancel");
                        break;
                    case DialogButtons.Yes_No:
                        primaryButtonText = resourceLoader.GetString("Yes");
                        secondaryButtonText = resourceLoader.GetString("No");
                        break;
                }

                var stackPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Padding = new Thickness(0, 10, 0, 10),
                    Spacing = 10,
                    Children =
                    {
                        new TextBlock
                        {
                            // The emoji is drawn at font size 24, next to the message and centred
                            // vertically with it.
                            Text = iconString,
                            FontSize = 24,
                            VerticalAlignment = VerticalAlignment.Center
                        },
                        new TextBlock
                        {
                            Text = text,
                            VerticalAlignment = VerticalAlignment.Center,
                            TextWrapping = TextWrapping.WrapWholeWords,
                            MaxWidth = 420*1.25,
                            MinWidth = 300
                        }
                    }
                };


                // ContentDialog in WinUI 3 must be given a XamlRoot, taken here from this window's
                // Content. The theme is copied from ThemeHelper.RootTheme so the dialog matches
                // the app theme.
                var dialog = new ContentDialog
                {
                    Title = title,
                    Content = stackPanel,
                    PrimaryButtonText = primaryButtonText,
                    SecondaryButtonText = secondaryButtonText,
                    XamlRoot = this.Content.XamlRoot,
                    RequestedTheme = Helpers.ThemeHelper.RootTheme
                };
                // The shared "DefaultContentDialogStyle" app resource is applied. The as-cast
                // leaves Style null if that resource is not a Style.
                dialog.Style = Microsoft.UI.Xaml.Application.Current.Resources["DefaultContentDialogStyle"] as Microsoft.UI.Xaml.Style;
                ContentDialogResult contentDialogResult;
                try
                {
                    ThunderboltShareCore.LogInfo("Showing Messagebox: '" + text+"'");
                    // ShowAsync completes only after the dialog closes, and only then is the
                    // window brought to the front.
                    contentDialogResult = await dialog.ShowAsync();
                    BringToFront();
                }
                catch (Exception ex) when (ex.Message.Contains("Only a single ContentDialog"))
                {
                    ThunderboltShareCore.LogError("Failed to show Messagebox: '" + text + "', an existing ContentDialog is already visible");
                    return DialogResult.Error;
                }


                {
                    // Pressing Primary maps to Ok, Ok or Yes for the three button sets, and any
                    // other close maps to Ok, Cancel or No. With DialogButtons.Ok every way of
                    // closing yields Ok, so callers cannot tell a dismissal apart.
                    var dialogResult = DialogResult.Ok;

                    if (contentDialogResult == ContentDialogResult.Primary)
                    {
                        switch (buttons)
                        {
                            case DialogButtons.Ok:
                                dialogResult = DialogResult.Ok;
                                break;
                            case DialogButtons.OK_Cancel:
                                dialogResult = DialogResult.Ok;
                                break;
                            case DialogButtons.Yes_No:
                                dialogResult = DialogResult.Yes;
                                break;
                        }
                    }
                    // Secondary, or None when the box is dismissed (Escape)
                    if (contentDialogResult != ContentDialogResult.Primary)
                    {
                        switch (buttons)
                        {
                            case DialogButtons.Ok:
                                dialogResult = DialogResult.Ok;
                                break;
                            case DialogButtons.OK_Cancel:
                                dialogResult = DialogResult.Cancel;
                                break;
                            case DialogButtons.Yes_No:
                                dialogResult = DialogResult.No;
                                break;
                        }
                    }
                    return dialogResult;
                }
            }
            catch(Exception ex)
            {
                // A bare throw rethrows with the original stack trace, so callers see the same
                // exception as they would without the outer try.
                throw;
            }
        }
        /// <summary>
        /// Works like ShowMessageBox but hosts any UserControl as content. A blank title falls back
        /// straight to the brand name, not to the icon-based generic title.
        /// </summary>
        public async Task<DialogResult> ShowContentDialog(UserControl userControl, string title, DialogButtons buttons = DialogButtons.Ok)
		{
			Util.IfNullThrow(userControl);

			if (string.IsNullOrWhiteSpace(title))
			{
				title = AppState.Main.Brand.Name;
			}

			var primaryButtonText = "";
			var secondaryButtonText = "";
			var resourceLoader = new ResourceLoader();

			switch (buttons)
			{
				case DialogButtons.Ok:
					primaryButtonText = resourceLoader.GetString("Ok");
					break;
				case DialogButtons.OK_Cancel:
					primaryButtonText = resourceLoader.GetString("Ok");
					secondaryButtonText = resourceLoader.GetString("Cancel");
					break;
				case DialogButtons.Yes_No:
					primaryButtonText = resourceLoader.GetString("Yes");
					secondaryButtonText = resourceLoader.GetString("No");
					break;
			}

			// The control is placed directly as the dialog content, with the same XamlRoot and
			// theme rules as the message box.
			var dialog = new ContentDialog
			{
				Title = title,
				Content = userControl,
				PrimaryButtonText = primaryButtonText,
				SecondaryButtonText = secondaryButtonText,
				XamlRoot = this.Content.XamlRoot,
				RequestedTheme = Helpers.ThemeHelper.RootTheme
			};
			// A control implementing IDialogUserControl is given the dialog before the style is
			// applied and before it is shown. Any other control is simply hosted as plain content.
			if(userControl is IDialogUserControl dialogUserControl)
			{
                dialogUserControl.InitializeDialog(dialog);
            }
			dialog.Style = Microsoft.UI.Xaml.Application.Current.Resources["DefaultContentDialogStyle"] as Microsoft.UI.Xaml.Style;

			ContentDialogResult result;
			try
			{
				ThunderboltShareCore.LogInfo("Showing ContentDialog '"+ title + "'");
				// This call awaits until the dialog closes, whether by a button or by being
				// dismissed.
				result = await dialog.ShowAsync();
				BringToFront();
			}
			catch (Exception ex) when (ex.Message.Contains("Only a single ContentDialog"))
			{
				ThunderboltShareCore.LogError("Failed to show ContentDialog '" + title + "', an existing ContentDialog is already visible");
				return DialogResult.Error;
			}


			{
				// The button-to-result mapping is the same as in ShowMessageBox. For example,
				// closing an OK_Cancel dialog by its secondary button gives Cancel.
				var dialogResult = DialogResult.Ok;

				if (result == ContentDialogResult.Primary)
				{
					switch (buttons)
					{
						case DialogButtons.Ok:
							dialogResult = DialogResult.Ok;
							break;
						case DialogButtons.OK_Cancel:
							dialogResult = DialogResult.Ok;
							break;
						case DialogButtons.Yes_No:
							dialogResult = DialogResult.Yes;
							break;
					}
				}
				// Secondary, or None when the dialog is dismissed (Escape)
				if (result != ContentDialogResult.Primary)
				{
					switch (buttons)
					{
						case DialogButtons.Ok:
							dialogResult = DialogResult.Ok;
							break;
						case DialogButtons.OK_Cancel:
							dialogResult = DialogResult.Cancel;
							break;
						case DialogButtons.Yes_No:
							dialogResult = DialogResult.No;
							break;
					}
				}
				return dialogResult;
			}
		}

		/// <summary>
		/// false maps to Collapsed rather than Hidden, so a hidden element also takes up no layout
		/// space.
		/// </summary>
		public Visibility BoolToVisibility(bool value) => (value ? Visibility.Visible : Visibility.Collapsed);

        /// <summary>
        /// Each taskbar helper passes this window and its arguments to the matching TaskbarProgress
        /// method.
        /// </summary>
        public void SetTaskbarProgressState(TaskbarProgress.TBPFLAG state)
        {
            TaskbarProgress.SetState(this, state);
        }

        /// <summary>
        /// completed and total are passed through unchanged, with no checks here that total is
        /// non-zero or at least completed.
        /// </summary>
        public void SetTaskbarProgressValue(ulong completed, ulong total)
        {
            TaskbarProgress.SetValue(this, completed, total);
        }

        public void ClearTaskbarProgress()
        {
            TaskbarProgress.Clear(this);
        }
    }
}
