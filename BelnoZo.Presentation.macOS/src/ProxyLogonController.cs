/*
 * Controls the proxy logon window. It holds the user name and password as observable string
 * properties exported under the keys username and password. It keeps a NetworkCredential handed in
 * by setCredentials and returns it unchanged from getCredentials. It turns the window's OK and
 * Cancel button actions into the okClicked and cancelClicked events, and callers read the entered
 * values through getUserName and GetPassword.
 */
using Foundation;
using AppKit;
using System;
using System.Net;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	[Register ("ProxyLogonController")]
	public class ProxyLogonController : BaseWindowController, IProxyLogon
	{
		#region Variables
		private NSString _strUserName = new NSString ();
		private NSString _strPassword = new NSString();
		private NetworkCredential _objCredential;

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public ProxyLogonController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProxyLogonController (NSCoder coder) : base (coder)
		{
		}

		public ProxyLogonController() : base("ProxyLogon")
		{
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Runs after the base call, once the nib's outlets are connected, so ProxyImage refers
			// to the image view.
			ProxyImage.Image = Icons.Instance.icon_Proxy;
		}
		#endregion

		#region Override

		public event ClickEventHandler okClicked;
		public event ClickEventHandler cancelClicked;

		#endregion

		#region Implementation IForm
		
		public string getUserName()
		{
			return UserName;
		}
		
		public string GetPassword()
		{
			return Password;
		}

		public void setCredentials(NetworkCredential pValue)
		{
			// The credential is only stored; it is not built from or kept in step with UserName
			// and Password.
			_objCredential = pValue;
		}

		public NetworkCredential getCredentials()
		{
			return _objCredential;
		}

		public void setUrl(string pValue)
		{
		}
		#endregion

		#region Properties
		[Export ("username")]
		public NSString UserName {
			get {
				return _strUserName;
			}
			set {
				// Assigning the same instance does nothing. Otherwise the change is wrapped in
				// WillChangeValue/DidChangeValue so bound controls refresh, and the old NSString
				// is disposed because this controller owns it.
				if (_strUserName != value) {
					WillChangeValue("username");
					if (null != _strUserName) 
					{
						_strUserName.Dispose();
					}
					
					_strUserName = value;
					DidChangeValue("username");
				}
			}
		}

		[Export ("password")]
		public NSString Password {
			get {
				return _strPassword;
			}
			set {
				if (_strPassword != value) {
					WillChangeValue("password");
					if (null != _strPassword) 
					{
						_strPassword.Dispose();
					}
					
					_strPassword = value;
					DidChangeValue("password");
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
				ViewExtensions.SafeDispose(this, _strUserName, _strPassword);
				ReleaseDesignerOutlets();
			}

			// Pass "true" or "false" depending 
			// on if "Dispose" was called by the user
			// or by the Finalize.
			base.Dispose(disposing);
		}
		#endregion

		public new ProxyLogon Window {
			get { return (ProxyLogon)base.Window; }
		}

		#region Outlets

		[Outlet ("imgProxy")]
		NSImageView ProxyImage {get;set;}
		#endregion

		#region Actions

		[Action ("btnCancelClicked:")]
		void CancelClicked (NSObject sender)
		{
			// An event with no subscribers is null, so the check avoids a NullReferenceException
			// when nobody listens.
			if (null != cancelClicked)
				cancelClicked();
		}

		[Action ("btnOKClicked:")]
		void OkClicked (NSObject sender)
		{
			if (null != okClicked)
				okClicked ();
		}
		#endregion

		#region Releasing designer outlets
		void ReleaseDesignerOutlets ()
		{
			if (ProxyImage != null) {
				ProxyImage.Dispose ();
				ProxyImage = null;
			}
		}
		#endregion
	}
}
