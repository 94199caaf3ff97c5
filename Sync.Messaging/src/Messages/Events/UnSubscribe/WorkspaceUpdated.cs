/*
 * Unsubscribe counterpart of the subscribe message, carrying the same workspace name and path
 * under the same JSON names.
 */
using System.Text.Json.Serialization;
using Messaging.UnSubscribe;

namespace Sync.Messaging.Messages.Events.UnSubscribe
{
    public class WorkspaceUpdated : UnSubscribeMessage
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
