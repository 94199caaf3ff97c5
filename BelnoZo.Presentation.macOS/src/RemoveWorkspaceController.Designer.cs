using Foundation;
using AppKit;
using System;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RemoveWorkspaceController")]
	public class RemoveWorkspaceController : BaseWindowController, IRemoveWorkspace
	{
		private NSString _strEmail = new NSString ();
		private NSString _strWorkspaceLabel = new NSString ();

		#region Constructors

		// Called when created from unmanaged code
		public RemoveWorkspaceController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RemoveWorkspaceController (NSCoder coder) : base (coder)
		{
		}

		public RemoveWorkspaceController() : base("RemoveWorkspace")
		{
		}

		// Loads another nib that has this window's controls (SuspendWorkspace)
		protected RemoveWorkspaceController(string pNibName) : base(pNibName)
		{
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion

		#region Override

		public event ClickEventHandler removeWorkspaceClicked;
		public event ClickEventHandler cancelClicked;

		#endregion

		#region Implementation IForm, IRemoveWorkspace

		public void SetWorkspaceLabel(string pLabel)
		{
			WorkspaceLabel = new NSString (pLabel);
		}

		public void SetAccount(string pAccount)
		{
			Email = new NSString (pAccount);
		}
		#endregion

		#region Properties
		[Export ("email")]
		public NSString Email {
			get {
				return _strEmail;
			}
			set {
				if (_strEmail != value) {
					WillChangeValue("email");
					if (null != _strEmail) 
					{
						_strEmail.Dispose();
					}
					
					_strEmail = value;
					DidChangeValue("email");
				}
			}
		}

		[Export ("workspacelabel")]
		public NSString WorkspaceLabel {
			get {
				return _strWorkspaceLabel;
			}
			set {
				if (_strWorkspaceLabel != value) {
					WillChangeValue("workspacelabel");
					if (null != _strWorkspaceLabel) 
					{
						_strWorkspaceLabel.Dispose();
					}
					
					_strWorkspaceLabel = value;
					DidChangeValue("workspacelabel");
				}
            }
		}
		#endregion

		#region Overrides
		protected override void Dispose(bool disposing)
		{
			// Clean-up code
			if (disposing)
			{
				ViewExtensions.SafeDispose(this, _strEmail, _strWorkspaceLabel);
			}

			// Pass "true" or "false" depending 
			// on if "Dispose" was called by the user
			// or by the Finalize.
			base.Dispose(disposing);
		}
		#endregion

		public new RemoveWorkspace Window {
			get { return (RemoveWorkspace)base.Window; }
		}

		#region Actions

		[Action ("btnCancelClicked:")]
		void btnCancelClicked (NSObject sender)
		{
			if (null != cancelClicked)
				cancelClicked();
		}

		[Action ("btnOKClicked:")]
		void btnOkClicked (NSObject sender)
		{
			if (null != removeWorkspaceClicked)
				removeWorkspaceClicked();
		}
		#endregion

		#region Releasing designer outlets
		void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
}
