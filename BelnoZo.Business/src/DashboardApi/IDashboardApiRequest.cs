/*
 * A dashboard API request: a task name plus a request ID Guid.
 */
using System;

namespace BelnoZo.Business.DashboardApi
{
    public interface IDashboardApiRequest
    {
        string Task { get; }

        Guid RequestId { get; }        
    }
}
