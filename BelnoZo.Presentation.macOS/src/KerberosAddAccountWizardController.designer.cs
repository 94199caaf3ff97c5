using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("KerberosAddAccountWizardController")]
	partial class KerberosAddAccountWizardController
	{
		[Outlet]
		AppKit.NSTextField lblUsername { get; set; }

		[Outlet]
		AppKit.NSTextField txtEmail { get; set; }

		[Outlet]
		AppKit.NSTextField txtFirstName { get; set; }

		[Outlet]
		AppKit.NSTextField txtLastName { get; set; }

		[Outlet]
		AppKit.NSButton btnResendConfirmation { get; set; }

		[Outlet]
		AppKit.NSButton btnResendInvitation { get; set; }

		[Outlet]
		AppKit.NSProgressIndicator prgindicator { get; set; }

		[Outlet]
		AppKit.NSImageView imgValid { get; set; }

		[Outlet]
		AppKit.NSImageView imgInValid { get; set; }

		[Action ("btnContinueClicked:")]
		partial void btnContinueClicked (NSObject sender);

		[Action ("btnCancelClicked:")]
		partial void btnCancelClicked (NSObject sender);

		[Action ("btnRetryClicked:")]
		partial void btnRetryClicked (NSObject sender);

		[Action ("btnRetryAccountSearchClicked:")]
		partial void btnRetryAccountSearchClicked (NSObject sender);

		[Action ("btnResendConfirmationClicked:")]
		partial void btnResendConfirmationClicked (NSObject sender);

		[Action ("btnResendInvitationClicked:")]
		partial void btnResendInvitationClicked (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose (lblUsername, txtEmail, txtFirstName, txtLastName, btnResendConfirmation, btnResendInvitation);
			this.SafeDispose (prgindicator, imgValid, imgInValid);
		}
	}
}
