/*
 * Response to a lock request, carrying one lock. The constructor marked for deserialization passes
 * ResponseCode.Ok to the base, while the status constructor leaves Lock null.
 */
using System.Text.Json.Serialization;
using Messaging.Response;

namespace Sync.Messaging.Messages.Response
{
    public class GetLock : ResponseMessage
    {
        public GetLock(Guid id, global::Messaging.Enum.ResponseCode pStatus) : base(id, pStatus)
        {
        }

        [JsonPropertyName("lock")]
        public Sync.Shared.Messaging.Messages.Objects.Lock Lock { get; set; }

        [JsonConstructor]
        public GetLock(Guid id, Sync.Shared.Messaging.Messages.Objects.Lock @lock) : base(id, global::Messaging.Enum.ResponseCode.Ok)
        {
            Lock = @lock;
        }
    }
}
