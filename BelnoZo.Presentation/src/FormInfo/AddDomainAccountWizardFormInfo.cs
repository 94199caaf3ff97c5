/*
 * Holds the data that opens the domain account wizard: an e-mail address, an optional domain user
 * name and password, and an account status, all fixed when the object is built, plus a token that
 * can be set later. ContentEquals lets callers tell whether two instances describe the same wizard
 * content.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.FormInfo
{
    /// <summary>
    /// Information for the account wizard
    /// </summary>
    public class AddDomainAccountWizardFormInfo : FormInfo
    {
        /// <summary>
        /// These fields are assigned only in the constructors, so any value a constructor does not
        /// take stays null, or the default for the status.
        /// </summary>
        private string _strEmailAddress;
        private string _strDomainusername;
        private string _strPassword;
        private GUIAccountStatus _objAccountStatus;

        /// <summary>
        /// Leaves every field unset, so the getters return null and AccountStatus returns its
        /// default value.
        /// </summary>
        public AddDomainAccountWizardFormInfo() : base(DorneVioForm.AddDomainAccountWizard)
        {
        }


        /// <summary>
        /// Used when only the e-mail and status are known, so DomainUsername and Password stay
        /// null.
        /// </summary>
        public AddDomainAccountWizardFormInfo(string pEmail, GUIAccountStatus pAccountStatus)
            : base(DorneVioForm.AddDomainAccountWizard)
        {
            _strEmailAddress = pEmail;
            _objAccountStatus = pAccountStatus;
        }

        public AddDomainAccountWizardFormInfo(string pDomainUsername, string pPassword, string pEmail, GUIAccountStatus pAccountStatus)
            : base(DorneVioForm.AddDomainAccountWizard)
        {
            _strDomainusername = pDomainUsername;
            _strPassword = pPassword;
            _strEmailAddress = pEmail;
            _objAccountStatus = pAccountStatus;
        }


        public string EmailAddress { get { return _strEmailAddress; } }
        public string DomainUsername { get { return _strDomainusername; } }
        public string Password { get { return _strPassword; } }
        public string Token { get; set; }



        public GUIAccountStatus AccountStatus { get { return _objAccountStatus; } }

        /// <summary>
        /// Returns false for null or any other FormInfo type. Otherwise it compares status, e-mail,
        /// user name and password, with string == comparing values. Token is left out, so two infos
        /// that differ only in Token are equal.
        /// </summary>
        public override bool ContentEquals(FormInfo pInfo)
        {
            var other = pInfo as AddDomainAccountWizardFormInfo;
            if (other == null) return false;

            if (other.AccountStatus != _objAccountStatus) return false;
            if (other.EmailAddress != _strEmailAddress) return false;
            if (other.DomainUsername != _strDomainusername) return false;
            if (other.Password != _strPassword) return false;

            return true;
        }
    }
}
