using System;
using System.Collections.Generic;
using System.Text;

namespace Misc
{
    /// <summary>
    /// Wildcard matcher for paths. '*' matches any run of characters, '$' matches any run that does
    /// not cross a '\', and '^' makes the next '*', '$' or '^' literal. Every other character
    /// matches itself.
    /// </summary>
    public class StringPattern
    {
        /// <summary>
        /// A '^' must be followed by '*', '$' or '^', so a trailing '^' is invalid. Null is invalid
        /// and empty is valid. For example, "a^*" is valid, but "a^b" and "a^" are not.
        /// </summary>
        public static bool IsValidPattern(string Pattern)
        {
            if (null == Pattern)
            {
                return false;
            }

            // must have something to check escape characters so two
            // character ahead check does not fail
            for (int i = 0; i < Pattern.Length; i++)
            {
                if (Pattern[i] == '^')
                {
                    // check last character
                    if (i + 1 == Pattern.Length)
                    {
                        return false;
                    }
                    // check escaped
                    else if (Pattern[i + 1] != '*' && Pattern[i + 1] != '$' && Pattern[i + 1] != '^')
                    {
                        return false;
                    }
                    // skip escaped char
                    else if (Pattern[i + 1] == '^')
                    {
                        // Skipping the escaped '^' makes "^^*" read as a literal '^' followed by a
                        // wildcard, not as '^' escaping '*'.
                        i++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Escaped wildcards do not count, so "a^*b" gives false and "a*b" gives true. An invalid
        /// pattern gives false.
        /// </summary>
        public static bool HasWildcard(string Pattern)
        {
            if (null == Pattern)
            {
                return false;
            }

            // check pattern
            if (!IsValidPattern(Pattern))
            {
                return false;
            }

            for (int i = 0; i < Pattern.Length; i++)
            {
                char ch = Pattern[i];

                // found wildcard, return true
                if (ch == '*' || ch == '$')
                {
                    return true;
                }

                // skip next character in case of escape char
                if (ch == '^')
                {
                    i++;
                }
            }

            return false;
        }

        /// <summary>
        /// An invalid or null pattern returns false, and a null literal throws. The whole string
        /// must match: "a*c" matches "abc" and "ac" but not "abcd".
        /// </summary>
        public static bool Match(string Pattern, string Literal,
                                 bool bIgnoreCase = false)
        {
            // validate pattern
            if (!IsValidPattern(Pattern))
            {
                return false;
            }

            // check null string/pattern
            Util.IfNullThrow(Pattern);
            Util.IfNullThrow(Literal);

            // call helper function to recursively match pattern
            return MatchHelper(Pattern, 0, Pattern.Length, Literal, 0,
                               Literal.Length, bIgnoreCase);
        }

        /// <summary>
        /// A null pattern matches only a null literal. A null literal with a non-null pattern is
        /// matched as "", so "*" and "$" both match it.
        /// </summary>
        public static bool MatchAndAllowNull(string Pattern, string Literal,
                                             bool bIgnoreCase = false)
        {
            // validate pattern
            if (null == Pattern && null == Literal)
            {
                return true;
            }

            if (null == Pattern && null != Literal)
            {
                return false;
            }
            else if (null != Pattern && null == Literal)
            {
                Literal = "";
            }

            if (!IsValidPattern(Pattern))
            {
                return false;
            }

            // call helper function to recursively match pattern
            return MatchHelper(Pattern, 0, Pattern.Length, Literal, 0,
                               Literal.Length, bIgnoreCase);
        }

        /// <summary>
        /// True if any pattern matches. Null entries are skipped, and an empty list gives false. A
        /// null list or literal throws.
        /// </summary>
        public static bool Match(List<string> Patterns, string Literal, bool bIgnoreCase = false)
        {
            Util.IfNullThrow(Patterns);
            Util.IfNullThrow(Literal);

            foreach (string p in Patterns)
            {
                if (null == p)
                {
                    continue;
                }
                if (Match(p, Literal, bIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Default escaping for this syntax: "a*b" becomes "a^*b". Unescape reverses it.
        /// </summary>
        public static string Escape(string Str)
        {
            return Escape(Str, '^', "^*$");
        }

        public static string Unescape(string Str)
        {
            return Unescape(Str, '^');
        }

        /// <summary>
        /// Matches Pattern from PatternIndex up to PatternLength against the rest of Literal from
        /// LiteralIndex. It succeeds only when both are used up together.
        /// </summary>
        private static bool MatchHelper(string Pattern,
                                        int PatternIndex, int PatternLength,
                                        string Literal,
                                        int LiteralIndex, int LiteralLength,
                                        bool bIgnoreCase)
        {
            // match in the indices given in Pattern and Literal
            for (; PatternIndex < PatternLength && !(LiteralIndex > LiteralLength);
                   PatternIndex++, LiteralIndex++)
            {
                char PatCh = Pattern[PatternIndex];

                switch (PatCh)
                {
                    // Tries every split point, shortest first, so each further '*' multiplies the
                    // recursive attempts.
                    case '*':
                        // matches everything beyond
                        if (PatternIndex + 1 == PatternLength)
                        {
                            // A trailing '*' also matches an empty remainder.
                            return true;    // done
                        }

                        // try to match at every position
                        for (int i = LiteralIndex; i <= LiteralLength; i++)
                        {
                            // check rest of the string
                            if (MatchHelper(Pattern, PatternIndex + 1, PatternLength,
                                            Literal, i, LiteralLength, bIgnoreCase))
                            {
                                return true;
                            }
                        }

                        // done
                        return false;

                    // For example, "C:\$" matches "C:\foo" but not "C:\foo\bar". The remainder may
                    // also be empty.
                    case '$':
                        // matches rest of the path only, but stop scanning when hit '\' character
                        for (int i = LiteralIndex; i <= LiteralLength; i++)
                        {
                            // check rest of the string
                            if (MatchHelper(Pattern, PatternIndex + 1, PatternLength,
                                            Literal, i, LiteralLength, bIgnoreCase))
                            {
                                return true;
                            }

                            // stop at '\' character
                            if (i < LiteralLength && Literal[i] == '\\')
                            {
                                // failed to match
                                return false;
                            }
                        }

                        // failed to match
                        return false;

                    // The escaped character is compared literally. IsValidPattern already ran, so
                    // a character after '^' always exists.
                    case '^':
                        // move to next pattern character
                        PatternIndex++;

                        // match only one character at this position
                        // check end of literal
                        if (LiteralIndex == LiteralLength)
                        {
                            return false;  // failed
                        }

                        // got to match the current pattern character only
                        char pch = Pattern[PatternIndex];
                        char lch = Literal[LiteralIndex];

                        // check ignore case
                        if (bIgnoreCase)
                        {
                            // Invariant lowering keeps the result independent of the current
                            // culture.
                            pch = char.ToLowerInvariant(pch);
                            lch = char.ToLowerInvariant(lch);
                        }

                        // check characters
                        if (pch != lch)
                        {
                            return false;  // failed
                        }

                        break; // try again

                    default:
                        // match only one character at this position
                        // check end of literal
                        if (LiteralIndex == LiteralLength)
                        {
                            return false;  // failed
                        }

                        // got to match the current pattern character only
                        char ppch = Pattern[PatternIndex];
                        char plch = Literal[LiteralIndex];

                        // check ignore case
                        if (bIgnoreCase)
                        {
                            ppch = char.ToLowerInvariant(ppch);
                            plch = char.ToLowerInvariant(plch);
                        }

                        // check characters
                        if (ppch != plch)
                        {
                            return false;  // failed
                        }

                        break; // try again

                } // switch (PatCh)
            }

            // end case
            return (PatternIndex == PatternLength && LiteralIndex == LiteralLength);
        }

        /// <summary>
        /// Puts EscapeChar before each character found in CharsToEscape. To round-trip through
        /// Unescape, CharsToEscape must include EscapeChar itself, as the default "^*$" does.
        /// </summary>
        public static string Escape(string Str, char EscapeChar, string CharsToEscape)
        {
            Util.IfNullThrow(Str);
            Util.IfNullThrow(CharsToEscape);

            // allocate
            var NewString = new StringBuilder();

            // write each character, enable and disable encoding temporarily
            string pCharsToEscape = CharsToEscape;
            string OriginalString = Str;
            for (int i = 0; i < OriginalString.Length; i++)
            {
                // do escape for characters that need it
                char chr = OriginalString[i];
                for (int j = 0; j < pCharsToEscape.Length; j++)
                {
                    if (chr == pCharsToEscape[j])
                    {
                        NewString.Append(EscapeChar);
                    }
                }

                // write character
                NewString.Append(chr);
            }

            // return built string back to CLR for auto free
            return NewString.ToString();
        }

        // writes an ecaped string back to the original one
        public static string Unescape(string Str, char EscapeChar)
        {
            // Drops each EscapeChar and keeps the character after it as-is: "a^*b" gives "a*b",
            // and "^^" gives "^".
            Util.IfNullThrow(Str);

            // Allocate a string builder
            var NewString = new StringBuilder();

            string pStr = Str;

            // parse over string characters
            for (int i = 0; i < pStr.Length; i++)
            {
                // check escape character
                if (pStr[i] == EscapeChar)
                {
                    // skip escape mark
                    i++;
                }

                // system error
                if (i >= pStr.Length)
                {
                    // A trailing EscapeChar with nothing after it is dropped, so "ab^" gives "ab".
                    break;
                }

                // write character
                NewString.Append(pStr[i]);
            }

            // return built string back to CLR for auto free
            return NewString.ToString();
        }
    }
}
