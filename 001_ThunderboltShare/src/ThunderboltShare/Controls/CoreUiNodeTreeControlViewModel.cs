using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using ThunderboltShare.View;

namespace ThunderboltShare.Controls;

public partial class CoreUiNodeTreeControlViewModel : ObservableObject
{
    // the top nodes of the tree shown
    public ObservableCollection<IUiNode> Roots { get; } = new ObservableCollection<IUiNode>();
}
