/*
 * Received AccountConfirmed message: the base parses the header, Task is set, and the body is not
 * read.
 */
namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class AccountConfirmedPipeMsg : BasePipeMsg
    {
        public AccountConfirmedPipeMsg(string xml) : base(xml)
        {
            this.Task = "AccountConfirmed";
        }
    }
}
