/*
 * Reads the local side of a conflict description. A line such as "local : ... modified on <time>
 * size <n> ..." has its size and modification text passed to updateConflictWithLocalDetails.
 */
using System;
using System.Text.RegularExpressions;
using Logging;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class LocalDetailsConflictInfoHandler : RegexHandler
        {
            private static readonly ILog log = LogManager.GetClassLogger(typeof(LocalDetailsConflictInfoHandler));

            protected override string Pattern {
                get {
                    return @"local[ \t]*:.*modified on(.*)size ([0-9]+).*";
                }
            }
            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match m)
            {
                // Group 1 is the trimmed text between "modified on" and "size", and group 2 holds
                // the size digits. For example, "... modified on T size 1024 rw" gives "T" and
                // 1024.
                if (m.Groups.Count == 3) {
                    try {
                        String lastModified = m.Groups[1].Value.Trim();
                        Int64 size = Int64.Parse(m.Groups[2].Value.Trim());

                        pHandlerCallback.updateConflictWithLocalDetails(size, lastModified);
                    }catch(Exception e) {
                        log.Error(e.Message);
                        log.Error("Failed parsing to long: " + m.Groups[2].Value.Trim());
                    } 
                }
            }
        }
    }
}
