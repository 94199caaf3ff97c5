/*
 * Base reply holding a Status and a Message. The XML constructor ignores its node, so every
 * response offers the (Status, string, XmlNode) signature that ResponseFactory calls.
 */
using System.Xml;

namespace ClientAPI.Response
{
    public class Response : IResponse
    {
        public Response(Status status, string message)
        {
            Status = status;
            Message = message;
        }

        public Response(Status status, string message, XmlNode xml)
           : this(status, message)
        {

        }

        public Status Status { get; set; }

        public string Message { get; set; }
    }
}
