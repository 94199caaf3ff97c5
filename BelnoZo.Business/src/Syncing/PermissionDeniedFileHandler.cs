/*
 * Turns a tool output line of the form "Permission denied [op(path)]" into an error report and one
 * failed path. The pattern captures the path, executeMatch trims it and reports PERMISSION_DENIED,
 * then classes the path by the drive-letter or mount-dir test.
 */
using System;
using System.Text.RegularExpressions;
using IO.Filesystem;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        /// <summary>
        /// Captures the text inside the final parentheses of "Permission denied [op(path)]".
        /// </summary>
        public class PermissionDeniedFileHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    // Greedy matching picks the last "(" that still leaves ")]" at the end, so
                    // "Permission denied [open(a(b))]" captures "b)".
                    return @"^Permission denied \[.*\((.*)\)\]$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
            {
                // One capture group means a successful match has Groups.Count 2; any other count
                // skips every callback.
                if (match.Groups.Count == 2) {
                    String permissionDeniedPath = match.Groups[1].Value.Trim();

                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.PERMISSION_DENIED,
                        "Unison raised a 'Permission denied' on a file. Could be because the file was still being copied on the workspace, the user doesn't have enough permissions, or a server problem.");

                    // Same drive-letter or mount-dir test as FilePermissionDeniedHandler, but
                    // other paths here get GENERIC_ERROR rather than read-only.
                    if (permissionDeniedPath.Length > 3 && permissionDeniedPath.Substring(1, 2).Replace("\\", "/").Equals(":/") || permissionDeniedPath.StartsWith(Filesystem.Instance.GetMountDir()))
                    {
                        // Example: "C:\data\f" gives Substring(1, 2) ":\", which becomes ":/" and
                        // lands here.
                        pHandlerCallback.addFailedPath(permissionDeniedPath, Problems.Sync.SyncError.PERMISSION_DENIED);

                    }
                    else
                        pHandlerCallback.addFailedPath(permissionDeniedPath, Problems.Sync.SyncError.GENERIC_ERROR);
                }
            }
        }
    }
}
