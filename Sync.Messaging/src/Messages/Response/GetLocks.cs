/*
 * Response listing locks, with Locks starting as an empty list. The constructor marked for
 * deserialization passes ResponseCode.Ok and stores the list as given, so a null argument leaves
 * Locks null.
 */
using System.Text.Json.Serialization;
using Messaging.Response;
using Sync.Shared.Messaging.Messages.Objects;

namespace Sync.Messaging.Messages.Response
{
    public class GetLocks : ResponseMessage
    {
        public GetLocks(Guid id, global::Messaging.Enum.ResponseCode pStatus) : base(id, pStatus)
        {
        }

        [JsonPropertyName("locks")] 
        public List<Lock> Locks { get; set; } = new();

        [JsonConstructor]
        public GetLocks(Guid ID, List<Sync.Shared.Messaging.Messages.Objects.Lock> locks) : base(ID, global::Messaging.Enum.ResponseCode.Ok)
        {
            Locks = locks;
        }
    }
}
