/*
 * Classifies a "  failed: <path>" line. The permission lookup uses the parent directory of the
 * path, and the path is recorded as failed with READ_ONLY_ACCESS_ERROR when that permission is
 * read-only. Otherwise it is recorded with GENERIC_ERROR.
 */
using BelnoZo.Utility;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class FailedSynchronizationHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // The match needs exactly two leading spaces at the start of the line.
                    return @"^  failed: (.*)$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                if (match.Groups.Count == 2)
                {
                    String path = match.Groups[1].Value.Trim();
                    string parentPath;
                    try {
                        // GetDirectoryName can throw for malformed paths. The catch falls back to
                        // "/" so that a permission lookup still happens.
                        parentPath = Path.GetDirectoryName(path);
                    } catch (Exception) {
                        parentPath = "/";
                    }


                    Permission permission = PermissionFactory.getInstance().getHighestPermissionsForWorkspace(pHandlerCallback.Workspace, parentPath);

                    // A null permission counts as not read-only and so gives GENERIC_ERROR.
                    if (permission != null && permission.AccessType == WorkspaceAccessType.ReadOnly)
                    {
                        pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.READ_ONLY_ACCESS_ERROR);
                    }
                    else
                    {
                        pHandlerCallback.addFailedPath(path, Problems.Sync.SyncError.GENERIC_ERROR);
                    }
                }
            }
        }
    }
}
