/*
 * A request carrying a text payload; the base constructor sets type Request and a new Guid.
 */
using Messaging.Enum;

namespace Messaging.Request
{
    public class Echo : RequestMessage
    {
        public string Text { get; set; }

        public Echo(string text) : base()
        {
            Text = text;
        }
    }
}
