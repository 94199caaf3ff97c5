/*
 * Wraps the account for the ImportContacts form; two infos match when the other's Account Equals
 * this one.
 */
using System;

namespace BelnoZo.Presentation.FormInfo {
	public class ImportContactsFormInfo : FormInfo {

		private BelnoZo.Business.Account _objAccount;

		public ImportContactsFormInfo(BelnoZo.Business.Account pAccount) : base(DorneVioForm.ImportContacts) {
			this._objAccount = pAccount;
		}

		public BelnoZo.Business.Account Account {
			get { return this._objAccount; }
		}

		public override bool ContentEquals(FormInfo pInfo) {
			ImportContactsFormInfo lInfo = pInfo as ImportContactsFormInfo;
			if (lInfo == null) {
				return false;
			}
			// Equals is called on the other info's account, so that account must be non-null.
			if (!lInfo.Account.Equals(this._objAccount)) {
				return false;
			}
			return true;
		}

	}

}
