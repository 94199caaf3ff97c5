/*
 * Echo response carrying text back along with an ID and a response status.
 */
using Messaging.Enum;
using System;

namespace Messaging.Response
{
    public class Echo : ResponseMessage
    {
        public string Text { get; set; }

        public Echo(Guid ID, ResponseCode status, string text) : base(ID, status)
        {
            Text = text;
        }
    }
}
