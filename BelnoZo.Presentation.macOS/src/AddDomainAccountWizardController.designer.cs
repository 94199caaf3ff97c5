using Foundation;
using System.CodeDom.Compiler;

namespace BelnoZo.Presentation.macOS
{
	[Register ("AddDomainAccountWizardController")]
	partial class AddDomainAccountWizardController
	{
		[Action ("btnContinueClicked:")]
		partial void btnContinueClicked (Foundation.NSObject sender);

		[Action ("btnRetryClicked:")]
		partial void btnRetryClicked (Foundation.NSObject sender);

        [Action("btnCancelClicked:")]
        partial void btnCancelClicked(Foundation.NSObject sender);  

        [Outlet ("prgindicator")]
        public AppKit.NSProgressIndicator prgindicator { get; set; }

        [Outlet ("imgValid")]
        public AppKit.NSImageView imgValid { get; set; }

        [Outlet ("imgInValid")]
        public AppKit.NSImageView imgInValid { get; set; }

        [Outlet ("vwEmail")]
		public AppKit.NSView vwEmail { get; set; }

        [Outlet ("logo")]
        public AppKit.NSImageView Logo { get; set; }

        [Outlet ("repeater")]
        public AppKit.NSImageView Repeater { get; set; }

        void ReleaseDesignerOutlets ()
		{
            this.SafeDispose(prgindicator, imgValid, imgInValid);
            this.SafeDispose(this.vwEmail, this.Logo, this.Repeater);
        }
	}
}
