/*
 * Describes the AccountConfirmation form for one account and a day count; two such descriptors
 * have equal content only when both the day counts and the accounts match.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class AccountConfirmationFormInfo : FormInfo
    {
        private Account _objAccount;
        private int _intDaysLeft;

        public AccountConfirmationFormInfo(Account pAccount, int pDaysLeft) : base(DorneVioForm.AccountConfirmation)
        {
            _objAccount = pAccount;
            _intDaysLeft = pDaysLeft;
        }

        public Account Account
        {
            get { return _objAccount; }
        }

        public int DaysLeft
        {
            get { return _intDaysLeft; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as AccountConfirmationFormInfo;
            if (loInfo == null)
                return false;

            if (!_intDaysLeft.Equals(loInfo._intDaysLeft))
                return false;

            // Equals is called on this instance's account, so the account must be non-null here.
            return _objAccount.Equals(loInfo._objAccount);
        }
    }
}
