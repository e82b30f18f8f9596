/*
 * A layout element that measures to the full available width and zero height.
 */
using Windows.Foundation;

using Microsoft.UI.Xaml;

namespace ThunderboltShare.Controls;

public sealed partial class WrapBreak : FrameworkElement
{
	protected override Size MeasureOverride(Size availableSize) =>
		new Size(availableSize.Width, 0);
}
