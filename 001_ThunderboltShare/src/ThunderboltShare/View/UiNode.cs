/*
 * A tri-state checkable tree node whose state flows down to all descendants and is summarized back
 * up into its ancestors. The m_IsUpdating flag on each node stops the two directions from feeding
 * back into each other while a change spreads.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.UI.Xaml.Media;

namespace ThunderboltShare.View;

public class UiNode : IUiNode
{
    private bool m_IsUpdating;

    public string Name { get; }

    public ImageSource? Icon { get; }

    public ObservableCollection<IUiNode> Children { get; } = [];

    public IUiNode? Parent { get; set; }

    public bool? IsChecked
    {
        get { return m_IsChecked; }
        set
        {
            if (m_IsChecked == value)
            {
                return;
            }

            // Callers can only set true or false; the indeterminate null is written straight to
            // the field by RecomputeParentCheckState.
            if (value == null)
            {
                value = false;
            }

            m_IsChecked = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));

            if (m_IsUpdating)
            {
                return;
            }
            m_IsUpdating = true;

            if (m_IsChecked != null)
            {
                foreach (var child in Children)
                {
                    child.IsChecked = m_IsChecked;
                }
            }

            // Each child's setter called back into this node and returned early on m_IsUpdating,
            // so only the chain above is recomputed, once, after all children are set.
            if (Parent is UiNode parentNode)
            {
                parentNode.RecomputeParentCheckState();
            }

            m_IsUpdating = false;
        }
    }

    private bool? m_IsChecked = false;

    private void RecomputeParentCheckState()
    {
        if (m_IsUpdating)
        {
            return;
        }
        m_IsUpdating = true;

        // All true gives true, all false gives false, and a mix gives null; a node with no
        // children counts as all true.
        var hasChecked = Children.All(c => c.IsChecked == true);
        var hasUnchecked = Children.All(c => c.IsChecked == false);
        this.m_IsChecked = hasChecked ? true : hasUnchecked ? false : null;

        // Notify that this item's state changed
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));

        if (Parent is UiNode parentNode)
        {
            parentNode.RecomputeParentCheckState();
        }

        m_IsUpdating = false;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
