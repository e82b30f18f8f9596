using Microsoft.UI.Xaml;

namespace ThunderboltShare.Helpers;

// Keeps the app's open windows, so that the element of a page can find its window
public static class WindowHelper
{
    public static List<Window> ActiveWindows { get; } = new List<Window>();

    public static void TrackWindow(Window window)
    {
        window.Closed += (sender, args) =>
        {
            ActiveWindows.Remove(window);
        };
        ActiveWindows.Add(window);
    }

    public static Window? GetWindowForElement(UIElement element)
    {
        if (element.XamlRoot != null)
        {
            foreach (Window window in ActiveWindows)
            {
                if (element.XamlRoot == window.Content.XamlRoot)
                {
                    return window;
                }
            }
        }
        return null;
    }
}
