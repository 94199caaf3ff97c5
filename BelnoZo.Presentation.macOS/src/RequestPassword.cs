using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the RequestPassword nib.
	/// </summary>
	[Register ("RequestPassword")]
	public class RequestPassword : NSWindow
	{
		// Called when created from unmanaged code
		public RequestPassword (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RequestPassword (NSCoder coder) : base (coder)
		{
		}
	}
}
