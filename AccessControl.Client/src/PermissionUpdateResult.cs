/*
 * Holds the permissions added, changed and removed by one update.
 */
using System.Collections.Generic;

namespace AccessControl.Client
{
    public struct PermissionUpdateResult
    {
        public List<PermissionInfo> New;
        public List<AddOrUpdateResult> Updated;
        public List<PermissionInfo> Removed;
    }
}
