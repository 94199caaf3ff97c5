/*
 * Builds a RemoveUserIgnore request naming the fileserver, ignore type, pattern type and pattern.
 * Enums are sent by name, and a null name or pattern throws.
 */
using System;

namespace Dornevio.DashboardApi
{
    public class RemoveUserIgnoreDashboardApiRequest : BaseDashboardApiRequest
    {
        public RemoveUserIgnoreDashboardApiRequest(string pFileserverName, UserIgnoreType pType, PatternType pPatternType, string pPattern)
            : base("RemoveUserIgnore")
        {
            setParamater("FileserverName", pFileserverName);
            setParamater("Type", pType.ToString());
            setParamater("PatternType", pPatternType.ToString());
            setParamater("Pattern", pPattern);
        }
    }
}
