/*
 * Error response that passes its status and message straight to the base.
 */
namespace ClientAPI.Response
{
    public class Error : Response
    {
        public Error(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }
    }
}
