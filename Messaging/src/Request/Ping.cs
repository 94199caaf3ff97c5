/*
 * A request with no payload; the base constructor gives it type Request and a fresh Guid.
 */
using Messaging.Enum;

namespace Messaging.Request
{
    public class Ping : RequestMessage
    {
        public Ping() : base()
        {
        }
    }
}
