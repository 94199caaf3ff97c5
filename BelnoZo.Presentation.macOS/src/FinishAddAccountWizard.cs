using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the FinishAddAccountWizard nib.
	/// </summary>
	[Register ("FinishAddAccountWizard")]
	public class FinishAddAccountWizard : NSWindow
	{
		// Called when created from unmanaged code
		public FinishAddAccountWizard (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FinishAddAccountWizard (NSCoder coder) : base (coder)
		{
		}
	}
}
