using System;

namespace SyncLib.Syncing
{
    /// <summary>
    /// Progression is a percentage, so a finished handler reports 100; ETA defaults to zero when
    /// nothing is left to time.
    /// </summary>
    public  class EtaAndProgressionArgsEventArgs : EventArgs
    {
        /// <summary>
        /// The predicted time needed to complete all handlers
        /// </summary>
        public TimeSpan ETA { get; private set; } = TimeSpan.Zero;

        /// <summary>
        /// Progression of the handler denotet in percent
        /// </summary>
        public double Progression { get; private set; }

        /// <summary>
        /// EtaAndProgressionArgsEventArgs
        /// </summary>
        /// <param name="progression">The progression</param>
        /// <param name="eta">The eta</param>
        public EtaAndProgressionArgsEventArgs(double progression, TimeSpan eta)
        {
            // Values are stored unchecked; a negative eta or a progression above 100 is passed on
            // as given.
            this.ETA = eta;
            this.Progression = progression;
        }
    }
}
