/*
 * Reply type for Ping that holds an ID and a response status.
 */
using Messaging.Enum;
using System;

namespace Messaging.Response
{
    public class Pong : ResponseMessage
    {
        public Pong(Guid ID, ResponseCode status) : base(ID, status)
        {
        }
    }
}
