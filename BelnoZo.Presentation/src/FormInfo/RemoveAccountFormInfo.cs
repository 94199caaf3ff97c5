/*
 * Carries the account to be removed by the remove-account form.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class RemoveAccountFormInfo : FormInfo
    {
        private Account _objAccount;

        public RemoveAccountFormInfo(Account pAccount) : base(DorneVioForm.RemoveAccount)
        {
            _objAccount = pAccount;
        }

        public Account Account
        {
            get { return _objAccount; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            RemoveAccountFormInfo info = pInfo as RemoveAccountFormInfo;

            if (info == null)
            {
                return false;
            }

            // The same account by Account.Equals means the same form. Any other FormInfo type
            // gives false, and a null account in this info throws.
            return _objAccount.Equals(info._objAccount);
        }
    }
}
