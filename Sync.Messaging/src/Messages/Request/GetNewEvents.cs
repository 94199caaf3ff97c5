/*
 * Request for new events under a sync ID. WorkspaceName is public but left out of the JSON, so
 * only ToString uses it.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class GetNewEvents : RequestMessage
    {
        public GetNewEvents(Guid syncId, string workspaceName)
        {
            TaskID = syncId;
            WorkspaceName = workspaceName;
        }

        [JsonIgnore]
        public string WorkspaceName { get; set; }

        public override string ToString()
        {
            return base.ToString() + " - WorkspaceName: [" + WorkspaceName + "]";
        }
    }
}
