using Foundation;
using System.CodeDom.Compiler;

namespace BelnoZo.Presentation.macOS
{
	[Register ("GetWidgetController")]
	partial class GetWidgetController
	{
		[Action ("btnCancelClicked:")]
		partial void CancelClicked (Foundation.NSObject sender);

		[Outlet ("ListView")]
		AppKit.NSImageView ListView { get; set; }

		[Action ("btnOKClicked:")]
		partial void OkClicked (Foundation.NSObject sender);

		[Outlet ("ThumbView")]
		AppKit.NSImageView ThumbView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ListView != null) {
				ListView.Dispose ();
				ListView = null;
			}

			if (ThumbView != null) {
				ThumbView.Dispose ();
				ThumbView = null;
			}
		}
	}
}
