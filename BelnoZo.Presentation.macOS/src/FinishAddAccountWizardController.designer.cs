using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("FinishAddAccountWizardController")]
	partial class FinishAddAccountWizardController
	{
		[Outlet]
		AppKit.NSTextField lblMessage { get; set; }

		[Outlet]
		AppKit.NSButton chkShowGettingStarted { get; set; }

		[Outlet]
		AppKit.NSView vwMarketing { get; set; }

		[Outlet]
		AppKit.NSTextField txtIndustry { get; set; }

		[Outlet]
		AppKit.NSComboBox cbBusinessSize { get; set; }

		[Outlet]
		AppKit.NSComboBox cbUserType { get; set; }

		[Outlet]
		AppKit.NSComboBox cbWorkLocation { get; set; }

		[Action ("btnCloseClicked:")]
		partial void btnCloseClicked (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose (lblMessage, chkShowGettingStarted, vwMarketing);
			this.SafeDispose (txtIndustry, cbBusinessSize, cbUserType, cbWorkLocation);
		}
	}
}
