/*
 * Response to a sync request. It says whether the sync may go ahead and why, gives the sync ID,
 * and says whether a full sync is required, with its reason. TransferType defaults to Uri unless
 * it is set.
 */
using System.Text.Json.Serialization;
using Messaging.Enum;
using Messaging.Response;
using Sync.Messaging.Enum;

namespace Sync.Messaging.Messages.Response
{
    public class SyncRequest : ResponseMessage
    {
        [JsonPropertyName("transferType")]
        public TransferType TransferType { get; set; } = TransferType.Uri;

        public SyncRequest()
        {
        }

        public SyncRequest(Guid id, ResponseCode pStatus) : base(id, pStatus)
        {
        }

        /// <summary>
        /// Sets the sync ID and the permission fields. FullSyncRequired stays false and its reason
        /// stays null unless they are assigned afterwards.
        /// </summary>
        public SyncRequest(Guid id, ResponseCode status, string syncId, bool allowed, string reason) : base(id, status)
        {
            SyncId = syncId;
            Allowed = allowed;
            Reason = reason;
        }
        
        [JsonPropertyName("allowed")]
        public bool Allowed { get; set; }
        [JsonPropertyName("reason")]
        public string? Reason { get; set; }
        [JsonPropertyName("fullSyncRequired")]
        public bool FullSyncRequired { get; set; }
        [JsonPropertyName("fullSyncRequiredReason")]
        public string? FullSyncRequiredReason { get; set; }
        [JsonPropertyName("syncId")]
        public string? SyncId { get; set; }
    }
}
