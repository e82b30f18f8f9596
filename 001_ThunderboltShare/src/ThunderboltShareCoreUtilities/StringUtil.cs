/*
 * Null-tolerant string helpers: most return an empty string for null or empty input instead of
 * throwing, and split text at the first or last occurrence of a character. Sanitize with a length
 * limit validates the limit first and then delegates to Truncate, so both share the same cut rule.
 */
using System.Text;

namespace ThunderboltShareCore
{

public static class StringUtil
{
    /// <summary>
    /// Ordinal comparison ignores culture, and two nulls compare equal.
    /// </summary>
    public static bool EqualsCI(string str1, string str2)
    {
        return String.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
    }

    public static bool Equals(string str1, string str2)
    {
        return String.Equals(str1, str2, StringComparison.Ordinal);
    }

    /// <summary>
    /// "a/b/c" gives "c"; a trailing slash, as in "a/", gives ""; text without a slash comes back
    /// whole.
    /// </summary>
    public static string GetStringAfterLastSlash(string str)
    {
        if (String.IsNullOrEmpty(str))
        {
            return "";
        }

        int pos = str.LastIndexOf("/");
        if (pos != -1)
        {
            return str.Substring(pos + 1);
        }
        else
        {
            return str;
        }
    }

    /// <summary>
    /// Same rule for backslashes: "dir\file.txt" gives "file.txt".
    /// </summary>
    public static string GetStringAfterLastWack(string str)
    {
        if (String.IsNullOrEmpty(str))
        {
            return "";
        }

        int pos = str.LastIndexOf("\\");
        if (pos != -1)
        {
            return str.Substring(pos + 1);
        }
        else
        {
            return str;
        }
    }

    /// <summary>
    /// "key=value" with '=' gives "key"; with no match the whole string is returned.
    /// </summary>
    public static string GetStringBeforeFirstChar(string str, char c)
    {
        if (String.IsNullOrEmpty(str))
        {
            return "";
        }

        int pos = str.IndexOf(c);
        if (pos != -1)
        {
            return str.Substring(0, pos);
        }
        else
        {
            return str;
        }
    }

    /// <summary>
    /// "a.b.c" with '.' gives "a.b".
    /// </summary>
    public static string GetStringBeforeLastChar(string str, char c)
    {
        if (String.IsNullOrEmpty(str))
        {
            return "";
        }

        int pos = str.LastIndexOf(c);
        if (pos != -1)
        {
            return str.Substring(0, pos);
        }
        else
        {
            return str;
        }
    }

    /// <summary>
    /// "a.b.c" with '.' gives "c".
    /// </summary>
    public static string GetStringAfterLastChar(string str, char c)
    {
        if (String.IsNullOrEmpty(str))
        {
            return "";
        }

        int pos = str.LastIndexOf(c);
        if (pos != -1)
        {
            return str.Substring(pos + 1);
        }
        else
        {
            return str;
        }
    }

    public static string GetNonNull(this string str)
    {
        if (str is null)
        {
            str = "";
        }
        return str;
    }

    /// <summary>
    /// Only null or all-whitespace input collapses to ""; other text keeps its leading and trailing
    /// spaces.
    /// </summary>
    public static string Sanitize(string str)
    {
        if (String.IsNullOrWhiteSpace(str))
        {
            return "";
        }
        else
        {
            return str;
        }
    }

    public static string Sanitize(string str, int maxLen)
    {
        // The limit is checked before the input, so a negative limit throws even for null input.
        if (maxLen < 0)
        {
            throw new InvalidArgumentException(nameof(maxLen));
        }

        if (String.IsNullOrWhiteSpace(str))
        {
            return "";
        }
        else
        {
            // No trimming happens first: ("  hello", 3) gives "  h".
            return str.Truncate(maxLen);
        }
    }

    public static string ConcatStringList(List<string> strs, string separator = ", ")
    {
        Util.IfNullThrow(separator);

        StringBuilder concatBuilder = new StringBuilder();

        if (strs != null)
        {
            foreach (string val in strs)
            {
                // A separator is added only once something has been written, so leading empty or
                // null items add none: ["", "a", null, "b"] gives "a, , b".
                if (concatBuilder.Length > 0)
                {
                    concatBuilder.Append(separator);
                }
                if (val != null)
                {
                    concatBuilder.Append(val);
                }
            }
        }
        return concatBuilder.ToString();
    }

    public static string Truncate(this string value, int maxLength)
    {
        if (String.IsNullOrEmpty(value))
        {
            return "";
        }

        // ("hello", 3) gives "hel"; a negative maxLength on a non-empty string makes Substring
        // throw.
        return value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }

    public static List<string> Clone(this List<string> list)
    {
        // Null input gives an empty list; the copy is shallow, but strings are immutable.
        List<string> newList = new List<string>();
        if (list != null)
        {
            newList.AddRange(list);
        }
        return newList;
    }

    public static string GetAlphaNumericDisplayString(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return "";
        }

        StringBuilder sb = new StringBuilder();
        // Length is preserved because each non-letter or non-digit becomes one space: "a-b_1"
        // gives "a b 1".
        foreach (char c in value)
        {
            if (Char.IsLetterOrDigit(c))
            {
                sb.Append(c);
            }
            else
            {
                sb.Append(" ");
            }
        }

        return sb.ToString();
    }

    public static bool IsBasicLetter(char c)
    {
        // Only ASCII letters count, so 'é' is false.
        if ((c >= 'a' && c <= 'z') ||
            (c >= 'A' && c <= 'Z'))
        {
            return true;
        }

        return false;
    }

    public static bool IsBasicLetterOrDigit(char c)
    {
        if ((c >= 'a' && c <= 'z') ||
            (c >= 'A' && c <= 'Z') ||
            (Char.IsDigit(c)))
        {
            return true;
        }

        return false;
    }

    public static string CapitalizeFirstCharacter(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            // Unlike the other helpers, null is returned as null, not "".
            return s;
        }
        return Char.ToUpper(s[0]) + s.Substring(1);
    }
}
}
