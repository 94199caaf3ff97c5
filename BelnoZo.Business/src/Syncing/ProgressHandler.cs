/*
 * Parses progress lines that end in "<n>% <mm:ss> ETA" and passes the percentage and the ETA text
 * to onProgress.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class ProgressHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @"([0-9]+)%[ \t]*([0-9]+:[0-9]+) ETA$";
                }
            }
            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                // For "42%  01:30 ETA" this gives 42 and "01:30". Nothing limits the percentage to
                // 100.
                Int32 percentage = Int32.Parse(match.Groups[1].Value);
                String eta = match.Groups[2].Value;

                pHandlerCallback.onProgress(percentage, eta);
            }
        }
    }
}
