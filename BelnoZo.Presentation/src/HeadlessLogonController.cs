using System.Collections.Generic;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.FormInfo;
using Logging;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Written from its caller (AppController.LogonHeadless, reached when every logged-off account may log on with
    /// its stored password): logs those accounts on without a form, the way LogonController does for a stored
    /// password (a session token from the logon API, then AccountTask's logon). An account that fails to log on gets
    /// the Logon form.
    /// </summary>
    public class HeadlessLogonController
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(HeadlessLogonController));
        private List<Account> _lstAccounts;

        public void initialise()
        {
            _lstAccounts = AccountFactory.getInstance().getLoggedOffAccounts();
        }

        /// <summary>Starts the logon of every account with a stored password; false when none had one.</summary>
        public bool loadAccount()
        {
            bool blnStarted = false;
            foreach (Account objAcc in _lstAccounts)
            {
                if (string.IsNullOrEmpty(objAcc.StoredPwdEnc))
                    continue;
                blnStarted = true;
                objAcc.Password = objAcc.StoredPwdEnc;
                if (!string.IsNullOrWhiteSpace(objAcc.Token))
                {
                    AccountTask.getInstance().logonAccount(objAcc);
                    continue;
                }

                LogonApiTask task = ApiTaskFactory.getInstance().CreateLogonApiTask(objAcc, objAcc.StoredPwdEnc);
                task.OnApiMsgHandled += (sender, e) =>
                {
                    if (e.Response.Success)
                    {
                        objAcc.Token = e.Response.Token;
                        AccountTask.getInstance().logonAccount(objAcc);
                    }
                    else
                    {
                        log.Info("Headless logon of " + objAcc.Email + " refused (" + e.Response.Status + "): showing the logon form.");
                        GUIManager.show(new LogonFormInfo());
                    }
                };
                task.sendAsync();
            }
            return blnStarted;
        }
    }
}
