/*
 * Adapts the WebSocketSharp bandwidth singletons to IBandwidthManager. Limits are written into
 * BandwidthConfig.Instance. Usage is read back as the controlled rates from
 * BandwidthView.Instance, together with the configured turnover value.
 */
using Connection.Bandwidth;
using WebSocketSharp.Bandwidth;

namespace Connection.WebSocketSharp.Bandwidth
{
    internal class BandwidthManager : IBandwidthManager
    {
        public (long pDownloadBytesPerSecond, long pUploadBytesPerSecond, int pTrafficTurnoverInSeconds) GetBandwidthUsage()
        {
            return (BandwidthView.Instance.ControlledDownloadBytesPerSecond, BandwidthView.Instance.ControlledUploadBytesPerSecond, BandwidthConfig.Instance.TrafficTurnoverInMinutes);
        }

        /// <summary>
        /// The manager holds no state of its own, so every BandwidthManager instance reads and
        /// writes the same shared configuration.
        /// </summary>
        public void SetBandwidthLimit(long pDownloadBytesPerSecond, long pUploadBytesPerSecond, int pTrafficTurnoverInMinutes)
        {
            BandwidthConfig.Instance.DownloadBytesPerSecond = pDownloadBytesPerSecond;
            BandwidthConfig.Instance.UploadBytesPerSecond = pUploadBytesPerSecond;
            BandwidthConfig.Instance.TrafficTurnoverInMinutes = pTrafficTurnoverInMinutes;
        }
    }
}
