/*
 * Request for node data on a list of paths under a sync ID; the paths are serialized, while the
 * workspace name, set once by the constructor, is not.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class GetNodes : RequestMessage
    {
        public GetNodes(Guid syncId, List<string> paths, string workspaceName)
        {
            this.WorkspaceName = workspaceName;

            TaskID = syncId;

            Paths = paths;
        }

        [JsonIgnore]
        private string WorkspaceName { get;  }

        [JsonPropertyName("paths")]
        public List<string> Paths { get; set; }
        
        public override string ToString()
        {
            // Prints the number of paths rather than the paths themselves, and needs Paths to be
            // non-null because Count is read.
            return base.ToString() + string.Format(" - WorkspaceName: [{0}] - Paths: [{1}]", WorkspaceName, Paths.Count);
        }
    }
}
