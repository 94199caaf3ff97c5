/*
 * Sends the account-confirmed check: the account name, password and location ID go to the base
 * message, and no body fields are added.
 */
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class CheckAccountConfirmedPipeMsg : BasePipeMsg
    {
        public CheckAccountConfirmedPipeMsg(string pAccountName, string pPassword, string pLocationID) : base(pAccountName, pPassword, pLocationID)
        {
            Task = "CheckAccountConfirmed";
        }
    }
}
