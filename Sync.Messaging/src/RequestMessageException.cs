/*
 * Exception for a failed request message, optionally tied to the request's Guid. ID stays null
 * when either of the two constructors that take no Guid is used.
 */
namespace Sync.Messaging
{
    public class RequestMessageException : Exception
    {
        public RequestMessageException(string message)
            : base(message)
        {
        }

        public RequestMessageException(string message, Exception inner)
            : base(message, inner)
        { }

        public RequestMessageException(string message, Guid iD)
            : base(message)
        {
            this.ID = iD;
        }

        public RequestMessageException(string message, Exception inner, Guid iD)
            : base(message, inner)
        { 
            this.ID = iD;
        }

        public Guid? ID { get; private set; }
    }
}
