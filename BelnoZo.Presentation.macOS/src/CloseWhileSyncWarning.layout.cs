/*
 * Holds the controller's outlet cleanup, which is empty because no outlets are declared.
 */
namespace BelnoZo.Presentation.macOS
{
	using Foundation;
	using Logging;
	using AppKit;

	public partial class CloseWhileSyncWarningController : BaseWindowController, BelnoZo.Presentation.Interfaces.ICloseWhileSyncWarning
	{
        private void ReleaseDesignerOutlets(){}
    }
}
