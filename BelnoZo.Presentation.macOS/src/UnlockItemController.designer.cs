using Foundation;

namespace BelnoZo.Presentation.macOS
{
	partial class UnlockItemController
	{
		[Outlet]
		AppKit.NSButton btnUnlock { get; set; }

		[Outlet]
		AppKit.NSButton btnCancel { get; set; }
	}
}
