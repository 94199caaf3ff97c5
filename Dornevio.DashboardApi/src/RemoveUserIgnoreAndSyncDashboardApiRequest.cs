/*
 * Builds a RemoveUserIgnoreAndSync request with the same fileserver, ignore type, pattern type and
 * pattern as RemoveUserIgnore, plus a sync direction. Each is sent as text, and a null name or
 * pattern throws.
 */
using System;

namespace Dornevio.DashboardApi
{
    public class RemoveUserIgnoreAndSyncDashboardApiRequest : BaseDashboardApiRequest
    {
        public RemoveUserIgnoreAndSyncDashboardApiRequest(string pFileserverName, UserIgnoreType pType, PatternType pPatternType, string pPattern, SyncDirection pSyncDirection) 
            : base("RemoveUserIgnoreAndSync")
        {
            setParamater("FileserverName", pFileserverName);
            setParamater("Type", pType.ToString());
            setParamater("PatternType", pPatternType.ToString());
            setParamater("Pattern", pPattern);
            setParamater("SyncDirection", pSyncDirection.ToString());
        }
    }
}
