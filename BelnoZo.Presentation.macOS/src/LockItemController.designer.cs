// WARNING
//
// This file has been generated automatically by Xamarin Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;
using System.CodeDom.Compiler;

namespace BelnoZo.Presentation.macOS
{
	partial class LockItemController
	{
		[Outlet]
		AppKit.NSComboBox cbDurations { get; set; }

		[Outlet]
		AppKit.NSButton btnLock { get; set; }

		[Outlet]
		AppKit.NSButton btnCancel { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (cbDurations != null) {
				cbDurations.Dispose ();
			}
			if (btnLock != null) {
				btnLock.Dispose ();
			}
			if (btnCancel != null) {
				btnCancel.Dispose ();
			}
		}
	}
}
