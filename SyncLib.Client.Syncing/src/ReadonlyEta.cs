/*
 * Fixed snapshot of an ETA and progression taken from Eta, handed to callers through
 * ETASyncInfo.Eta.
 */
using System;

namespace SyncLib.Client.Syncing
{
    public class ReadonlyEta
    {
        private const string naEtaValue = "N/A";

        public double Progression { get; private set; }
        private TimeSpan eta;

        internal ReadonlyEta(TimeSpan eta, double progression)
        {
            this.eta = eta;
            Progression = progression;
        }

        public override string ToString()
        {
            // TimeSpan.MaxValue marks an unknown ETA and prints as N/A. Otherwise, 2 minutes
            // prints as 00:02:00.
            if (eta.Equals(TimeSpan.MaxValue) || eta.Equals(TimeSpan.MaxValue))
            {
                return naEtaValue;
            }

            return eta.ToString();
        }

        public string ToString(string format)
        {
            if (eta.Equals(TimeSpan.MaxValue) || eta.Equals(TimeSpan.MaxValue))
            {
                return naEtaValue;
            }

            // An invalid format string makes TimeSpan.ToString throw a FormatException. Only an
            // unknown ETA skips the formatting.
            return eta.ToString(format);
        }
    }
}
