/*
 * Dashboard API response with write-only status and message, a request ID, and an XML form.
 */
using System;

namespace BelnoZo.Business.DashboardApi
{
    public interface IDashboardApiResponse
    {
        int Status { set; }

        string Message { set; }

        Guid RequestId { get; }

        string toXml();
    }
}
