/*
 * Holds the account and its GUI status passed to the FinishAddAccountWizard form, and compares two
 * such infos by both values.
 */
using System;
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo {
	public class FinishAddAccountWizardFormInfo : FormInfo {

		private BelnoZo.Presentation.Interfaces.GUIAccountStatus _objAccountStatus;
		private Account _objAccount;

		public FinishAddAccountWizardFormInfo(Account pAccount, BelnoZo.Presentation.Interfaces.GUIAccountStatus pAccountStatus) : base(DorneVioForm.FinishAddAccountWizard) {
			this._objAccount = pAccount;
			this._objAccountStatus = pAccountStatus;
		}

		public Account Account {
			get { return this._objAccount; }
		}

		public BelnoZo.Presentation.Interfaces.GUIAccountStatus AccountStatus {
			get { return this._objAccountStatus; }
		}

		/// <summary>
		/// Checks the status first, then the account, returning false at the first mismatch; Equals
		/// is called on the other info's fields, so those must be non-null.
		/// </summary>
		public override bool ContentEquals(FormInfo pInfo) {

			FinishAddAccountWizardFormInfo lInfo = pInfo as FinishAddAccountWizardFormInfo;
			if (lInfo == null) {
				return false;
			}
			if (!lInfo._objAccountStatus.Equals(this._objAccountStatus)) {
				return false;
			}			
			if (!lInfo._objAccount.Equals(this._objAccount)) {
				return false;
			}
			return true;
		}

	}

}
