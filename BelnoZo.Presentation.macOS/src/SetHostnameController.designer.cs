using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("SetHostnameController")]
	partial class SetHostnameController
	{
		[Outlet]
		AppKit.NSTextField txtHostname { get; set; }

		[Outlet]
		AppKit.NSComboBox cbCountries { get; set; }

		[Outlet]
		AppKit.NSProgressIndicator prgBusy { get; set; }

		[Outlet]
		AppKit.NSImageView imgValid { get; set; }

		[Outlet]
		AppKit.NSImageView imgInValid { get; set; }

		[Action ("btnOKClicked:")]
		partial void btnOKClicked (NSObject sender);

		[Action ("cbCountriesClicked:")]
		partial void cbCountriesClicked (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose (txtHostname, cbCountries, prgBusy, imgValid, imgInValid);
		}
	}
}
