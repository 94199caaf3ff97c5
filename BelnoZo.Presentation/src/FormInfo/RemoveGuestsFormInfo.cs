/*
 * Passes a workspace to the RemoveGuests form; ContentEquals matches another RemoveGuestsFormInfo
 * whose workspace Equals this one, and this workspace must be non-null for that call.
 */
using System;

namespace BelnoZo.Presentation.FormInfo {
	public class RemoveGuestsFormInfo : FormInfo {

		private BelnoZo.Business.Workspace _objWorkspace;
	
		public RemoveGuestsFormInfo(BelnoZo.Business.Workspace pWorkspace) : base(DorneVioForm.RemoveGuests) {
			this._objWorkspace = pWorkspace;
		}

		public BelnoZo.Business.Workspace Workspace {
			get { return this._objWorkspace; }
		}

		public override bool ContentEquals(FormInfo pInfo) {
			RemoveGuestsFormInfo lInfo = pInfo as RemoveGuestsFormInfo;
			if (lInfo == null) {
				return false;
			}
			return this._objWorkspace.Equals(lInfo._objWorkspace);
		}

	}

}
