/*
 * Builds a controller log entry; description, version and operating system are sent lower-cased,
 * and a null string argument throws.
 */
using System;
using System.Web;

namespace ClientAPI.Request
{
    public class DashboardLogRequest : ControllerRequest
    {
        public DashboardLogRequest(string locationId, string message, string description, int code, string version, string operatingSystem)
        {
            Params.Add("LocationID", locationId.ToString());
            Params.Add("LogMsg", message.ToString());
            Params.Add("LogDescription", description.ToString().ToLower());
            Params.Add("LogCode", code.ToString());
            Params.Add("Version", version.ToString().ToLower());
            Params.Add("OperatingSystem", operatingSystem.ToString().ToLower());
        }

        /// <summary>
        /// Runs from the base constructor to fill the Task parameter, before this class's
        /// constructor body, so it returns a constant.
        /// </summary>
        public override string GetTask()
        {
            return "DashboardLog";
        }
    }
}
