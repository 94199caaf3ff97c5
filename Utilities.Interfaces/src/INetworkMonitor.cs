/*
 * Contract for a network monitor that raises networkChanged between run and stop.
 */
using System;

namespace Utilities.Interfaces
{
    public interface INetworkMonitor
    {
        event EventHandler networkChanged;
        INetworkMonitor getInstance();
        void stop();
        void run();
    }
}
