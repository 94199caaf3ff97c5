/*
 * Handles lines that end in ": Permission denied". It always logs a permission report. It then
 * records the path as PERMISSION_DENIED when the path looks local, and as READ_ONLY_ACCESS_ERROR
 * otherwise.
 */
using IO.Filesystem;
using System;
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class FilePermissionDeniedHandler : RegexHandler
        {
            protected override string Pattern {
                get {
                    return @"(.*): Permission denied$";
                }
            }

            protected override void executeMatch(IHandlerCallback pHandlerCallback, Match m)
            {
                if (m.Groups.Count == 2)
                {
                    String permissionDeniedPath = m.Groups[1].Value.Trim();

                    pHandlerCallback.onErrorReport(ErrorHandling.LogCode.PERMISSION_DENIED,
                        "Unison raised a 'Permission denied' on a file. Could be because the file was still being copied on the workspace, the user doesn't have enough permissions, or a server problem.");

                    // A path counts as local when characters 1 and 2 are ":/" or ":\", as in
                    // "C:\data\x.txt", or when it starts with the filesystem mount directory.
                    // Because && binds tighter than ||, the length check guards only the
                    // drive-letter test.
                    if (permissionDeniedPath.Length > 3 && permissionDeniedPath.Substring(1, 2).Replace("\\", "/").Equals(":/") || permissionDeniedPath.StartsWith(Filesystem.Instance.GetMountDir()))
                    {
                        pHandlerCallback.addFailedPath(permissionDeniedPath, Problems.Sync.SyncError.PERMISSION_DENIED);

                    }
                    else
                        pHandlerCallback.addFailedPath(permissionDeniedPath, Problems.Sync.SyncError.READ_ONLY_ACCESS_ERROR);
                }
            }
        }
    }
}
