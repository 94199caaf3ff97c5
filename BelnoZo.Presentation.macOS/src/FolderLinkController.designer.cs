#pragma warning disable 1591

namespace BelnoZo.Presentation.macOS
{
	[Foundation.Register ("FolderLinkController")]
	partial class FolderLinkController
	{
		[Foundation.Action ("btnOKClicked:")]
		partial void btnOKClicked (Foundation.NSObject sender);

		[Foundation.Action ("btnCancelClicked:")]
		partial void btnCancelClicked (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
