/*
 * Contract for setting and reading download and upload byte-rate limits with a traffic turnover
 * period in minutes.
 */
namespace SSLTcpLib.Bandwidth
{
    public interface IBandwidthManager
    {
        void SetBandwidthLimit(long pDownloadBytesPerSecond, long pUploadBytesPerSecond, int pTrafficTurnoverInMinutes);

        (long DownloadBytesPerSecond, long UploadBytesPerSecond, int TrafficTurnoverInMinutes) GetBandwidthUsage();
    }
}
