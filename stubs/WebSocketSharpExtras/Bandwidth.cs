// Stand-in for namespace WebSocketSharp.Bandwidth of the private websocket-sharp fork (process-wide bandwidth
// settings and the rates in force), which WebSocketSharp-netstandard 1.0.1 does not have. Written from 038
// BandwidthManager and OutClient. The stock package cannot be throttled from outside, so the view reports the
// limits set in the config (0 = no limit) as the controlled rates; nothing is throttled.
namespace WebSocketSharp.Bandwidth
{
    public class BandwidthConfig
    {
        public static BandwidthConfig Instance { get; } = new BandwidthConfig();

        public bool MonitoringEnabled { get; set; }
        public long DownloadBytesPerSecond { get; set; }
        public long UploadBytesPerSecond { get; set; }
        public int TrafficTurnoverInMinutes { get; set; }
    }

    public class BandwidthView
    {
        public static BandwidthView Instance { get; } = new BandwidthView();

        public long ControlledDownloadBytesPerSecond => Rate(BandwidthConfig.Instance.DownloadBytesPerSecond);
        public long ControlledUploadBytesPerSecond => Rate(BandwidthConfig.Instance.UploadBytesPerSecond);

        private static long Rate(long limit) => BandwidthConfig.Instance.MonitoringEnabled && limit > 0 ? limit : 0;
    }
}
