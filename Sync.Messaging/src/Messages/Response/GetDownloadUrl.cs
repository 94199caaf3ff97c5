/*
 * Response to a download URL request. The URI is sent as "uri", and only the three-argument
 * constructor sets it, so it is null otherwise.
 */
using System.Text.Json.Serialization;
using Messaging.Enum;
using Messaging.Response;

namespace Sync.Messaging.Messages.Response
{
    public class GetDownloadUrl : SyncResponseMessage
    {
        public GetDownloadUrl()
        {
        }

        public GetDownloadUrl(Guid id, ResponseCode pStatus) : base(id, pStatus)
        {
        }

        public GetDownloadUrl(Guid syncId, ResponseCode status, string uri) : base(syncId, status)
        {
            Uri = uri;
        }



        [JsonPropertyName("uri")]
        public string Uri { get; set; }
    }
}
