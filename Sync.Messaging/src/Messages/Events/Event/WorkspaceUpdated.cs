/*
 * Event message reporting a change to a path in a workspace, with the kind of change and a
 * location ID. The constructor fills all four properties, and the attributes fix their JSON names.
 * WorkspaceUpdatedEventArgs wraps an instance to hand it to subscribers.
 */
using System.Text.Json.Serialization;
using Messaging.Event;
using Sync.Messaging.Enum;

namespace Sync.Messaging.Messages.Events.Event
{
    public class WorkspaceUpdated : EventMessage
    {
        public WorkspaceUpdated(string workspaceName, WorkspaceUpdatedType updatedType, string path, string locationId)
        {
            WorkspaceName = workspaceName;

            Path = path;
            
            LocationID = locationId;
            
            UpdatedType = updatedType;
        }
        
        [JsonPropertyName("workspaceName")]
        public string WorkspaceName { get; set; }
        [JsonPropertyName("path")]
        public string Path { get;set; }
        [JsonPropertyName("locationId")]
        public string LocationID { get; set; }
        [JsonPropertyName("updatedType")]
        public WorkspaceUpdatedType UpdatedType { get; set; }
    }
}
