/*
 * Response holding new events as DTOs serialized under "events"; Events converts them into
 * database Event models when it is read.
 */
using System.Text.Json.Serialization;
using Messaging.Enum;
using Messaging.Response;
using Sync.Messaging.Objects;
using SyncLib.DB.Models;
using DaldeNor;

namespace Sync.Messaging.Messages.Response
{
    public class GetNewEvents : ResponseMessage
    {
        public GetNewEvents(Guid id, ResponseCode pStatus) : base(id, pStatus)
        {
        }

        [JsonPropertyName("events")]
        public List<EventDto> EventDtos { get; set; } = new();

        [JsonConstructor]
        public GetNewEvents(Guid ID, ResponseCode status, List<EventDto> eventDtos) : base(ID, status)
        {
            EventDtos = eventDtos;
        }

        [JsonIgnore]
        public List<Event> Events => EventDtos?.Select(ConvertToEvent).ToList() ?? new List<Event>();

        /// <summary>
        /// Copies the path and location ID, turns both enums into their member names through
        /// ToString, and converts the Created value with UnixTimeStamp.UnixTimeToDateTime.
        /// </summary>
        private static Event ConvertToEvent(EventDto dto)
        {
            return new Event
            {
                Path = dto.Path,
                NodeType = dto.NodeType.ToString(),
                EventType = dto.EventType.ToString(),
                LocationId = dto.LocationId,
                CreationDstamp = UnixTimeStamp.UnixTimeToDateTime(dto.Created)
            };
        }
    }
}
