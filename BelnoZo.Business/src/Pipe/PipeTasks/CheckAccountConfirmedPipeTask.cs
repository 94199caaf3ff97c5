/*
 * Asks whether an account has been confirmed and, on success, stores the confirmed flag and the
 * confirmation expiry on the account before saving it.
 */
using System;
using Utilities;
using BelnoZo.Data;
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public class CheckAccountConfirmedPipeTask : BasePipeTask<CheckAccountConfirmedPipeMsgResponse>, ICheckAccountConfirmedPipeTask
    {
        private Account _objAccount;

		public CheckAccountConfirmedPipeTask(Account pAccount)
        {
            _objAccount = pAccount;
			PipeMsg      = new CheckAccountConfirmedPipeMsg(pAccount.ServerUserName, pAccount.Password, Settings.LocationID.ToString());
        }

        public Account Account
        {
            get { return _objAccount; }
        }

        public override void RunHandler(CheckAccountConfirmedPipeMsgResponse pResponse)
        {
            if (pResponse.Success)
            {
				_objAccount.Confirmed = Boolean.Parse(pResponse.Confirmed);
				// Expiry is local now plus the returned seconds, so "3600" gives one hour from
				// now; both Parse calls throw on bad text, which Handle catches and reports, and
				// Update runs only when both succeed.
				_objAccount.ConfirmationExpiryDate = DateTime.Now.AddSeconds(int.Parse(pResponse.SecondsUntilExpiry));
				AccountFactory.getInstance().Update(_objAccount);
            }
        }
    }
}
