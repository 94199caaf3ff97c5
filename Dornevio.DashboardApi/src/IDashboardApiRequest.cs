/*
 * Contract a request must meet for DashboardApiTask to send it.
 */
using System;

namespace Dornevio.DashboardApi
{
    public interface IDashboardApiRequest
    {
        Guid RequestId { get; }
        string Task { get; }
        string toXml();
    }
}
