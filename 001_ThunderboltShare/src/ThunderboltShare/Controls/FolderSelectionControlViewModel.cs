/*
 * Bindable view model for the folder selection control. It holds the chosen path, its localized
 * label and the layout settings. The toolkit generates a change notification for each marked
 * property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using ThunderboltShare.View;
using ThunderboltShareCore;

namespace ThunderboltShare.Controls;

[WinRT.GeneratedBindableCustomProperty]
public partial class FolderSelectionControlViewModel : ObservableObject
{
    [ObservableProperty]
    public partial string SelectedPathLabel { get; set; } = ResourceLoaderUtil.Localize("SelectFolder");
    [ObservableProperty]
    public partial string SelectedPath { get; set; } = "";

    [ObservableProperty]
    public partial Visibility LabelVisibility { get; set; } = Visibility.Visible;

    [ObservableProperty]
    public partial bool IsHighlighted { get; set; } = true;

    [ObservableProperty]
    public partial Thickness GridPadding { get; set; } = new Thickness(10);

    public Microsoft.UI.Xaml.Media.Brush? GridBackground
    {
        get
        {
            // Returns the theme's default card brush, but only while highlighted and when that
            // resource is found. Otherwise it returns null.
            if( IsHighlighted && Microsoft.UI.Xaml.Application.Current.Resources.TryGetValue("CardBackgroundFillColorDefaultBrush", out var resource))
                return resource as Microsoft.UI.Xaml.Media.Brush;

            return null;
        }
    }
}
