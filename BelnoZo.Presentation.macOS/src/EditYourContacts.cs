using AppKit;
using Foundation;
using System;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class for the contact editor, registered under this name so the XIB can create it.
	/// </summary>
	[Register ("EditYourContacts")]
	public class EditYourContacts : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public EditYourContacts (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public EditYourContacts (NSCoder coder) : base (coder)
		{
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        #endregion
	}
}
