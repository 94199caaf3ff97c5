/*
 * Passes a workspace to the UpgradeWorkspace form; two infos match when this workspace Equals the
 * other's, so this workspace must be non-null.
 */
using System;

namespace BelnoZo.Presentation.FormInfo {
	public class UpgradeWorkspaceFormInfo : FormInfo {

		private BelnoZo.Business.Workspace _objWorkspace;
	
		public UpgradeWorkspaceFormInfo(BelnoZo.Business.Workspace pWorkspace) : base(DorneVioForm.UpgradeWorkspace) {
			this._objWorkspace = pWorkspace;
		}

		public BelnoZo.Business.Workspace Workspace {
			get { return this._objWorkspace; }
		}

		public override bool ContentEquals(FormInfo pInfo) {
			UpgradeWorkspaceFormInfo lInfo = pInfo as UpgradeWorkspaceFormInfo;
			if (lInfo == null) {
				return false;
			}
			return this._objWorkspace.Equals(lInfo._objWorkspace);
		}

	}

}
