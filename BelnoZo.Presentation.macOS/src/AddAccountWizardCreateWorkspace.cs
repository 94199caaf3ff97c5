using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the AddAccountWizardCreateWorkspace nib.
	/// </summary>
	[Register ("AddAccountWizardCreateWorkspace")]
	public class AddAccountWizardCreateWorkspace : NSWindow
	{
		// Called when created from unmanaged code
		public AddAccountWizardCreateWorkspace (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AddAccountWizardCreateWorkspace (NSCoder coder) : base (coder)
		{
		}
	}
}
