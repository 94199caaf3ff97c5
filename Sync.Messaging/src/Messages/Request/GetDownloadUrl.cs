/*
 * Request for a download URL of one file under a task ID; the path is normalized on set and
 * serialized as "path".
 */
using System.Text.Json.Serialization;
using IO.Path;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class GetDownloadUrl : RequestMessage
    {
        private string _relativePath;

        public GetDownloadUrl(Guid taskId, string relativePath)
        {
            TaskID = taskId;
            RelativePath = relativePath;
        }

        [JsonPropertyName("path")]
        public string RelativePath
        {
            get { return _relativePath; }
            // The constructor assigns through this setter, so ToString prints the normalized path.
            set { _relativePath = PathHelper.NormalizeRelativePath(value);  }
        }
        
        public override string ToString()
        {
            return base.ToString() + " - RelativePath: [" + RelativePath + "]";
        }
    }
}
