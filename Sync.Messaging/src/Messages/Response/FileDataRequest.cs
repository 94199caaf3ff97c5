/*
 * Response to a file data request, holding the bytes read; System.Text.Json writes the byte array
 * as a Base64 string. The two-argument constructor leaves Data null.
 */
using System.Text.Json.Serialization;
using Messaging.Enum;
using Messaging.Response;

namespace Sync.Messaging.Messages.Response
{
    public class FileDataRequest : SyncResponseMessage
    {
        public FileDataRequest()
        {
        }
        public FileDataRequest(Guid id, ResponseCode pStatus) : base(id, pStatus)
        {
        }


        public FileDataRequest(Guid id, ResponseCode status, byte[] data) : base(id, status)
        {
            Data = data;
        }



        [JsonPropertyName("data")]
        public byte[] Data { get; set; }
    }
}
