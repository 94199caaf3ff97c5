/*
 * Error response made through the parameterless ResponseMessage constructor; it takes no ID or
 * status.
 */
namespace Messaging.Response
{
    public class Error : ResponseMessage
    {
        public Error() : base()
        {
        }
    }
}
