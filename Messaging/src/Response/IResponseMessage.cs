/*
 * Response contract: a message with a text Message and a ResponseCode Status.
 */
using Messaging.Enum;

namespace Messaging.Response
{
    public interface IResponseMessage : IMessage
    {
        string Message { get; set; }
        ResponseCode Status { get; set; }

    }
}
