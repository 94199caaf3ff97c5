using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("ProxyLogon")]
	public class ProxyLogon : NSWindow
	{
		#region Constructor

		// Called when created from unmanaged code
		public ProxyLogon (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ProxyLogon (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion
	}
}
