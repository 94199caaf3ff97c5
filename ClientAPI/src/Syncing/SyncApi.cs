/*
 * Reads and writes a location's sync problem notification choice through token-authenticated
 * requests. Each call sends its request through a new RequestFactory and returns true only when
 * the reply's Status is Success.
 */
using ClientAPI.Request;
using ClientAPI.Response;
using System;

namespace ClientAPI.Syncing
{
    public class SyncApi : ISyncApi
    {
        private readonly Logging.ILog applicationLog;

        public SyncApi(Logging.ILog applicationLog) {
            this.applicationLog = applicationLog;
        }

        public bool GetLocationSubscribeSettings(string token, Guid locationID, out Enums.SyncProblemNotification notificationType)
        {
            var request = new ClientAPI.Request.GetLocationSubscribeSettings(token, locationID);
            var requestFactory = new RequestFactory();
            var response = requestFactory.Send<Response.GetLocationSubscribeSettings>(request);
            // The out value is set even when the call fails; in that case it holds the response's
            // default notification type.
            notificationType = response.NotificationType;
            return response.Status == Status.Success;
        }

        public bool SetLocationSubscribeSettings(string token, Guid locationID, Enums.SyncProblemNotification notificationType)
        {
            // The enum name sent here is what the get response later parses back with Enum.Parse.
            var request = new ClientAPI.Request.SetLocationSubscribeSettings(token, locationID, notificationType);
            var requestFactory = new RequestFactory();
            var response = requestFactory.Send<Response.SetLocationSubscribeSettings>(request);
            return response.Status == Status.Success;
        }
    }
}
