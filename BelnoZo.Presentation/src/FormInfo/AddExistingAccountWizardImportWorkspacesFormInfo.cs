/*
 * Carries an existing account and its account status to the workspace-import step of the
 * add-existing-account wizard. Both are fixed at construction and read through properties. Content
 * is equal only when the other object has this type and both the account and the status match.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.FormInfo
{
    public class AddExistingAccountWizardImportWorkspacesFormInfo : FormInfo
    {
        Account _objAccount;
        private GUIAccountStatus _objAccountStatus;
        public AddExistingAccountWizardImportWorkspacesFormInfo(Account pAccount, GUIAccountStatus pAccountStatus) : base(DorneVioForm.AddExistingAccountWizardImportWorkspaces)
        {
            _objAccount = pAccount;
            _objAccountStatus = pAccountStatus;
        }

        public Account Account
        {
            get { return _objAccount; }
        }
        
        public GUIAccountStatus AccountStatus
        {
            get { return _objAccountStatus; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            AddExistingAccountWizardImportWorkspacesFormInfo objInfo = pInfo as AddExistingAccountWizardImportWorkspacesFormInfo;
            if (objInfo == null)
            {
                return false;
            }
            // Calls Equals on this object's account, so a null account here throws instead of
            // returning false.
            if(!_objAccount.Equals(objInfo._objAccount))
            {
                return false;
            }
            if (!_objAccountStatus.Equals(objInfo._objAccountStatus))
            {
                return false;
            }
            return true;
        }
    }
}
