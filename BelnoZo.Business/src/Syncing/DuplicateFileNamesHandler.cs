/*
 * Recognises the message that two files on a case-sensitive system have names that differ only by
 * case, and records the quoted file as a failed path.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class DuplicateFileNamesHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The dot, the parentheses and the two spaces between the sentences are
                    // literal text. The one capture group takes the file name inside the quotes.
                    return @"Two or more files on a case-sensitive system have names identical except for case.  They cannot be synchronized to a case-insensitive file system.  \(File '(.*)'\)";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                // Two groups means the whole match plus the quoted name. The path is recorded with
                // 0 as its error value.
                if (match.Groups.Count == 2) {
                    String duplicateFileName = match.Groups[1].Value;
                    pHandlerCallback.addFailedPath(duplicateFileName, 0);
                }
            }
        }
    }
}
