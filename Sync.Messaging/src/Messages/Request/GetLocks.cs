/*
 * Request for all locks in a workspace; the workspace name is serialized and also appended to the
 * base ToString text.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class GetLocks : RequestMessage
    {
        public GetLocks(string workspaceName)
        {
            WorkspaceName = workspaceName;
        }
        
        [JsonPropertyName("workspaceName")]
        public string WorkspaceName { get; set; }
        
        public override string ToString()
        {
            return base.ToString() + " - WorkspaceName: [" + WorkspaceName + "]";
        }
    }
}
