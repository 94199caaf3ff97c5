using AppKit;
using Foundation;
using System;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class for the widget settings dialog, registered under this name so the XIB can load
	/// it.
	/// </summary>
	[Register ("GetWidget")]
	public class GetWidget : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public GetWidget (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public GetWidget (NSCoder coder) : base (coder)
		{
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

		#endregion
	}
}
