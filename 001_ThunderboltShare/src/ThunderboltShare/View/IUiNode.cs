/*
 * A tree node for the UI with a name, an icon, child nodes, a settable parent link and a nullable
 * check state, and it raises property-change notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace ThunderboltShare.View;

public interface IUiNode : INotifyPropertyChanged
{
    string Name { get; }
    ImageSource Icon { get; }
    System.Collections.ObjectModel.ObservableCollection<IUiNode> Children { get; }
    IUiNode Parent { set; get; }
    bool? IsChecked { set; get; }
}
