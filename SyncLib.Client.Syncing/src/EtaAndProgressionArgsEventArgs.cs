/*
 * Event data carrying a progression value and an estimated remaining time; the constructor
 * overwrites the zero default of ETA.
 */
using System;

namespace SyncLib.Client.Syncing
{
    public class EtaAndProgressionArgsEventArgs : EventArgs
    {
        public double Progression { get; private set; }
        public TimeSpan ETA { get; private set; } = TimeSpan.Zero;

        public EtaAndProgressionArgsEventArgs(double progression, TimeSpan eta)
        {
            this.ETA = eta;
            this.Progression = progression;
        }
    }
}
