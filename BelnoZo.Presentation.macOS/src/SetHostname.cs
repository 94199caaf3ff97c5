using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the SetHostname nib.
	/// </summary>
	[Register ("SetHostname")]
	public class SetHostname : NSWindow
	{
		// Called when created from unmanaged code
		public SetHostname (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SetHostname (NSCoder coder) : base (coder)
		{
		}
	}
}
