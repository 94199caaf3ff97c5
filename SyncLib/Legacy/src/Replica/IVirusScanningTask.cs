/*
 * Scans a file given by its full and relative path, either blocking or as a Task, and exposes an
 * IQuarantineTask.
 */
using Messaging;
using System.Threading.Tasks;
using IO;

namespace SyncLib.Replica
{
    public interface IVirusScanningTask
    {
        IQuarantineTask Quarantine { get; }

        VirusScanResult Scan(string pPath, string pRelativePath);
        Task<VirusScanResult> ScanAsync(string pPath, string pRelativePath);
    }
}
