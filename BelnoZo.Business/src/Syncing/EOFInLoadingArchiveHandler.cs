/*
 * Handles an end-of-file error raised while the archive loads. It logs the line as a corrupt
 * archive and asks the callback to remove the archives.
 */
using System;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class EOFInLoadingArchiveHandler : Handler
        {

            protected override bool match(string pInfo)
            {
                // This is a substring test, so the phrase may appear anywhere in the line.
                return pInfo.Contains("End_of_file exception raised in loading archive");
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_CORRUPT_ARCHIVE,
                    "Unison reported an End_of_File exception was raised while loading the archive file: removing archives on both machines...");
                pHandlerCallback.requestArchiveRemoval();
            }
        }
    }
}
