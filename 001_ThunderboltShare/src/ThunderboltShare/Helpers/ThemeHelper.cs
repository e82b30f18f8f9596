using Microsoft.UI.Xaml;

namespace ThunderboltShare.Helpers;

// The theme of the app's windows (and of the dialogs shown on them)
public static class ThemeHelper
{
    private static ElementTheme m_RootTheme = ElementTheme.Default;

    public static ElementTheme RootTheme
    {
        get { return m_RootTheme; }
        set
        {
            m_RootTheme = value;
            foreach (Window window in WindowHelper.ActiveWindows)
            {
                if (window.Content is FrameworkElement rootElement)
                {
                    rootElement.RequestedTheme = value;
                }
            }
        }
    }
}
