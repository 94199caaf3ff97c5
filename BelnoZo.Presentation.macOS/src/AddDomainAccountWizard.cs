using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System;
using System.Linq;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class for the domain account wizard; the name is registered with the Objective-C
	/// runtime so the XIB can instantiate it by that name.
	/// </summary>
	[Register ("AddDomainAccountWizard")]
	public class AddDomainAccountWizard : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public AddDomainAccountWizard (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AddDomainAccountWizard (NSCoder coder) : base (coder)
		{
		}

		#endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
	}
}
