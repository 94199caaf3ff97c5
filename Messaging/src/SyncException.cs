/*
 * Exception that carries a ResponseCode and puts that code in front of its message text.
 */
using Messaging.Enum;
using System;

namespace Messaging
{
    public class SyncException : Exception
    {
        public ResponseCode Code { get; private set; }

        /// <summary>
        /// For example, code Disconnect with message "lost" gives "[Disconnect] lost".
        /// </summary>
        public override string Message => "[" + Code.ToString() + "] " + base.Message;

        public SyncException(ResponseCode pCode, string pMessage = "")
            : base(pMessage)
        {
            Code = pCode;
        }

        public SyncException(ResponseCode pCode, Exception e, string pMessage = "")
            : base(pMessage, e)
        {
            Code = pCode;
        }
    }
}
