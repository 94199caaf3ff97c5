/*
 * Notification for rejected credentials; it has no help link, and a click logs off the account
 * when exactly one is logged on and then always shows the logon form.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;

namespace BelnoZo.Presentation.Notifications
{
    public class InvalidCredentialsNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.INVALID_CREDENTIALS; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url
        {
            // Empty, so this notification never offers a FAQ page.
            get { return string.Empty; }
            set { }
        }

        public override void onClick()
        {
            // Logoff / go offline
            List<Account> accounts = AccountFactory.getInstance().getLoggedOnAccounts();
            // Only a single logged-on account is logged off; with zero, or two or more, nobody is
            // logged off, yet the logon form is still shown.
            if (accounts.Count == 1)
            {
                AccountTask.getInstance().logoffAccount(accounts[0], true);
            }

            GUIManager.show(new LogonFormInfo());
        }
    }
}
