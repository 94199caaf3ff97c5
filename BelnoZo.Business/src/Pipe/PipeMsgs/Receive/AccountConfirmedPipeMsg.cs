/*
 * Parses the shared header from XML, then sets Task to "AccountConfirmed" regardless of the
 * header's Task.
 */
namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class AccountConfirmedPipeMsg : BasePipeMsg
    {
        public AccountConfirmedPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "AccountConfirmed";
        }
    }
}
