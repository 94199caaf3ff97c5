/*
 * Describes the AccountExpired form for one account; ContentEquals is true only for another
 * AccountExpiredFormInfo whose account is Equal to this one, which must be non-null.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class AccountExpiredFormInfo : FormInfo
    {
        private Account _objAccount;

        public AccountExpiredFormInfo(Account pAccount) : base(DorneVioForm.AccountExpired)
        {
            _objAccount = pAccount;
        }

        public Account Account
        {
            get { return _objAccount; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as AccountExpiredFormInfo;
            if (loInfo == null)
                return false;

            return _objAccount.Equals(loInfo._objAccount);
        }
    }
}
