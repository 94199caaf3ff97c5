/*
 * Request for file hashes under a task ID; the constructor leaves Paths null until the caller
 * assigns it.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class GetFileHash : RequestMessage
    {
        public GetFileHash(Guid taskId)
        {
            TaskID = taskId;
        }

        [JsonPropertyName("paths")]
        public List<string> Paths { get; set; }
    }
}
