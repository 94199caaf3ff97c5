/*
 * Request to start a sync of a named workspace; the name is serialized and also appended to the
 * base ToString text.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class SyncRequest : RequestMessage
    {
        public SyncRequest(string workspaceName)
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
