using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("SamlBrowserController")]
	partial class SamlBrowserController
	{
		[Outlet]
		WebKit.WebView webView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose (webView);
		}
	}
}
