/*
 * Request to delete a node at a relative path under a sync task ID. Of its own members, only path
 * and nodeType are serialized; the private, ignored workspace name appears only in ToString.
 */
using System.Text.Json.Serialization;
using IO;
using IO.Path;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class Delete : RequestMessage
    {
        private string _relativePath;

        public Delete(Guid syncId, string relativePath, NodeType nodeType, string workspaceName)
        {
            TaskID = syncId;

            RelativePath = relativePath;

            NodeType = nodeType;

            WorkspaceName = workspaceName;
        }
        
        [JsonIgnore]
        private string WorkspaceName { get; set; }

        [JsonPropertyName("path")]
        public string RelativePath
        {
            get { return _relativePath; }
            // The constructor assigns through this setter, so the stored path is always the
            // PathHelper-normalized form of the value given.
            set { _relativePath = PathHelper.NormalizeRelativePath(value); }
        }

        [JsonPropertyName("nodeType")]
        public NodeType NodeType { get; set; }
        
        public override string ToString()
        {
            return base.ToString() + " - WorkspaceName: [" + WorkspaceName + "] - RelativePath: [" + RelativePath + "]";
        }
    }
}
