/*
 * Converts a wildcard pattern into a regular expression and passes it to the Regex base
 * constructor, so a Wildcard matches like any Regex. '*' and '?' become '.*' and '.', backslash
 * handling depends on the platform separator, and other characters are escaped to match literally.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DaldeNor
{
    public class Wildcard : Regex
    {
        public Wildcard(string pattern) : base(WildcardToRegex(pattern)) { }
        public Wildcard(string pattern, RegexOptions options) : base(WildcardToRegex(pattern), options) { }

        /// <summary>
        /// The pattern is anchored at both ends, so it must match the whole input. "a*.txt" becomes
        /// "^a.*\.txt$".
        /// </summary>
        public static string WildcardToRegex(string wildcard)
        {
            // The capacity is only a starting size; escaped characters and '*' expansions can
            // still make the builder grow.
            StringBuilder regex = new StringBuilder(wildcard.Length + 8);
            regex.Append("^");

            for (int i = 0; i < wildcard.Length; i++)
            {
                switch (wildcard[i])
                {
                    case '*':
                        // '.' skips newlines unless RegexOptions.Singleline is given through the
                        // second constructor.
                        regex.Append(".*");
                        break;

                    case '?':
                        regex.Append(".");
                        break;

                    case '\\':
                        // On '/'-separator systems a backslash matches only itself. Elsewhere it
                        // matches either '/' or '\'.
                        if (Path.DirectorySeparatorChar == '/')
                        {
                            regex.Append(Regex.Escape('\\'.ToString()));
                        }
                        else
                        {
                            // Builds a character class of '/' and an escaped backslash, so the
                            // pattern a\b also matches a/b.
                            regex.Append("[/" + Regex.Escape(wildcard[i].ToString()) + "]");
                        }
                        break;

                    default:
                        regex.Append(Regex.Escape(wildcard[i].ToString()));
                        break;
                }
            }

            regex.Append("$");
            return regex.ToString();
        }
    }
}
