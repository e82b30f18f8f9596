/*
 * Tree node that exposes a CoreUiNode's name, icon and check state to the UI, keeping no check
 * state of its own. Setting IsChecked writes only the wrapped node. It then raises PropertyChanged
 * on this node, every descendant and every ancestor, so bindings re-read their values from each
 * CoreUiNode.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.UI.Xaml.Media;

namespace ThunderboltShare.View;

public class UiNodeToCoreNode : IUiNode
{
    public string Name => CoreUiNode.Name;

    /// <summary>
    /// The icon is converted on every read; IconConverter.Main caches by handle, so repeated reads
    /// reuse the same image.
    /// </summary>
    public ImageSource? Icon => IconConverter.Main.ConvertIcon(CoreUiNode.Icon);

    public ObservableCollection<IUiNode> Children { get; } = [];

    public IUiNode? Parent { get; set; }

    /// <summary>
    /// This must be assigned before Name, Icon or IsChecked is read.
    /// </summary>
    public CoreUiNode CoreUiNode { get; set; }

    public bool? IsChecked
    {
        get { return CoreUiNode.IsChecked; }
        set
        {
            if (CoreUiNode.IsChecked == value)
            {
                return;
            }

            // Null becomes false, so a user click never stores the indeterminate state.
            if (value == null)
            {
                value = false;
            }

            CoreUiNode.IsChecked = value;
            ProcessIsCheckedUpdated();

            if (Parent is UiNodeToCoreNode parentNode)
            {
                parentNode.RecomputeParentCheckState();
            }
        }
    }

    private void RecomputeParentCheckState()
    {
        // Notify that this item's state changed
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));

        if (Parent is UiNodeToCoreNode parentNode)
        {
            parentNode.RecomputeParentCheckState();
        }
    }

    private void ProcessIsCheckedUpdated()
    {
        // Notify that this item's state changed
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));

        // Update children
        foreach (var child in Children)
        {
            var uiChild = child as UiNodeToCoreNode;
            uiChild?.ProcessIsCheckedUpdated();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
