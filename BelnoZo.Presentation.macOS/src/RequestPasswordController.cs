using System;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Asks the password of an account for a workspace. The account and workspace may be set before
	/// the nib is loaded; the message is written when it is.
	/// </summary>
	public partial class RequestPasswordController : BaseWindowController, IRequestPassword
	{
		private string _strEmail = string.Empty;
		private string _strLabel = string.Empty;

		// Called when created from unmanaged code
		public RequestPasswordController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RequestPasswordController (NSCoder coder) : base (coder)
		{
		}

		public RequestPasswordController () : base ("RequestPassword")
		{
		}

		public override void AwakeFromNib ()
		{
			ShowMessage ();
			base.AwakeFromNib ();
		}

		public new RequestPassword Window {
			get { return (RequestPassword)base.Window; }
		}

		#region IRequestPassword
		public event ClickEventHandler okClicked;
		public event ClickEventHandler cancelClicked;

		public void SetAccount (string pEmail)
		{
			_strEmail = pEmail;
			ShowMessage ();
		}

		public void SetWorkspace (string pLabel)
		{
			_strLabel = pLabel;
			ShowMessage ();
		}

		public string GetPassword ()
		{
			return txtPassword != null ? txtPassword.StringValue : string.Empty;
		}
		#endregion

		/// <summary>
		/// Either setter may come first; a value not set yet shows as empty.
		/// </summary>
		private void ShowMessage ()
		{
			if (lblMessage != null)
				lblMessage.StringValue = string.Format (LocalizedStrings.RequestPassword_Text, _strLabel, _strEmail);
		}

		partial void btnOKClicked (NSObject sender)
		{
			if (okClicked != null)
				okClicked ();
		}

		partial void btnCancelClicked (NSObject sender)
		{
			if (cancelClicked != null)
				cancelClicked ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				ReleaseDesignerOutlets ();
			base.Dispose (disposing);
		}
	}
}
