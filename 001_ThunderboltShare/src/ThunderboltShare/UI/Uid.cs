using Microsoft.UI.Xaml.Markup;
using ThunderboltShare.View;

namespace ThunderboltShare.UI;

// {uid:Uid Key=...}: the localized string named by Key, where x:Uid has no property to set
[MarkupExtensionReturnType(ReturnType = typeof(string))]
public partial class Uid : MarkupExtension
{
    public string Key { get; set; } = "";

    protected override object ProvideValue()
    {
        return ResourceLoaderUtil.LoadString(Key);
    }
}
