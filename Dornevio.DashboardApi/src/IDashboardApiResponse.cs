/*
 * Contract for a reply. BaseDashboardApiResponse sets Success for Status 1.
 */
using System;

namespace Dornevio.DashboardApi
{
    public interface IDashboardApiResponse
    {
        int Status { get; }
        bool Success { get; }
        string Message { get; }
        Guid RequestId { get; }
        string toXml();
    }
}
