/*
 * Wraps a resource loader with one brand's display name and identifier, so UI text can swap an
 * app-name placeholder for that name or load brand-specific strings whose keys carry the brand ID
 * as a suffix.
 */
using Microsoft.Windows.ApplicationModel.Resources;

namespace ThunderboltShare.View;

public class ApplicationBrand
{
    ResourceLoader m_ResourceLoader;

    public ApplicationBrand(ResourceLoader resourceLoader, string brandNameUID, string brandID, bool isExpressBrand)
    {
        Util.IfNullThrow(resourceLoader);
        Util.IfNullOrEmptyThrow((string?)brandNameUID);
        Util.IfNullOrEmptyThrow((string?)brandID);

        m_ResourceLoader = resourceLoader;
        Name = resourceLoader.GetString(brandNameUID);
        BrandID = brandID;
        IsExpressBrand = isExpressBrand;
    }

    public virtual string Name { get; }

    public virtual string BrandID { get; }

    public virtual string Placeholder => "<appname>";

    public virtual bool IsExpressBrand { get; }

    public virtual string BrandText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        // Every occurrence is replaced, e.g. "Open <appname> now" with Name "Share" becomes "Open
        // Share now"; null and empty text come back unchanged.
        return text.Replace(Placeholder, Name);
    }

    public virtual string BrandUid(string uid)
    {
        var text = m_ResourceLoader.GetString(uid);
        return BrandText(text);
    }

    public virtual string LoadBrandedUid(string uid)
    {
        // With uid "Title" and BrandID "Pro" this loads key "Title_Pro"; the result gets no
        // placeholder substitution.
        var brandedUid = uid + "_" + BrandID;
        return m_ResourceLoader.GetString(brandedUid);
    }

    public virtual string LoadUid(string uid) => m_ResourceLoader.GetString(uid);
}
