/*
 * Stateless static helpers: argument checks that throw, two-decimal currency rounding and
 * comparison, English plural and ordinal suffixes, opening a file in Notepad, reading embedded
 * text and drawing random 64-bit values.
 */
namespace ThunderboltShareCore
{

public static class Util
{

    public static void IfNullThrow(object? obj)
    {
        if (obj == null)
        {
            // Thrown with no parameter name, so the exception doesn't say which argument was null.
            throw new ArgumentNullException();
        }
    }

    public static void IfNullOrEmptyThrow(string? str)
    {
        if (string.IsNullOrEmpty(str))
        {
            // An empty string also raises ArgumentNullException here, not ArgumentException.
            throw new ArgumentNullException();
        }
    }

    public static bool CurrencyEqual(decimal a, decimal b)
    {
        // Both sides are rounded to cents first, so 1.004 and 0.996 both become 1.00 and compare
        // equal.
        a = Math.Round(a, 2, MidpointRounding.AwayFromZero);
        b = Math.Round(b, 2, MidpointRounding.AwayFromZero);

        if (Math.Abs(a - b) < 0.00001m)
        {
            return true;
        }
        return false;
    }

    public static decimal Round(decimal a)
    {
        return Math.Round(a, 2, MidpointRounding.AwayFromZero);
    }

    public static string GetPlurality(int val)
    {
        // Negative input wraps to a large unsigned value, so -1 also gets "s".
        return GetPlurality((uint)val);
    }

    public static string GetPlurality(uint val)
    {
        if (val > 1 || val == 0)
        {
            return "s";
        }
        return "";
    }

    public static string GetNumberOrdinal(uint num)
    {
        if (num == 0)
        {
            return "";
        }

        // Numbers ending in 11, 12 or 13 take "th" whatever their last digit: 112 % 100 = 12 gives
        // "th", while 122 reaches the switch and gives "nd".
        uint aux = num % 100;
        if ((aux >= 11) && (aux <= 13))
        {
            return "th";
        }

        switch (num % 10)
        {
            case 1: return "st";
            case 2: return "nd";
            case 3: return "rd";
            default: return "th";
        }
    }

    public static void OpenFileInNotepad(string filePath)
    {
        try
        {
            // The quotes keep a path with spaces as one argument; any failure to start the process
            // is swallowed.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "notepad.exe",
                Arguments = $"\"{filePath}\"",
                UseShellExecute = true
            });
        }
        catch (Exception)
        {
            // fail
        }
    }

    /// <summary>
    /// Loads text content from an embedded resource compiled into the executing assembly.
    /// </summary>
    /// <param name="resourceName">Fully qualified resource name</param>
    /// <returns>The text content of the embedded resource</returns>
    /// <exception cref="FileNotFoundException">If the embedded resource was not found</exception>
    public static string LoadEmbeddedText(string resourceName)
    {
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        using var stream = assembly.GetManifestResourceStream(resourceName);
        // The message lists every resource name in the assembly to help spot a mistyped name.
        if (stream == null)
        {
            var available = string.Join(", ", assembly.GetManifestResourceNames());
            throw new FileNotFoundException($"Embedded resource '{resourceName}' not found. Available: {available}");
        }
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }

    /*============================================
     * GenerateRandomUInt64
     *==========================================*/
    public static ulong GenerateRandomUInt64()
    {
        byte[] idBytes = new byte[8];
        // Eight cryptographic random bytes are read as one ulong in the machine's byte order.
        System.Security.Cryptography.RandomNumberGenerator.Fill(idBytes);
        return BitConverter.ToUInt64(idBytes, 0);
    }
}
}
