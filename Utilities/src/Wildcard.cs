/*
 * Turns a wildcard pattern into an anchored regular expression and builds a Regex from it, so '*'
 * matches any run of characters, '?' exactly one, and the whole input must match.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Utilities
{
    //! [Wildcard]
    /// <summary>
    /// Regular expression built from a wildcard pattern using * and ?.
    /// </summary>
    public class Wildcard : Regex
    {
        public Wildcard(string pattern)
            : base(WildcardToRegex(pattern))
        {
        }

        public Wildcard(string pattern, RegexOptions options)
            : base(WildcardToRegex(pattern), options)
        {
        }

        public static string WildcardToRegex(string wildcard)
        {            
            // The capacity is only a starting size; each '*' adds two characters and escapes add
            // more, so the builder may grow.
            StringBuilder RegEx = new StringBuilder(wildcard.Length + 8);
            RegEx.Append("^");
            for (int i = 0; i < wildcard.Length; i++)
            {
                char thisChar = wildcard[i];
                switch (thisChar)
                {
                    case '*' :
                        // '.' skips newlines unless RegexOptions.Singleline is passed.
                        RegEx.Append(".*");
                        break;
                    case '?' :
                        RegEx.Append(".");
                        break;
                    default :
                        // Every other character is escaped, so "a.b*" becomes "^a\.b.*$" and its
                        // dot matches only a literal dot.
                        RegEx.Append(Escape(wildcard[i].ToString()));
                        break;
                }
            }
            RegEx.Append("$");
            return RegEx.ToString();
        }
        
    }
    //! [Wildcard]
}
