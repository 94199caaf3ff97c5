/*
 * Contract for a rescan that turns offline changes into events and reports through Updated.
 */
using System;
using IO.Path;

namespace Client.Vault.Offline
{
    public interface IOfflineEvents
    {
        event EventHandler<UpdateEventArgs> Updated;

        void Update(IPath path);

        bool IsUpdating { get; set; }
    }

}
