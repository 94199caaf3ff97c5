/*
 * Passes a workspace to the ReinvitePendingGuests form and compares infos by that workspace's
 * Equals.
 */
using System;

namespace BelnoZo.Presentation.FormInfo {
	public class ReinvitePendingGuestsFormInfo : FormInfo {

		private BelnoZo.Business.Workspace _objWorkspace;
	
		public ReinvitePendingGuestsFormInfo(BelnoZo.Business.Workspace pWorkspace) : base(DorneVioForm.ReinvitePendingGuests) {
			this._objWorkspace = pWorkspace;
		}

		public BelnoZo.Business.Workspace Workspace {
			get { return this._objWorkspace; }
		}

		public override bool ContentEquals(FormInfo pInfo) {
			ReinvitePendingGuestsFormInfo lInfo = pInfo as ReinvitePendingGuestsFormInfo;
			if (lInfo == null) {
				return false;
			}
			// Equals is called on this info's workspace, so the constructor must not have been
			// given null.
			return this._objWorkspace.Equals(lInfo._objWorkspace);
		}

	}

}
