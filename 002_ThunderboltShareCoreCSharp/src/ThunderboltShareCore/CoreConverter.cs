namespace ThunderboltShare;

public class CoreConverter
{
    private static readonly string[] s_ByteUnits = { "bytes", "KB", "MB", "GB", "TB", "PB" };

    // Three significant digits, like Explorer: "532 bytes", "1.50 MB", "15.0 GB", "150 GB"
    public static string FormatByteSize(long bytes)
    {
        // Negative values also take this branch and print as bytes.
        if (bytes < 1024)
        {
            return string.Format("{0} {1}", bytes, s_ByteUnits[0]);
        }

        double value = bytes;
        int unit = 0;
        // The loop stops at PB, so larger values stay in PB. For example, 1536 becomes 1.5 after
        // one step and prints as "1.50 KB".
        while (value >= 1024 && unit < s_ByteUnits.Length - 1)
        {
            value /= 1024;
            unit++;
        }

        string format = value < 10 ? "0.00" : (value < 100 ? "0.0" : "0");
        return string.Format("{0} {1}", value.ToString(format), s_ByteUnits[unit]);
    }

    public static string FormatNetworkSpeed(long bytesPerSecond)
    {
        return FormatByteSize(bytesPerSecond) + "/s";
    }
}
