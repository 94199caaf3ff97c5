using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class of the KerberosAddAccountWizard nib.
	/// </summary>
	[Register ("KerberosAddAccountWizard")]
	public class KerberosAddAccountWizard : NSWindow
	{
		// Called when created from unmanaged code
		public KerberosAddAccountWizard (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public KerberosAddAccountWizard (NSCoder coder) : base (coder)
		{
		}
	}
}
