namespace ThunderboltShareCore
{

public static class PathUtil
{
    /// <summary>
    /// Returns a new array on each call: the OS set first, then the extra separators and wildcards.
    /// A character may appear twice, which does not matter for IndexOfAny.
    /// </summary>
    public static char[] GetInvalidPathChars()
    {
        // get the invalid path characters from the Path class
        char[] invalidPath = Path.GetInvalidPathChars();

        // fix constructed paths being treated as invalid
        char[] fixInvalidPathChars = ['/', '*', '?', '\"'];

        // merge the arrays
        char[] result = new char[invalidPath.Length + fixInvalidPathChars.Length];
        invalidPath.CopyTo(result, 0);
        fixInvalidPathChars.CopyTo(result, invalidPath.Length);

        return result;
    }

    public static char[] GetInvalidPathAndUrlChars()
    {
        // get the invalid path characters from the Path class
        char[] invalidPath = Path.GetInvalidPathChars();

        // invalid URL characters
        char[] invalidUrl = [];

        // merge the arrays
        char[] result = new char[invalidPath.Length + invalidUrl.Length];
        invalidPath.CopyTo(result, 0);
        invalidUrl.CopyTo(result, invalidPath.Length);

        return result;
    }

    public static char[] GetInvalidFileNameChars()
    {
        // get the invalid path characters from the Path class
        char[] invalidFileName = Path.GetInvalidFileNameChars();

        // this hack fixes the fact that on Windows the slash is valid in a file name, but isn't allowed by the OS
        char[] invalidFileNameHack = ['/', '*', '?', '\"', '\\'];

        // merge the arrays
        char[] result = new char[invalidFileName.Length + invalidFileNameHack.Length];
        invalidFileName.CopyTo(result, 0);
        invalidFileNameHack.CopyTo(result, invalidFileName.Length);
        return result;
    }

    /// <summary>
    /// Splits on the last '/' or '\\', so both separator styles work. For example, "a/b\\c.txt"
    /// gives "c.txt", a trailing separator gives "", and null or whitespace gives "".
    /// </summary>
    public static string GetFileName(string path)
    {
        if (String.IsNullOrWhiteSpace(path))
        {
            return "";
        }
        char delimiter = '/';
        char delimiterHack = '\\';
        int delimiterIndex = path.LastIndexOfAny(new char[] { delimiter, delimiterHack });
        if (delimiterIndex == -1)
        {
            return path;
        }
        return path.Substring(delimiterIndex + 1);
    }

    /// <summary>
    /// "a/b/c.txt" gives "a/b", "/x" gives "", and a path with no separator gives "".
    /// </summary>
    public static string GetDirectoryName(string path)
    {
        if (String.IsNullOrWhiteSpace(path))
        {
            return "";
        }
        char delimiter = '/';
        char delimiterHack = '\\';
        int delimiterIndex = path.LastIndexOfAny(new char[] { delimiter, delimiterHack });
        if (delimiterIndex == -1)
        {
            return "";
        }
        return path.Substring(0, delimiterIndex);
    }

    /// <summary>
    /// Only a trailing backslash counts as already terminated. Null becomes "\\".
    /// </summary>
    public static string AppendWack(string path)
    {
        if (path == null)
        {
            path = "";
        }

        if (path.EndsWith("\\") == false)
        {
            path += "\\";
        }
        return path;
    }

    /// <summary>
    /// Null, whitespace, OS-invalid characters, separators, drive or pipe characters, any "..", a
    /// trailing dot and more than 250 characters are all rejected.
    /// </summary>
    public static bool IsValidFileName(string fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            return false;
        }

        char[] invalidChars = GetInvalidFileNameChars();
        if (fileName.IndexOfAny(invalidChars) != -1)
        {
            return false;
        }

        // Check for relative path traversal
        if (fileName.Contains("..")
            || fileName.Contains(@"\")
            || fileName.Contains("/")
            || fileName.Contains(":")
            || fileName.Contains("|"))
        {
            return false;
        }

        if (fileName.EndsWith("."))
        {
            return false;
        }

        if (fileName.Length > 250)
        {
            return false;
        }

        return true;
    }
}
}
