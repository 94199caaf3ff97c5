using System;
using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("RemoveWorkspace")]
	public class RemoveWorkspace : NSWindow
	{
		#region Constructor

		// Called when created from unmanaged code
		public RemoveWorkspace (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RemoveWorkspace (NSCoder coder) : base (coder)
		{
		}


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		#endregion
	}
}
