/*
 * Records the path from "Result too large [lstat(...)]" as a failed path with a generic error.
 * First, every occurrence of the workspace's local replica path is removed from it.
 */
using System;
using System.Text.RegularExpressions;
using BelnoZo.Utility;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class ResultTooLargeHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @"Result too large \[lstat\((.*)\)\]";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Success && match.Groups.Count == 2) {
                    //get local path
                    var localReplica = LocalReplicaFactory.getInstance().getByWorkspace(pHandlerCallback.Workspace);

                    // Replace removes every occurrence, not only a leading prefix. With
                    // CurrentPath "/w/", the path "/w/a/b" becomes "a/b".
                    String path = match.Groups[1].Value.Replace(localReplica.CurrentPath, String.Empty);
                    pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.GENERIC_ERROR);
                }
            }
        }
    }
}
