using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the SamlBrowser nib.
	/// </summary>
	[Register ("SamlBrowser")]
	public class SamlBrowser : NSWindow
	{
		// Called when created from unmanaged code
		public SamlBrowser (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SamlBrowser (NSCoder coder) : base (coder)
		{
		}
	}
}
