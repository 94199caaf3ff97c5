using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Written from its caller (SyncProblemHandlerController.Window): the window of the sync problem handler, loaded
	/// from the nib "SyncProblemHandler" like the other windows of this assembly.
	/// </summary>
	[Register ("SyncProblemHandler")]
	public class SyncProblemHandler : NSWindow
	{
		// Called when created from unmanaged code
		public SyncProblemHandler (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SyncProblemHandler (NSCoder coder) : base (coder)
		{
		}
	}
}
