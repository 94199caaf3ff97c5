using AppKit;
using Foundation;
using System;

namespace BelnoZo.Presentation.macOS
{
	// xcode integration requirement - extends NSWindow (specific for a window view from the xib)
	// Base class for program classes must have a constructor with the format below
	[Register ("WorkspaceProperties")]
	public class WorkspaceProperties : NSWindow
	{
		/// <summary>
		/// Needed by the runtime to wrap a native window loaded from the XIB.
		/// </summary>
		public WorkspaceProperties (IntPtr handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public WorkspaceProperties (NSCoder coder) : base (coder) { }
		
		// Shared initialization code
		public override void AwakeFromNib () 
		{
			base.AwakeFromNib ();
		}
		#region UI events and bindings
		
		/// <summary>
		/// Empty because this window declares no outlets.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
	
}
