using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("AddAccountWizardCreateWorkspaceController")]
	partial class AddAccountWizardCreateWorkspaceController
	{
		[Outlet]
		AppKit.NSButton chkTeamFileserver { get; set; }

		[Outlet]
		AppKit.NSTextField txtTeamFileserver { get; set; }

		[Outlet]
		AppKit.NSProgressIndicator prgTeamBusy { get; set; }

		[Outlet]
		AppKit.NSImageView imgTeamValid { get; set; }

		[Outlet]
		AppKit.NSImageView imgTeamInValid { get; set; }

		[Outlet]
		AppKit.NSButton chkPersonalFileserver { get; set; }

		[Outlet]
		AppKit.NSTextField txtPersonalFileserver { get; set; }

		[Outlet]
		AppKit.NSProgressIndicator prgPersonalBusy { get; set; }

		[Outlet]
		AppKit.NSImageView imgPersonalValid { get; set; }

		[Outlet]
		AppKit.NSImageView imgPersonalInValid { get; set; }

		[Outlet]
		AppKit.NSButton btnContinue { get; set; }

		[Action ("btnContinueClicked:")]
		partial void btnContinueClicked (NSObject sender);

		[Action ("btnCancelClicked:")]
		partial void btnCancelClicked (NSObject sender);

		[Action ("lnkMoreInfoClicked:")]
		partial void lnkMoreInfoClicked (NSObject sender);

		[Action ("chkTeamFileserverClicked:")]
		partial void chkTeamFileserverClicked (NSObject sender);

		[Action ("chkPersonalFileserverClicked:")]
		partial void chkPersonalFileserverClicked (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose (chkTeamFileserver, txtTeamFileserver, prgTeamBusy, imgTeamValid, imgTeamInValid);
			this.SafeDispose (chkPersonalFileserver, txtPersonalFileserver, prgPersonalBusy, imgPersonalValid, imgPersonalInValid, btnContinue);
		}
	}
}
