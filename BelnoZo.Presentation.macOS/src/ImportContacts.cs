using AppKit;
using Foundation;
using System;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window class for the CSV import dialog, registered under this name so the XIB can create it.
	/// </summary>
	[Register ("ImportContacts")]
	public class ImportContacts : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public ImportContacts (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImportContacts (NSCoder coder) : base (coder)
		{
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

		#endregion
	}
}
