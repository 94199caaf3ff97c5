using System;

using Logging;
using Utilities;
using Utilities.Interfaces;

namespace BelnoZo.Business.DashboardApi
{
    /// <summary>
    /// The client end of the dashboard API (written from its caller, 068 DashboardApiTask, and from its other end,
    /// 094 Dornevio.DashboardApi): a request arrives as WM_COPYDATA with code 22 on the client's message window, is
    /// parsed by its Task and raised as RequestReceived; the answer goes back with the same code to the window named
    /// after the request id. Other codes on that window belong to SendMessageHandler.
    /// </summary>
    public static class DashboardApi
    {
        public const int MessageCode = 22;

        private static readonly ILog log = LogManager.GetClassLogger(typeof(DashboardApi));

        public static event RequestReceivedEventHandler RequestReceived;

        /// <summary>Opens the message window under the given name and starts taking requests.</summary>
        public static void initialize(string pReceiverName)
        {
            IpcListener.ipcData += handleData;
            IpcListener.activate(pReceiverName);
        }

        public static void shutDown()
        {
            IpcListener.ipcData -= handleData;
        }

        public static void sendResponse(IDashboardApiResponse pResponse)
        {
            IpcClient.sendTo(pResponse.RequestId.ToString(), IpcMessages.WM_COPYDATA, new IpcData(MessageCode, pResponse.toXml()));
        }

        /// <summary>
        /// Raises a request for a dashboard message; a request without a readable id is dropped, as its answer
        /// could reach no one.
        /// </summary>
        public static void handleData(IpcData pData)
        {
            if (pData == null || pData.Code != MessageCode || string.IsNullOrEmpty(pData.Data))
                return;
            IDashboardApiRequest request = parseRequest(pData.Data);
            if (request.RequestId == Guid.Empty)
            {
                log.Warn("Dashboard Api request without a RequestId dropped.");
                return;
            }
            RequestReceived?.Invoke(request);
        }

        /// <summary>
        /// The request class of the message's Task; GetActiveFileservers and unknown tasks carry no more than the
        /// envelope.
        /// </summary>
        public static IDashboardApiRequest parseRequest(string pXml)
        {
            switch (new BaseDashboardApiRequest(pXml).Task)
            {
                case "GetPrideRia":
                    return new GetPrideRiaDashboardApiRequest(pXml);
                case "Sync":
                    return new SyncDashboardApiRequest(pXml);
                case "AddUserIgnore":
                    return new AddUserIgnoreDashboardApiRequest(pXml);
                case "RemoveUserIgnore":
                    return new RemoveUserIgnoreDashboardApiRequest(pXml);
                case "RemoveUserIgnoreAndSync":
                    return new RemoveUserIgnoreAndSyncDashboardApiRequest(pXml);
                default:
                    return new BaseDashboardApiRequest(pXml);
            }
        }
    }
}
