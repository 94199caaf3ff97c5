using Foundation;
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the AddExistingAccountWizardImportWorkspaces nib.
	/// </summary>
	[Register ("AddExistingAccountWizardImportWorkspaces")]
	public class AddExistingAccountWizardImportWorkspaces : ActivateWorkspaces
	{
		public AddExistingAccountWizardImportWorkspaces (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AddExistingAccountWizardImportWorkspaces (NSCoder coder) : base (coder)
		{
		}
	}

	/// <summary>
	/// The add-account wizard's import step: the activate-workspaces list (workspaces, disk space,
	/// select all, import and cancel), whose import hands the selected labels and mount folders on.
	/// </summary>
	[Register ("AddExistingAccountWizardImportWorkspacesController")]
	public class AddExistingAccountWizardImportWorkspacesController : ActivateWorkspacesController, IAddExistingAccountWizardImportWorkspaces
	{
		public event genericEventHandler<Dictionary<string, string>> importClicked;

		// Called when created from unmanaged code
		public AddExistingAccountWizardImportWorkspacesController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AddExistingAccountWizardImportWorkspacesController (NSCoder coder) : base (coder)
		{
		}

		public AddExistingAccountWizardImportWorkspacesController () : base ("AddExistingAccountWizardImportWorkspaces")
		{
			activateClicked += (pWorkspaces) => {
				if (importClicked != null)
					importClicked (pWorkspaces);
			};
		}
	}
}
