/*
 * Passes a workspace to the WorkspaceSubscribers form and matches infos by workspace identity.
 */
namespace BelnoZo.Presentation.FormInfo {
	public class WorkspaceSubscribersFormInfo : FormInfo {

		private BelnoZo.Business.Workspace _objWorkspace;
	
		public WorkspaceSubscribersFormInfo(BelnoZo.Business.Workspace pWorkspace) : base(DorneVioForm.WorkspaceSubscribers) {
			_objWorkspace = pWorkspace;
		}

		public BelnoZo.Business.Workspace Workspace {
			get { return this._objWorkspace; }
		}

		public override bool ContentEquals(FormInfo pInfo) {
			WorkspaceSubscribersFormInfo lInfo = pInfo as WorkspaceSubscribersFormInfo;
			if (lInfo == null) {
				return false;
			}			
			// The casts to object force reference comparison, so two distinct Workspace objects
			// that Equals would treat as the same still count as different; two null workspaces
			// match.
			if ((object)lInfo.Workspace != (object)this._objWorkspace) {
				return false;
			}
			return true;
		}

	}

}
