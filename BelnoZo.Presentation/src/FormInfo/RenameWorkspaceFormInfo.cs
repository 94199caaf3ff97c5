/*
 * Holds the workspace for the RenameWorkspace form and compares infos by the workspace's Equals.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
	public class RenameWorkspaceFormInfo : FormInfo
	{

		private BelnoZo.Business.Workspace _objWorkspace;

		public RenameWorkspaceFormInfo(BelnoZo.Business.Workspace pWorkspace) : base(DorneVioForm.RenameWorkspace)
		{
			this._objWorkspace = pWorkspace;
		}

		public BelnoZo.Business.Workspace Workspace
		{
			get { return this._objWorkspace; }
			// Unlike the other form infos here, Workspace can be replaced after construction,
			// which changes what ContentEquals compares.
			set { this._objWorkspace = value; }
		}

		public override bool ContentEquals(FormInfo pInfo)
		{
			RenameWorkspaceFormInfo lInfo = pInfo as RenameWorkspaceFormInfo;
			if (lInfo == null)
			{
				return false;
			}
			if (!this.Workspace.Equals(lInfo.Workspace))
			{
				return false;
			}
			return true;
		}
	}
}
