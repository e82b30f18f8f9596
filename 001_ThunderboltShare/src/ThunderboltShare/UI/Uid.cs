using Microsoft.UI.Xaml.Markup;
using ThunderboltShare.View;

namespace ThunderboltShare.UI;

// {uid:Uid Key=ResourceName}: the localized string of a resource, where x:Uid has no property to set
[MarkupExtensionReturnType(ReturnType = typeof(string))]
public partial class Uid : MarkupExtension
{
    public string Key { get; set; } = "";

    protected override object ProvideValue()
    {
        return ResourceLoaderUtil.LoadString(Key);
    }
}
