/*
 * Request for the child nodes of a list of paths under a sync ID; only the paths are serialized.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Request
{
    public class GetChildNodes : RequestMessage
    {
        public GetChildNodes(Guid syncId, List<string> paths, string workspaceName)
        {
            this.WorkspaceName = workspaceName;

            TaskID = syncId;

            Paths = paths;
        }

        [JsonIgnore]
        private string WorkspaceName { get; }

        [JsonPropertyName("paths")]
        public List<string> Paths { get; set; }
        
        public override string ToString()
        {
            // Prints the path count rather than the paths, so Paths must be non-null here.
            return base.ToString() + string.Format(" - WorkspaceName: [{0}] - Path Count: [{1}]", WorkspaceName, Paths.Count);
        }
    }
}
