/*
 * Handles Unison's request to consult and delete a `DANGER.README` file. The file's contents, or
 * the read error in their place, go into an error report. The file is then deleted as far as
 * possible, and a new full sync is requested.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using ErrorHandling;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class DangerDotReadmeDetectedHandler : RegexHandler
    {
        protected override string Pattern =>
            @"Please consult the file (.*DANGER.README), delete it, and try again.";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            if (match.Groups.Count == 2)
            {
                // The captured path runs up to and including `DANGER.README`, with surrounding
                // spaces trimmed.
                string readmeFile = match.Groups[1].Value.Trim();
                string sFileContents = "";
                try
                {
                    if (File.Exists(readmeFile))
                    {
                        sFileContents = File.ReadAllText(readmeFile);
                    }
                }
                catch (Exception e)
                {
                    sFileContents = "Couldn't read Contents of DANGER.README file: " + e.Message + Environment.NewLine +
                                    e.StackTrace;
                }
                pHandlerCallback.onErrorReport(LogCode.UNISON_DANGER_README,
                    $"Danger.readme detected : [{readmeFile}] {Environment.NewLine}FileContents: {Environment.NewLine}{sFileContents}");
                try
                {
                    // A failed delete is ignored. `File.Delete` does not throw when the file is
                    // already gone.
                    File.Delete(readmeFile);
                }
                catch
                {
                }
                // A full sync is requested whether or not the file could be read or deleted.
                pHandlerCallback.requestNewFullSync();
            }
        }
    }
}
