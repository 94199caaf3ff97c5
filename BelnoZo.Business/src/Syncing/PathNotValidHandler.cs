/*
 * Handles the error that a path is not valid because a directory is missing in one replica. Both
 * paths are logged, and a new full sync is requested instead of recording a failed path.
 */
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class PathNotValidHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The groups are lazy and the pattern is anchored at both ends. Group 1 stops
                    // at the first " is not valid because ", and group 2 runs up to the fixed
                    // closing phrase.
                    return @"^Error: path (.*?) is not valid because (.*?) is not a directory in one of the replicas$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 3) {
                
                    String path = match.Groups[1].Value.Trim();
                    String directory = match.Groups[2].Value.Trim();

                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.UNISON_PATH_NOT_VALID, 
                        String.Format("Failed to sync the path: {0}{1}Directory does not exist in one of the replicas: {2}{1}",path, Environment.NewLine, directory));

                    pHandlerCallback.requestNewFullSync();
                }
            }
        }
    }
}
