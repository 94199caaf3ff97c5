/*
 * Mutable holder for the current ETA and progression, owned by ETASyncInfo.
 */
using System;

namespace SyncLib.Client.Syncing
{
    internal class Eta
    {
        private const string naEtaValue = "N/A";

        internal TimeSpan TimeSpan;
        internal double Progression;

        internal Eta() { }

        public override string ToString()
        {
            // TimeSpan.MaxValue stands for an unknown ETA and is shown as N/A. Any other value
            // uses the TimeSpan's own format, so 90 seconds gives 00:01:30.
            if (TimeSpan.Equals(TimeSpan.MaxValue) || TimeSpan.Equals(TimeSpan.MaxValue))
            {
                return naEtaValue;
            }

            return TimeSpan.ToString();
        }

        public string ToString(string format)
        {
            if (TimeSpan.Equals(TimeSpan.MaxValue) || TimeSpan.Equals(TimeSpan.MaxValue))
            {
                return naEtaValue;
            }

            return TimeSpan.ToString(format);
        }

        /// <summary>
        /// Copies the two current values into a ReadonlyEta, giving callers a fixed snapshot.
        /// </summary>
        public ReadonlyEta GetReadOnly()
        {
            return new ReadonlyEta(TimeSpan, Progression);
        }
    }
}
