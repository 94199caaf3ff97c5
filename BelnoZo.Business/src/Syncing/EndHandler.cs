/*
 * Picks up lines that begin with "[END] " and reports which file finished. The text after the tag
 * is tried against each pattern in _endHandlers, and each path captured is passed to EndFile.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class EndHandler : RegexHandler
        {
            /// <summary>
            /// These action patterns are not anchored. In each of them, group 1 holds the path.
            /// </summary>
            String[] _endHandlers = {
                "Copying (.*)",
                "Updating (.*)"
            };

            protected override string Pattern {
                get {
                    return @"^\[END\] (.*)";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                String action = match.Groups[1].Value;
                // For "[END] Copying docs/a.txt", only the first pattern matches, and EndFile
                // receives "docs/a.txt". If neither pattern matches, nothing is reported.
                var matchingPatterns =
                    _endHandlers
                    .Select(handler => Regex.Match(action, handler))
                    .Where((handlerMatch) => handlerMatch.Success)
                    .Select((handlerMatch) => handlerMatch.Groups[1].Value);

                foreach (String endPath in matchingPatterns)
                {
                    pHandlerCallback.EndFile(endPath);
                }
            }
        }
    }
}
