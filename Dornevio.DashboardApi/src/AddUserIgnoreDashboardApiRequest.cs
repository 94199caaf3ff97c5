/*
 * Builds an AddUserIgnore request. Each argument becomes one parameter, and the enums and the bool
 * are sent as their ToString text, such as "PermanentIgnore" or "True".
 */
using System;

namespace Dornevio.DashboardApi
{
    public class AddUserIgnoreDashboardApiRequest : BaseDashboardApiRequest
    {
        public AddUserIgnoreDashboardApiRequest(string pFileserverName, UserIgnoreType pType, PatternType pPatternType, string pPattern, bool pActive) 
                : base("AddUserIgnore")
        {
            // A null name here, or a null pattern below, throws ArgumentException.
            setParamater("FileserverName", pFileserverName);
            setParamater("Type", pType.ToString());
            setParamater("PatternType", pPatternType.ToString());
            setParamater("Pattern", pPattern);
            setParamater("Active", pActive.ToString());                                            
        }
    }
}
