/*
 * Wire form of one event. NodeType and EventType are written as enum member names through
 * JsonStringEnumConverter, and Created holds the numeric time that the GetNewEvents response
 * converts to a DateTime.
 */
using System.Text.Json.Serialization;
using IO;
using SyncLib.DB;

namespace Sync.Messaging.Objects
{
    public class EventDto
    {
        [JsonPropertyName("path")]
        public string Path { get; set; }
        [JsonPropertyName("nodeType")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public NodeType NodeType { get; set; }
        [JsonPropertyName("eventType")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public EventType EventType { get; set; }
        [JsonPropertyName("locationId")]
        public string LocationId { get; set; }
        [JsonPropertyName("created")]
        public long Created { get; set; }
    }
}
