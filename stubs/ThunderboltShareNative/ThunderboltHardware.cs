// Stand-in for the Thunderbolt hardware the native engine reads: the controllers, and the licence that a
// Thunderbolt device, a firmware bit or the system carries. The hardware that licenses a computer is not here,
// so this stand-in never finds a licence, and nothing (setting, key, date or the other computer) changes that.
using ThunderboltShare;

namespace ThunderboltShareNative
{
    internal static class ThunderboltHardware
    {
        // Linux lists Thunderbolt domains and devices in sysfs; the Windows driver query is not rebuilt
        public static List<string> FindControllers()
        {
            var controllers = new List<string>();
            const string sysfs = "/sys/bus/thunderbolt/devices";
            if (Directory.Exists(sysfs))
            {
                foreach (string device in Directory.GetFileSystemEntries(sysfs))
                {
                    string name = Path.GetFileName(device);
                    if (name.StartsWith("domain"))
                    {
                        controllers.Add(name);
                    }
                }
            }
            return controllers;
        }

        public static LicenseStatus CheckLicense()
        {
            return new LicenseStatus(false, LicenseStatus.LicenseStatusType.NotLicensed, LicenseStatus.LicenseFeatures.None,
                "No Thunderbolt Share licence was found on this computer.", "");
        }
    }
}
