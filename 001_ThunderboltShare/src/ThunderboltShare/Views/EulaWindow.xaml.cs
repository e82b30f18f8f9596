/*
 * Shows the EULA text, loaded from an embedded resource, and reports the user's choice through a
 * task that callers await via WaitForResultAsync. Agree resolves it true and Cancel resolves it
 * false, then each closes the window; closing by any other means resolves false.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.ApplicationModel.Resources;
using ThunderboltShare.View;
using WinUIEx;

namespace ThunderboltShare.Views;

public sealed partial class EulaWindow : WindowEx
{
    public ApplicationBrand Brand => AppState.Main.Brand;

    private TaskCompletionSource<bool>? _resultTcs;

    public EulaWindow()
    {
        this.InitializeComponent();

        // Load EULA text from embedded resource
        LoadEulaText();

        _resultTcs = new TaskCompletionSource<bool>();
        // TrySetResult is needed because Closed also fires after a button has already set the
        // result, and a second SetResult would throw.
        Closed += (sender, args) => _resultTcs.TrySetResult(false); // closing the window declines

        // Window setup
        Title = AppState.Main.Brand.Name;
        ExtendsContentIntoTitleBar = true;

        // Set icon
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets/PCSync.ico"));

        // Center on screen
        this.CenterOnScreen(1000, 700);
    }

    private void LoadEulaText()
    {
        try
        {
            EulaTextBlock.Text = Util.LoadEmbeddedText("ThunderboltShare.Assets.EULA.txt");
        }
        catch (Exception ex)
        {
            // The error message replaces the text, so the window still opens.
            EulaTextBlock.Text = $"Error loading EULA: {ex.Message}";
        }
    }

    /// <summary>
    /// Awaitable result of the dialog
    /// </summary>
    /// <returns>True if agreed, false if declined</returns>
    public Task<bool> WaitForResultAsync()
    {
        return _resultTcs!.Task;
    }

    private void AgreeButton_Click(object sender, RoutedEventArgs e)
    {
        // This runs before Close so that the Closed handler's false does not win.
        _resultTcs!.SetResult(true);
        Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        _resultTcs!.SetResult(false);
        Close();
    }
}
