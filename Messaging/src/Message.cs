// The message envelope base, written from its users (083 RequestMessage/ResponseMessage, SyncClient, 060 DTOs).
// Wire form: one UTF-8 JSON object per message, the envelope keys "id", "taskId", "name" and "type" (numbers of
// MessageName and MessageType) beside the payload properties (see MessageFactory).
using System;
using System.Text;
using System.Text.Json.Serialization;
using Messaging.Enum;

namespace Messaging
{
    public abstract class Message : IMessage
    {
        protected Message()
        {
            Format = MessageFormat.Json;
        }

        protected Message(MessageType pType, Guid pID) : this()
        {
            Type = pType;
            ID = pID;
        }

        /// <summary>Not on the wire: both formats are written as the same JSON.</summary>
        [JsonIgnore]
        public MessageFormat Format { get; set; }

        [JsonPropertyName("id")]
        public Guid ID { get; set; }

        [JsonPropertyName("taskId")]
        public Guid TaskID { get; set; }

        /// <summary>The MessageName of the class name; the other side picks the class by (Type, Name).</summary>
        [JsonPropertyName("name")]
        public MessageName Name => MessageFactory.NameOf(GetType());

        [JsonPropertyName("type")]
        public MessageType Type { get; protected internal set; }

        public byte[] GetBytes()
        {
            return Encoding.UTF8.GetBytes(MessageFactory.Serialize(this, true));
        }

        public string ToJson()
        {
            return MessageFactory.Serialize(this, false);
        }

        public override string ToString()
        {
            return string.Format("{0} {1} [{2}]", Type, Name, ID);
        }
    }
}
