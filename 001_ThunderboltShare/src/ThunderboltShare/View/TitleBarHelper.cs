/*
 * Colors a window's caption buttons to match a theme: white glyphs for Dark, and black for any
 * other value, including Default.
 */
namespace ThunderboltShare.View;

using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.UI;

class TitleBarHelper
{
    public static void ApplySystemThemeToCaptionButtons(Window window, ElementTheme currentTheme)
    {
        if (window.AppWindow is null)
        {
            return;
        }

        var color = currentTheme == ElementTheme.Dark ? Colors.White : Colors.Black;
        window.AppWindow.TitleBar.ButtonForegroundColor = color;
        window.AppWindow.TitleBar.ButtonHoverForegroundColor = color;

        // An alpha of 24 out of 255 gives a faint hover overlay in the same color as the glyphs.
        var hoverBackgroundColor = currentTheme == ElementTheme.Dark ? Color.FromArgb(24, 255, 255, 255) : Color.FromArgb(24, 0, 0, 0);
        window.AppWindow.TitleBar.ButtonHoverBackgroundColor = hoverBackgroundColor;
    }
}
