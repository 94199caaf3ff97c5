/*
 * Abstract base for responses whose type is fixed to Response; the status is held as an integer
 * serialized as statusCode, and Status exposes it as an enum.
 */
using System;
using Messaging.Enum;
using System.Text.Json.Serialization;

namespace Messaging.Response
{
    public abstract class ResponseMessage : Message, IResponseMessage
    {
        [JsonPropertyName("statusCode")] public int StatusCode { get; set; }

        [JsonIgnore]
        public ResponseCode Status
        {
            get => (ResponseCode)StatusCode;
            set => StatusCode = (int)value;
        }

        [JsonPropertyName("message")] public string Message { get; set; }

        public ResponseMessage(Guid id, ResponseCode pStatus) : base(MessageType.Response, id)
        {
            Status = pStatus;
        }

        public ResponseMessage(Guid id, ResponseCode pStatus, String pMessage) : base(MessageType.Response, id)
        {
            Status = pStatus;
            Message = pMessage;
        }

        /// <summary>
        /// Calls the parameterless base constructor, so Type must be set here to stay Response.
        /// </summary>
        protected ResponseMessage()
        {
            Type = MessageType.Response;
        }
    }
}
