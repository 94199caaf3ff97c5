using System;

using Foundation;
using AppKit;

using ErrorHandling;
using BelnoZo.Presentation;
using BelnoZo.Presentation.Helper;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	[Register ("NoClientSettingsController")]
	public class NoClientSettingsController : BaseWindowController, INoClientSettings
	{
		public event ClickEventHandler OkClicked;
		public event ClickEventHandler OpenProxySettingsClicked ;

		#region Constructors

		// Called when created from unmanaged code
		public NoClientSettingsController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public NoClientSettingsController (NSCoder coder) : base (coder)
		{
		}
		
		public NoClientSettingsController() : base("NoClientSettings")
		{
		}
		
		public override void AwakeFromNib()
		{
			// Localization
			btnClose.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.btnClose;
			btnProxy.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.DashboardSettings_gpbProxyCredentials;
			lblNoConnection.StringValue = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.API_ServerUnreachable;

			// Chain up
			base.AwakeFromNib();
		}
		#endregion
		
		#region Helper

		protected override void Dispose(bool disposing)
		{
			// Clean-up code
			if (disposing)
			{
				ReleaseDesignerOutlets();
			}
			
			// Pass "true" or "false" depending
			// on if "Dispose" was called by the user
			// or by the Finalize.
			base.Dispose(disposing);
		}
		#endregion

		public new NoClientSettings Window 
		{
			get { return (NoClientSettings)base.Window; }
		}

		#region Outlets

		[Outlet ("btnClose")]
		NSButton btnClose { get; set; }

		[Outlet ("btnProxy")]
		NSButton btnProxy { get; set; }

		[Outlet ("lblNoConnection")]
		NSTextField lblNoConnection { get; set; }
		#endregion

		#region Actions

		[Action ("btnClose:")]
		void btnCloseClicked(NSObject sender)
		{
			if (null != OkClicked)
				OkClicked();
		}

		[Action ("btnProxy:")]
		void btnProxyClicked(NSObject sender)
		{
			if (null != OpenProxySettingsClicked)
				OpenProxySettingsClicked();
		}
		#endregion

		#region Releasing designer outlets
		void ReleaseDesignerOutlets ()
		{
			if (btnClose != null) {
				btnClose.Dispose ();
				btnClose = null;
			}
			if (btnProxy != null) {
				btnProxy.Dispose ();
				btnProxy = null;
			}
			if (lblNoConnection != null) {
				lblNoConnection.Dispose ();
				lblNoConnection = null;
			}
		}
		#endregion
	}
}
