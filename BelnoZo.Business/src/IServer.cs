/*
 * Contract for a server known by ID and ApiUrl. It caches an AvailabilityStatus per Service,
 * offers an asynchronous availability check and timer start and stop, and raises
 * AvailabilityChanged.
 */
using System;

namespace BelnoZo.Business
{
    public interface IServer
    {
        event EventHandler<ServiceAvailabilityChangedEventArgs> AvailabilityChanged;

        Uri ApiUrl { get; set; }
        string ID { get; set; }
        void updateCache(Service pService, AvailabilityStatus pAvailabilityStatus);
        AvailabilityStatus getStatus(Service pService);
        void checkAvailabilityAsync();
        void Stop();
        void startTimer();
    }
}
