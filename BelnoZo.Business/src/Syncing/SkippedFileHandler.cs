/*
 * Turns "  skipped: <path>" lines into failed paths. Three known messages are left out. Up to
 * three regexes then strip trailing parenthesised reasons, so that only the path is recorded, with
 * a generic error.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class SkippedFileHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @"^  skipped: (.*)";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2)
                {
                    String path = match.Groups[1].Value.Trim();

                    //Skip some known false errors
                    if (path.Trim() != "(Error in deleting:" &&
                        !path.Contains("(The file name is not encoded in Unicode.") &&
                        !path.Contains("The name of this Unix file is not allowed under Windows."))
                    {
                        //Regex for removing last brackets.
                        Match tempMatch = Regex.Match(path, @"^(.*) \(([^(]*)\)$");
                        // The first regex drops a final " (reason)" that has no "(" inside it, so
                        // "a/b.txt (locked)" becomes "a/b.txt".
                        if (tempMatch.Success && tempMatch.Groups.Count == 3) {
                            path = tempMatch.Groups[1].Value;
                        }

                        // Next, a trailing " (text" that ends in ":", "," or ")" is cut, so
                        // "a/b.txt (failed:" becomes "a/b.txt". The greedy group 1 splits at the
                        // last " (" that still lets the pattern match.
                        Match tempMatch2 = Regex.Match(path, @"^(.*) \((.*)[:,\)]$");
                        if (tempMatch2.Success && tempMatch2.Groups.Count == 3)
                        {
                            path = tempMatch2.Groups[1].Value.Trim();
                        }

                        //Regex for removing last brackets.
                        Match tempMatch3 = Regex.Match(path, @"^(.*) \(Error\ in\ digesting(.*)");
                        // Last, everything from " (Error in digesting" onward is dropped.
                        if (tempMatch3.Success && tempMatch3.Groups.Count == 3)
                        {
                            path = tempMatch3.Groups[1].Value.Trim();
                        }

                        pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.GENERIC_ERROR);
                    }
                }
            }
        }
    }
}
