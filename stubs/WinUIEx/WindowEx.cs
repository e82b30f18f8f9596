// Stand-in for the WinUIEx library (not served by the package registry): the members of WindowEx and
// WindowExtensions that the app calls, done through WinUI's own AppWindow, OverlappedPresenter and ContentDialog.
using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Graphics;

namespace WinUIEx;

public enum WindowState
{
    Normal,
    Minimized,
    Maximized
}

public class WindowEx : Window
{
    public WindowState WindowState
    {
        get
        {
            return (AppWindow.Presenter as OverlappedPresenter)?.State switch
            {
                OverlappedPresenterState.Minimized => WindowState.Minimized,
                OverlappedPresenterState.Maximized => WindowState.Maximized,
                _ => WindowState.Normal
            };
        }
        set
        {
            switch (value)
            {
                case WindowState.Minimized:
                    this.Minimize();
                    break;
                case WindowState.Maximized:
                    (AppWindow.Presenter as OverlappedPresenter)?.Maximize();
                    break;
                default:
                    this.Restore();
                    break;
            }
        }
    }

    /// <summary>
    /// This stub always returns true after showing the window and raising it in z-order, whereas
    /// WinUIEx's BringToFront reports whether Windows brought the window to the foreground.
    /// </summary>
    public bool BringToFront()
    {
        AppWindow.Show(true);
        AppWindow.MoveInZOrderAtTop();
        return true;
    }

    public async Task ShowMessageDialogAsync(string content, string title = "")
    {
        var dialog = new ContentDialog
        {
            Title = title,
            Content = content,
            CloseButtonText = "OK",
            XamlRoot = Content.XamlRoot
        };
        await dialog.ShowAsync();
    }
}

public static class WindowExtensions
{
    [DllImport("user32.dll")]
    private static extern uint GetDpiForWindow(nint hwnd);

    public static nint GetWindowHandle(this Window window)
    {
        return WinRT.Interop.WindowNative.GetWindowHandle(window);
    }

    // width and height in device-independent pixels; the current size when not given
    public static void CenterOnScreen(this Window window, double? width = null, double? height = null)
    {
        AppWindow appWindow = window.AppWindow;
        // A window at 144 DPI gives scale 1.5, so a width of 800 becomes 1200 physical pixels
        // before centring in the work area of the nearest display.
        double scale = GetDpiForWindow(window.GetWindowHandle()) / 96.0;
        int pixelWidth = width.HasValue ? (int)(width.Value * scale) : appWindow.Size.Width;
        int pixelHeight = height.HasValue ? (int)(height.Value * scale) : appWindow.Size.Height;
        RectInt32 workArea = DisplayArea.GetFromWindowId(appWindow.Id, DisplayAreaFallback.Nearest).WorkArea;
        appWindow.MoveAndResize(new RectInt32(workArea.X + (workArea.Width - pixelWidth) / 2, workArea.Y + (workArea.Height - pixelHeight) / 2, pixelWidth, pixelHeight));
    }

    public static void Minimize(this Window window)
    {
        (window.AppWindow.Presenter as OverlappedPresenter)?.Minimize();
    }

    public static void Restore(this Window window)
    {
        (window.AppWindow.Presenter as OverlappedPresenter)?.Restore();
    }

    public static void Hide(this Window window)
    {
        window.AppWindow.Hide();
    }
}
