/*
 * Request sending one node's details under a sync ID. The constructor converts the node to its
 * JSON form with ToJsonNodeInfo, and the workspace name is not serialized.
 */
using System.Text.Json.Serialization;
using IO;
using Messaging.Request;
using Sync.Node;
using Sync.Node.ExtensionMethods;

namespace Sync.Messaging.Messages.Request
{
    public class UpdateNode : RequestMessage
    {
        public UpdateNode()
        {
        }

        public UpdateNode(Guid syncId, INodeInfo node, string workspaceName)
        {
            TaskID = syncId;
            Node = node.ToJsonNodeInfo();
            WorkspaceName = workspaceName;
        }
        
        [JsonIgnore]
        private string WorkspaceName { get; set; }

        [JsonPropertyName("node")]
        public JsonNodeInfo Node { get; set; }
        
        public override string ToString()
        {
            // Reads Node.Path, so Node must be set here; the parameterless constructor leaves it
            // null.
            return base.ToString() + " - WorkspaceName: [" + WorkspaceName + "] - RelativePath: [" + Node.Path + "]";
        }
    }
}
