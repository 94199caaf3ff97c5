/*
 * Declares the nib outlets of the add-account wizard controller. SetValidationStatus toggles the
 * spinner and the valid and invalid images, SetGuiStatus hands the step views to showView, and
 * AwakeFromNib sets up the logo and terms link. ReleaseDesignerOutlets is called from Dispose only
 * when disposing is true, and it passes each outlet to SafeDispose.
 */
namespace BelnoZo.Presentation.macOS
{
	using Foundation;
	using Logging;
	using BelnoZo.Presentation.Interfaces;
	using AppKit;
	using CoreAnimation;
	using CoreGraphics;
	using BelnoZo.Presentation.Interfaces.Properties;
	using BelnoZo.Branding;

	public partial class AddAccountWizardController : BaseWindowController, IAddAccountWizard
	{
		[Outlet]
		public NSProgressIndicator prgindicator { get; set; }
		[Outlet]
		public NSImageView imgValid { get; set; }
		[Outlet]
		public NSImageView imgInValid { get; set; }
		[Outlet]
		public NSView vwExisting { get; set; }
		[Outlet]
		public NSView vwExistingSaml { get; set; }
		[Outlet]
		public NSView vwNew { get; set; }
		[Outlet]
		public NSView vwNext { get; set; }
		[Outlet]
		public NSView vwConfirmed { get; set; }
		[Outlet]
		public NSView vwExpired { get; set; }
		[Outlet]
		public NSView vwEmail { get; set; }
		/// <summary>
		/// Bound under the explicit nib name "logo"; AwakeFromNib assigns its image and resizes
		/// that image to 210 by 40.
		/// </summary>
		[Outlet("logo")]
		public NSImageView Logo { get; set; }
		[Outlet]
		public NSButton btnResendConfirmation { get; set; }
		[Outlet]
		public BRABERIALinkButton lnkTermsOfService { get; set; }


		/// <summary>
		/// Runs from Dispose(true) after the string fields are released and before base.Dispose, so
		/// any outlet added above must also be listed here to be disposed with the controller.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose(prgindicator);
			this.SafeDispose(imgValid);
			this.SafeDispose(imgInValid);
			this.SafeDispose(vwExisting);
			this.SafeDispose(vwExistingSaml);
			this.SafeDispose(vwNew);
			this.SafeDispose(vwNext);
			this.SafeDispose(vwConfirmed);
			this.SafeDispose(vwExpired);
			this.SafeDispose(vwEmail);
			this.SafeDispose(Logo);
			this.SafeDispose(btnResendConfirmation);
			this.SafeDispose(lnkTermsOfService);
		}
    }
}
