/*
 * Carries the entries of the AddAccountWizard form: an email, three password fields, first and
 * last names and a GUIAccountStatus, all fixed at construction, plus Token and AuthMethod, which
 * stay settable afterwards. The parameterless constructor leaves every field null or default.
 * ContentEquals decides whether two descriptors show the same wizard content by comparing the
 * status, email and names only.
 */
using Accounts;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.FormInfo
{
    public class AddAccountWizardFormInfo : FormInfo
    {
        public AddAccountWizardFormInfo() : base(DorneVioForm.AddAccountWizard)
        {
        }
        /// <summary>
        /// Stores the values as given with no checks, so null strings are kept and later compare
        /// equal to other nulls.
        /// </summary>
        public AddAccountWizardFormInfo(string pEmail, string pPassword, string pCreatePassword, string pConfirmPassword, string pFirstName, string pLastName, GUIAccountStatus pAccountStatus) : base(DorneVioForm.AddAccountWizard)
        {
            _strEmailAddress = pEmail;
            _strPassword = pPassword;
            _strCreatePassword = pCreatePassword;
            _strConfirmPassword = pConfirmPassword;
            _strFirstName = pFirstName;
            _strLastName = pLastName;
            _objAccountStatus = pAccountStatus;
        }

        private string _strEmailAddress;
        private string _strPassword;
        private string _strCreatePassword;
        private string _strConfirmPassword;
        private string _strFirstName;
        private string _strLastName;
        private GUIAccountStatus _objAccountStatus;


        public string EmailAddress
        {
            get { return _strEmailAddress; }
        }

        public string Password
        {
            get { return _strPassword; }
        }

        public string CreatePassword
        {
            get { return _strCreatePassword; }
        }

        public string ConfirmPassword
        {
            get { return _strConfirmPassword; }
        }

        public string FirstName
        {
            get { return _strFirstName; }
        }

        public string LastName
        {
            get { return _strLastName; }
        }

        public GUIAccountStatus AccountStatus
        {
            get { return _objAccountStatus; }
        }

        public string Token
        {
            get;

            set;
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as AddAccountWizardFormInfo;
            if (loInfo == null)
                return false;

            // Passwords, Token and AuthMethod are left out of the comparison, so two descriptors
            // that differ only there count as equal content; string != compares by value, so two
            // separately built strings with the same characters match.
            if (loInfo._objAccountStatus != this._objAccountStatus)
                return false;

            if (loInfo._strEmailAddress != this._strEmailAddress)
                return false;

            if (loInfo._strFirstName != this._strFirstName)
                return false;

            if (loInfo._strLastName != this._strLastName)
                return false;

            return true;
        }

        public AuthMethod AuthMethod { get; set; }
    }
}
