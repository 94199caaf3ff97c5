/*
 * Catches "Permission denied" lines that are not of the two forms excluded in match, and logs a
 * generic permission report without naming a path.
 */
using System;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class PermissionDeniedHandler : Handler
        {
            protected override bool match(string pInfo)
            {
                // "x: Permission denied" and "Permission denied [x]" are excluded, but "Permission
                // denied on y" matches.
                return pInfo.Contains("Permission denied")
                    && !pInfo.EndsWith(": Permission denied") //handled by the FilePermissionDeniedHandler
                    && !pInfo.StartsWith("Permission denied [")   //handled by the PermissionDeniedFileHandler
                    ;
            }

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
            {
                pHandlerCallback.onErrorReport(ErrorHandling.LogCode.PERMISSION_DENIED, "Unison raised a 'Permission denied'. Could be because the file was still being copied on the Vault, the user doesn't have enough permissions, or a server problem.");
            }
        }
    }
}
