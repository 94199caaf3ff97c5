/*
 * Carries the account and the must-select-contacts flag for the EditYourContacts form, and decides
 * whether another form info describes the same content.
 */
using System;

namespace BelnoZo.Presentation.FormInfo {
	public class EditYourContactsFormInfo : FormInfo {

		private BelnoZo.Business.Account _objAccount;
		private bool _blnMustSelectContacts;
	
		public EditYourContactsFormInfo(BelnoZo.Business.Account pAccount, bool pMustSelectContacts) : base(DorneVioForm.EditYourContacts) {
			this._objAccount = pAccount;
			this._blnMustSelectContacts = pMustSelectContacts;
		}

		public BelnoZo.Business.Account Account {
			get { return this._objAccount; }
		}

		public bool MustSelectContacts {
			get { return this._blnMustSelectContacts; }
		}

		/// <summary>
		/// Returns true only for another EditYourContactsFormInfo whose Account is Equal to this
		/// one and whose flag matches; a null or any other type gives false through the as-cast.
		/// </summary>
		public override bool ContentEquals(FormInfo pInfo) {
			EditYourContactsFormInfo lInfo = pInfo as EditYourContactsFormInfo;
			if (lInfo == null) {
				return false;
			}
			if (!lInfo.Account.Equals(this._objAccount) || !lInfo.MustSelectContacts.Equals(this._blnMustSelectContacts)) {
				return false;
			}
            if (lInfo._blnMustSelectContacts != this.MustSelectContacts)
            {
                return false;
            }
			return true;
		}

	}

}
