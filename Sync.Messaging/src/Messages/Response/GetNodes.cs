/*
 * Response carrying the requested nodes in JSON form, defaulting to an empty list.
 */
using System.Text.Json.Serialization;
using Messaging.Response;
using Sync.Node;

namespace Sync.Messaging.Messages.Response
{
    public class GetNodes : SyncResponseMessage
    {
        [JsonPropertyName("nodes")]
        public List<JsonNodeInfo> Nodes { get; set; } = new();
    }
}
