/*
 * Maps a license status to the text, page title, brush colour and icon glyph shown for licensing.
 * Each of the four methods makes the same three-way split: UNKNOWN reads as still checking,
 * NO_LICENSE as unlicensed, and every other status value as licensed. Because they share that
 * split, the summary, title, colour and glyph for a given status always fall into the same group.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;

namespace ThunderboltShare.View.Display;

public class LicensingDisplay
{
    public static string ShowLicensingSummary(LicenseStatus.LicenseStatusType licenseStatusType)
    {
        if (licenseStatusType == LicenseStatus.LicenseStatusType.UNKNOWN)
        {
            return ResourceLoaderUtil.Localize("Checking");
        }
        else if (licenseStatusType != LicenseStatus.LicenseStatusType.NO_LICENSE)
        {
            return ResourceLoaderUtil.Localize("Licensed");
        }
        else
        {
            return ResourceLoaderUtil.Localize("NotLicensed");
        }
    }

    public static string ShowLicensingPageTitle(LicenseStatus.LicenseStatusType licenseStatusType)
    {
        if (licenseStatusType == LicenseStatus.LicenseStatusType.UNKNOWN)
        {
            return ResourceLoaderUtil.Localize("LicensePageTitleChecking");
        }
        else if (licenseStatusType != LicenseStatus.LicenseStatusType.NO_LICENSE)
        {
            // The title reuses the same "Licensed" resource as the summary, while the other two
            // states have their own title keys.
            return ResourceLoaderUtil.Localize("Licensed");
        }
        else
        {
            return ResourceLoaderUtil.Localize("LicensePageTitleNotLicensed");
        }
    }

    public static SolidColorBrush ShowLicensingColor(LicenseStatus.LicenseStatusType licenseStatusType)
    {
        if (licenseStatusType == LicenseStatus.LicenseStatusType.UNKNOWN)
        {
            // A new brush is created on every call rather than shared between callers.
            return new SolidColorBrush(Colors.Gray);
        }
        else if (licenseStatusType != LicenseStatus.LicenseStatusType.NO_LICENSE)
        {
            return new SolidColorBrush(Colors.Green);
        }
        else
        {
            return new SolidColorBrush(Colors.Red);
        }
    }

    public static string ShowLicensingGlyph(LicenseStatus.LicenseStatusType licenseStatusType)
    {
        if (licenseStatusType == LicenseStatus.LicenseStatusType.UNKNOWN)
        {
            return "\uE9CE";
        }
        else if (licenseStatusType != LicenseStatus.LicenseStatusType.NO_LICENSE)
        {
            return "\uEC61";
        }
        else
        {
            return "\uEB90";
        }
    }
}
