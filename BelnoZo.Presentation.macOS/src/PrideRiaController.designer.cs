#pragma warning disable 1591

namespace BelnoZo.Presentation.macOS
{
	[Foundation.Register ("PrideRiaController")]
	partial class PrideRiaController
	{
		[Foundation.Outlet]
		AppKit.NSButton allowDownloadingCheckBox { get; set; }

		[Foundation.Outlet]
		AppKit.NSComboBox cbAccessType { get; set; }

		[Foundation.Action ("btnOKClicked:")]
		partial void btnOKClicked (Foundation.NSObject sender);

		[Foundation.Action ("btnCancelClicked:")]
		partial void btnCancelClicked (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (allowDownloadingCheckBox != null) {
				allowDownloadingCheckBox.Dispose ();
			}

			if (cbAccessType != null) {
                cbAccessType.Dispose();
			}
		}
	}
}
