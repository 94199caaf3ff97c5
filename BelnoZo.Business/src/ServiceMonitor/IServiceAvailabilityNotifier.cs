/*
 * Contract for a source that raises notifyServiceStatus with service availability event arguments.
 */
using System;

namespace BelnoZo.Business.ServiceMonitor
{
    public interface IServiceAvailabilityNotifier
    {
        event EventHandler<ServiceAvailabilityNotifierEventArgs> notifyServiceStatus;
    }
}
