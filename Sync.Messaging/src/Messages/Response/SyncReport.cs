/*
 * Response to a sync report, carrying the seconds since the last update.
 */
using System.Text.Json.Serialization;
using Messaging.Enum;
using Messaging.Response;

namespace Sync.Messaging.Messages.Response
{
    public class SyncReport : ResponseMessage
    {
        /// <summary>
        /// The status-only constructor leaves SecondsSinceLastUpdate at 0.
        /// </summary>
        public SyncReport(Guid id, ResponseCode pStatus) : base(id, pStatus)
        {
        }

        [JsonConstructor]
        public SyncReport(Guid id, ResponseCode status, double secondsSinceLastUpdate) : base(id, status)
        {
            SecondsSinceLastUpdate = secondsSinceLastUpdate;
        }
        
        [JsonPropertyName("secondsSinceLastUpdate")]
        public double SecondsSinceLastUpdate { get; set; }
    }
}
