/*
 * Hosts a tree view of core UI nodes and exposes the node behind the current selection; its view
 * model is created in the constructor, and a write-only flag can pull the control left to cancel a
 * margin.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Runtime.InteropServices.WindowsRuntime;
using ThunderboltShare.View;

namespace ThunderboltShare.Controls
{
    public sealed partial class CoreUiNodeTreeControl : UserControl
    {
        public CoreUiNodeTreeControlViewModel ViewModel { get; set; }

        public CoreUiNodeTreeControl()
        {
            // Assigned before InitializeComponent so the view model already exists when the markup
            // is loaded.
            ViewModel = new CoreUiNodeTreeControlViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Write-only: true sets a left margin of -30, and false resets all four sides to zero.
        /// </summary>
        public bool NoLeftMargin
        {
            set
            {
                if (value)
                {
                    Margin = new Thickness(-30, 0, 0, 0);
                }
                else
                {
                    Margin = new Thickness(0, 0, 0, 0);
                }
            }
        }

        public CoreUiNode GetSelectedNode()
        {
            // Returns null when nothing is selected or the selected item is not a
            // UiNodeToCoreNode.
            if (CoreUiNodeTreeView.SelectedItem is UiNodeToCoreNode selectedItem)
            {
                return selectedItem.CoreUiNode;
            }
            return null;
        }
    }
}
