/*
 * Window class with no behavior of its own; ActivateWorkspacesController casts its base Window to
 * this type.
 */
using System;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	[Register ("ActivateWorkspaces")]
	public class ActivateWorkspaces : AppKit.NSWindow
	{
		public ActivateWorkspaces (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Runs when the window is decoded from a nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public ActivateWorkspaces (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
