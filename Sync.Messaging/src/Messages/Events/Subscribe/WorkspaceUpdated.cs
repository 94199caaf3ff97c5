/*
 * Subscribe message naming the workspace and path whose update events are wanted; both are
 * serialized as workspaceName and path.
 */
using Messaging.Subscribe;
using System.Text.Json.Serialization;

namespace Sync.Messaging.Messages.Events.Subscribe
{
    public class WorkspaceUpdated : SubscribeMessage
    {
        public WorkspaceUpdated(string workspaceName, string path)
        {
            WorkspaceName = workspaceName;

            Path = path;
        }
        
        [JsonPropertyName("workspaceName")]
        public string WorkspaceName { get; set; }
        [JsonPropertyName("path")]
        public string Path { get; set; }
    }
}
