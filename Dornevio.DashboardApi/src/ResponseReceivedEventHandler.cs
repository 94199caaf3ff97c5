using System;

namespace Dornevio.DashboardApi
{
    /// <summary>
    /// EventHandler to use when listening for responses.
    /// </summary>
    /// <param name="pSender">the DashboardApiTask that has received a response..</param>
    /// <param name="pResponse">the received response..</param>
    public delegate void ResponseReceivedEventHandler(IDashboardApiTask pSender, IDashboardApiResponse pResponse);
}
