/*
 * Stands in for a virus scanner: both the synchronous and asynchronous scans report every path as
 * skipped without reading it.
 */
using Messaging;
using System.Threading.Tasks;

namespace SyncLib.Replica
{
    public class DummyVirusScanningTask : IVirusScanningTask
    {
        public IQuarantineTask Quarantine { get; }

        public VirusScanResult Scan(string pPath, string pRelativePath)
        {
            return VirusScanResult.Skipped;
        }

        public async Task<VirusScanResult> ScanAsync(string pPath, string pRelativePath)
        {
            await Task.Delay(0);
            return VirusScanResult.Skipped;
        }
    }
}
