using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RequestPasswordController")]
	partial class RequestPasswordController
	{
		[Outlet]
		AppKit.NSTextField lblMessage { get; set; }

		[Outlet]
		AppKit.NSSecureTextField txtPassword { get; set; }

		[Action ("btnOKClicked:")]
		partial void btnOKClicked (NSObject sender);

		[Action ("btnCancelClicked:")]
		partial void btnCancelClicked (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose (lblMessage, txtPassword);
		}
	}
}
