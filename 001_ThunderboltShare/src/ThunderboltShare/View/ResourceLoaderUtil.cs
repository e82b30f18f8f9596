/*
 * Static helpers that load localized strings from a default resource loader. There is a plain
 * variant, an exception-free variant and a brand-substituting variant, plus constants that name
 * resource keys.
 */
using Microsoft.Windows.ApplicationModel.Resources;

namespace ThunderboltShare.View;

public static class ResourceLoaderUtil
{
    public const string LicenseDescriptionWithFeatures = "LicenseDescriptionWithFeatures";
    public const string ItIsAFolder = "ItIsAFolder";

    /// <summary>
    /// This is the extension form, so "Key".Localize() equals LoadString("Key").
    /// </summary>
    public static string Localize(this string resourceID) => LoadString(resourceID);

    public static string LoadString(string resourceID)
    {
        var resourceLoader = new ResourceLoader();
        return resourceLoader.GetString(resourceID);
    }

    /// <summary>
    /// Null or empty lookups and any thrown exception all become an empty string.
    /// </summary>
    public static string TryLoadString(string resourceID)
    {
        var resourceLoader = new ResourceLoader();
        try
        {
            var result = resourceLoader.GetString(resourceID);
            if (string.IsNullOrEmpty(result))
            {
                result = "";
            }
            return result;
        }
        catch
        {
            return "";
        }
    }

    public static string LoadBrandedStringSubstitution(string resourceID)
    {
        return AppState.Main.Brand.BrandUid(resourceID);
    }
}
