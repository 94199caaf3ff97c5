using Foundation;
using System;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the SuspendWorkspace nib: the remove-workspace confirmation, asking to suspend.
	/// </summary>
	[Register ("SuspendWorkspace")]
	public class SuspendWorkspace : RemoveWorkspace
	{
		public SuspendWorkspace (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SuspendWorkspace (NSCoder coder) : base (coder)
		{
		}
	}

	/// <summary>
	/// The remove-workspace confirmation (account, workspace label, OK and Cancel) loaded from the
	/// SuspendWorkspace nib; its OK button suspends the workspace.
	/// </summary>
	[Register ("SuspendWorkspaceController")]
	public class SuspendWorkspaceController : RemoveWorkspaceController, ISuspendWorkspace
	{
		public event ClickEventHandler suspendWorkspaceClicked;

		// Called when created from unmanaged code
		public SuspendWorkspaceController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SuspendWorkspaceController (NSCoder coder) : base (coder)
		{
		}

		public SuspendWorkspaceController () : base ("SuspendWorkspace")
		{
			removeWorkspaceClicked += () => {
				if (null != suspendWorkspaceClicked)
					suspendWorkspaceClicked ();
			};
		}
	}
}
