/*
 * Pairs a sync error text with the path it concerns; SyncReport requests carry a list of these.
 */
namespace Sync.Messaging.Objects
{
    public class SyncProblem
    {
        public SyncProblem(string syncError, string path)
        {
            SyncError = syncError;
            
            Path = path;
        }

        public string Path { get; set; }
        public string SyncError { get; set; }
    }
}
