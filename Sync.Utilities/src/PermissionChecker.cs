/*
 * Decides whether a permission result satisfies a required access type, and compares relative
 * paths after normalising their separators.
 */
using System.Collections.Generic;
using System.IO;
using SyncLib.DB;

namespace Sync.Utilities
{
    public static class PermissionHelper
    {
        public static bool IsRequiredAccess(AccessType pRequiredAccess, PermissionResult pAccess)
        {
            // Admin allows everything; Full allows all but Admin; ReadOnly allows only ReadOnly or
            // None; Deny allows only None; any other result allows nothing.
            switch (pAccess)
            {
                case PermissionResult.Admin:
                    return true;

                case PermissionResult.Full:
                    return pRequiredAccess != AccessType.Admin;

                case PermissionResult.ReadOnly:
                    return pRequiredAccess == AccessType.ReadOnly || pRequiredAccess == AccessType.None;
                case PermissionResult.Deny:
                    return pRequiredAccess == AccessType.None;
                default:
                    return false;
            }
        }
    }

    public static class RelativePathCompare
    {
        public static bool Compare(string left, string right)
        {
            left = Trim(left);
            right = Trim(right);

            return left.Equals(right, System.StringComparison.InvariantCulture);
        }

        public static string Trim(string path)
        {
            // Forward slashes become the platform separator and one leading separator is dropped,
            // so /a/b and a/b compare equal; the comparison stays case-sensitive.
            string trimmedPath = path.Replace('/', Path.DirectorySeparatorChar);
            if (trimmedPath.StartsWith(Path.DirectorySeparatorChar
                .ToString(), System.StringComparison.Ordinal))
                trimmedPath = trimmedPath.Remove(0, Path.DirectorySeparatorChar.ToString().Length);
            return trimmedPath;
        }
    }
}
