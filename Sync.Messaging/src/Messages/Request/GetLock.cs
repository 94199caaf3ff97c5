/*
 * Request for a lock on one path in a workspace. Both fields are serialized, and unlike Delete,
 * the path is stored as given, with no PathHelper normalization.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class GetLock : RequestMessage
    {
        public GetLock(string workspaceName, string path)
        {
            WorkspaceName = workspaceName;

            Path = path;
        }
        [JsonPropertyName("workspaceName")]
        public string WorkspaceName { get; set; }
        [JsonPropertyName("path")]
        public string Path { get; set; }
        
        public override string ToString()
        {
            return base.ToString() + " - WorkspaceName: [" + WorkspaceName + "] - Path: [" + Path + "]";
        }
    }
}
