/*
 * Quarantine contract: moving a file takes a full and a relative path, while deleting takes only
 * the relative path.
 */
namespace SyncLib.Replica
{
    public interface IQuarantineTask
    {
        void MoveToQuarantine(string path, string relativePath);

        bool DeleteFormQuarantine(string relativePath);
    }
}
