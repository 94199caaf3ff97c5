/*
 * Request reporting how a sync ended, tied to the sync by task ID: the outcome, whether it was a
 * full or path sync, and a list of problems. The workspace name is not serialized and shows only
 * in ToString.
 */
using System.Text.Json.Serialization;
using Messaging.Request;
using Sync.Messaging.Objects;

namespace Sync.Messaging.Messages.Request
{
    public class SyncReport : RequestMessage
    {
        public SyncReport(Guid syncId, string workspaceName, SyncResult syncResult, 
            SyncType syncType, List<SyncProblem> problems)
        {         
            TaskID = syncId;
            
            WorkspaceName = workspaceName;

            this.SyncResult = syncResult;
            this.SyncType = syncType;
            // The list reference is stored as passed, so a null argument leaves Problems null.
            Problems = problems;
        }

        [JsonIgnore]
        private string WorkspaceName { get; set; }
        [JsonPropertyName("syncResult")]
        public SyncResult SyncResult { get; set;  }
        [JsonPropertyName("syncType")]
        public SyncType SyncType { get; set; }
        [JsonPropertyName("problems")]
        public List<SyncProblem> Problems { get; set; }
        
        public override string ToString()
        {
            return base.ToString() + " - WorkspaceName: [" + WorkspaceName + "]";
        }
    }
}
