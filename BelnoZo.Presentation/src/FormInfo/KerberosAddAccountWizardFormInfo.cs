/*
 * Carries the email, names, phone and account status for the KerberosAddAccountWizard form, and
 * treats two infos as equal only when all five values match.
 */
namespace BelnoZo.Presentation.FormInfo {
	public class KerberosAddAccountWizardFormInfo : FormInfo {

		private string _strEmailAddress;
		private string _strFirstName;
		private string _strLastName;
		private string _strPhone;
		private BelnoZo.Presentation.Interfaces.GUIAccountStatus _objAccountStatus;

		/// <summary>
		/// Leaves every field null, so two infos built this way compare equal in ContentEquals.
		/// </summary>
		public KerberosAddAccountWizardFormInfo() : base(DorneVioForm.KerberosAddAccountWizard) {}

		public KerberosAddAccountWizardFormInfo(string pEmail, string pFirstName, string pLastName, string pPhone, BelnoZo.Presentation.Interfaces.GUIAccountStatus pAccountStatus) : base(DorneVioForm.KerberosAddAccountWizard) {
			this._strEmailAddress = pEmail;
			this._strFirstName = pFirstName;
			this._strLastName = pLastName;
			this._strPhone = pPhone;
			this._objAccountStatus = pAccountStatus;
		}

		public string EmailAddress {
			get { return this._strEmailAddress; }
		}

		public string FirstName {
			get { return this._strFirstName; }
		}

		public string LastName {
			get { return this._strLastName; }
		}

		public string Phone {
			get { return this._strPhone; }
		}

		public BelnoZo.Presentation.Interfaces.GUIAccountStatus AccountStatus {
			get { return this._objAccountStatus; }
		}

		/// <summary>
		/// Returns false for null or another info type before any field is read.
		/// </summary>
		public override bool ContentEquals(FormInfo pInfo) {
			KerberosAddAccountWizardFormInfo lInfo = pInfo as KerberosAddAccountWizardFormInfo;
			if (lInfo == null) {
				return false;
			}
			if (lInfo._objAccountStatus != this._objAccountStatus) {
				return false;
			}
			// The string != operator compares contents and accepts null on either side, so a null
			// field matches only another null field, and an empty string does not match null.
			if (lInfo._strEmailAddress != this._strEmailAddress) {
				return false;
			}
			if (lInfo._strFirstName != this._strFirstName) {
				return false;
			}
			if (lInfo._strLastName != this._strLastName) {
				return false;
			}
			if (lInfo._strPhone != this._strPhone) {
				return false;
			}
			return true;
		}

	}

}
