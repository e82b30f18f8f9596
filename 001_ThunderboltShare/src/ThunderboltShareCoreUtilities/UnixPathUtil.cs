/*
 * Checks whether a string is an absolute Unix-style path with no empty, dot or dot-dot segments
 * and no trailing slash, returning false rather than throwing.
 */
namespace ThunderboltShareCore
{

public static class UnixPathUtil
{
    public static bool IsValidPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        // must be absolute
        if (!path.StartsWith("/"))
        {
            return false;
        }

        // prevent traversal & weird segments
        if (path.Contains("//")
            || path.Contains("/./")
            || path.Contains("/../")
            || path.EndsWith("/.")
            || path.EndsWith("/.."))
        {
            // For example "/a/../b" and "/a/.." are both rejected here.
            return false;
        }

        // disallow trailing slash (optional, but sane)
        if (path.EndsWith("/"))
        {
            return false;
        }

        return true;
    }
}
}
