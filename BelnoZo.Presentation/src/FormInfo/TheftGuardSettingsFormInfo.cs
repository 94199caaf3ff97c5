/*
 * Carries an email address and two flags, named for getting started and for the add-account
 * wizard, for the theft-guard settings form.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class TheftGuardSettingsFormInfo : FormInfo
    {
        private string _strEmailAddress;
        private bool _blnShowGettingStarted;
        private bool _blnAddAccountWizard;

        public TheftGuardSettingsFormInfo(bool pShowGettingStarted, string pEmail, bool pAddAccountWizard) : base(DorneVioForm.TheftGuardSettings)
        {
            _strEmailAddress = pEmail;
            _blnShowGettingStarted = pShowGettingStarted;
            _blnAddAccountWizard = pAddAccountWizard;
        }

        public bool ShowGettingStarted
        {
            get { return _blnShowGettingStarted; }
        }

        public string EmailAddresss
        {
            get { return _strEmailAddress; }
        }

        public bool AddAccountWizard
        {
            get { return _blnAddAccountWizard; }
        }

        /// <summary>
        /// Returns true for any argument, even null or another form's info. The email and both
        /// flags are ignored.
        /// </summary>
        public override bool ContentEquals(FormInfo pInfo)
        {
            return true;
        }
    }
}
