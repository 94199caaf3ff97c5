/*
 * Holds the controller's outlet cleanup, which is empty because no outlets are declared.
 */
namespace BelnoZo.Presentation.macOS
{
	using Foundation;
	using Logging;
	using AppKit;

	public partial class CloseWarningController : BaseWindowController, BelnoZo.Presentation.Interfaces.ICloseWarning
	{
        /// <summary>
        /// Empty because this controller declares no outlets.
        /// </summary>
        private void ReleaseDesignerOutlets ()
        {
        }
    }
}
