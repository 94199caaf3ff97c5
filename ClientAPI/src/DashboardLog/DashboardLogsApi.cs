/*
 * Sends one log entry per Log call to the service through the request factory. It throws
 * ApiException unless the reply reports Success, and returns nothing on success.
 */
using System.Diagnostics.CodeAnalysis;
using ClientAPI.Exceptions;
using ClientAPI.Request;
using ClientAPI.Response;

namespace ClientAPI.DashboardLog
{
    public class DashboardLogsApi : BaseApi, IDashboardLogsApi
    {
        /// <summary>
        /// This constructor builds its own RequestFactory; the other accepts one supplied by the
        /// caller.
        /// </summary>
        public DashboardLogsApi() : base(new RequestFactory())
        {
        }

        [ExcludeFromCodeCoverage]
        public DashboardLogsApi(IRequestFactory requestFactory) : base(requestFactory)
        {
        }

        public void Log(string locationID, string message, string description, int code, string version, string operatingSystem)
        {
            var response = requestFactory.Send<Response.Response>(new DashboardLogRequest(locationID, message, description, code, version, operatingSystem));

            if (response.Status != Status.Success)
            {
                throw new ApiException(response.Status, $"Get Account Info failed with status: {response.Status}");
            }
        }
    }
}
