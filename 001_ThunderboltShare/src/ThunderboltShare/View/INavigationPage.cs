/*
 * Hooks a navigable page may override; the defaults allow entering and leaving, offer no back
 * navigation and permit the connection-lost display.
 */
using Microsoft.Windows.ApplicationModel.Resources;

namespace ThunderboltShare.View;

public interface INavigationPage
{
    public static virtual string PageName => "";

    public virtual bool OnEntering() => true;

    public virtual bool OnLeaving() => true;

    public virtual bool CanGoBack() => false;

    public virtual bool GoBack() => false;

    public virtual bool CanShowConnectionLost() => true;
}
