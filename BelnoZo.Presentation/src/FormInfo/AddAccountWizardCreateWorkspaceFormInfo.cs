/*
 * Holds the details entered for a new account so they can be passed to the workspace-creation step
 * of the add-account wizard: email, password, first and last name, phone and an account status.
 * Values are set once in the constructor and exposed read-only. Content equality compares every
 * field except the password.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.FormInfo
{
    public class AddAccountWizardCreateWorkspaceFormInfo : FormInfo
    {
        private string _strFirstName;
        private string _strLastName;
        private string _strEmailAddress;
        private string _strPassword;
        private string _strPhone;
        private GUIAccountStatus _objAccountStatus;
        /// <summary>
        /// Parameters come email and password first, then names, phone and status, which differs
        /// from the field order, so callers must follow this order.
        /// </summary>
        public AddAccountWizardCreateWorkspaceFormInfo(string pEmailAddress, string pPassword, string pFirstName, string pLastName, string pPhone, GUIAccountStatus pAccountStatus) : base(DorneVioForm.AddAccountWizardCreateWorkspace)
        {
            _strEmailAddress = pEmailAddress;
            _strFirstName = pFirstName;
            _strLastName = pLastName;
            _strPassword = pPassword;
            _strPhone = pPhone;
            _objAccountStatus = pAccountStatus;
        }

        public string FirstName
        {
            get{return _strFirstName;}
        }

        public string LastName
        {
            get{return _strLastName;}
        }

        public string EmailAddress
        {
            get { return _strEmailAddress; }
        }

        public string Password
        {
            get { return _strPassword; }
        }

        public string Phone
        {
            get { return _strPhone; }
        }

        public GUIAccountStatus AccountStatus
        {
            get { return _objAccountStatus; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            AddAccountWizardCreateWorkspaceFormInfo objInfo = pInfo as AddAccountWizardCreateWorkspaceFormInfo;
            if (objInfo == null)
            {
                return false;
            }
            // Email, first name and last name use instance Equals, so each must be non-null on
            // this object or the call throws. The other side's value may be null and simply
            // compares unequal.
            if(!_strEmailAddress.Equals(objInfo._strEmailAddress))
            {
                return false;
            }
            if(!_strFirstName.Equals(objInfo._strFirstName))
            {
                return false;
            }
            if(!_strLastName.Equals(objInfo._strLastName))
            {
                return false;
            }
            if (!_objAccountStatus.Equals(objInfo._objAccountStatus))
            {
                return false;
            }
            // Phone uses the string operator instead, so two null phones count as equal.
            if(Phone != objInfo.Phone)
            {
                return false;
            }
            return true;
        }
    }
}
