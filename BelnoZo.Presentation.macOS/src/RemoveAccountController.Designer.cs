using Foundation;
using AppKit;
using System;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RemoveAccountController")]
	public class RemoveAccountController : BaseWindowController, IRemoveAccount
	{
		private NSString _strEmail = new NSString ();

		#region Constructors

		// Called when created from unmanaged code
		public RemoveAccountController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RemoveAccountController (NSCoder coder) : base (coder)
		{
		}

		public RemoveAccountController() : base("RemoveAccount")
		{
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion

		#region Override

		public event ClickEventHandler okClicked;
		public event ClickEventHandler cancelClicked;


		#endregion
		
		#region Implementation IForm, IRemoveAccount

		public void SetEmailAddress(string pValue)
		{
			Email = new NSString (pValue);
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

		[Export ("accountemailcolor")]
		public NSColor AccountEmailColor {
			get {
				return NSColor.Blue;
			}
		}
		#endregion

		#region Overrides
		protected override void Dispose(bool disposing)
		{
			// Clean-up code
			if (disposing)
			{
				ViewExtensions.SafeDispose(this, _strEmail);
			}

			// Pass "true" or "false" depending 
			// on if "Dispose" was called by the user
			// or by the Finalize.
			base.Dispose(disposing);
		}
		#endregion

		public new RemoveAccount Window {
			get { return (RemoveAccount)base.Window; }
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
			if (null != okClicked)
				okClicked ();
		}
		#endregion

		#region Releasing designer outlets
		void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
}
