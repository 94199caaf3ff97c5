/*
 * A cell that draws by adding the view of the NSViewController held in its ObjectValue to the view
 * it draws in. Its highlight color is the window background on Darwin and null elsewhere.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Logging;
using DaldeNor;
using ObjCRuntime;

namespace BelnoZo.Presentation.macOS
{
	[Register ("ViewCell")]
	public class ViewCell : NSCell
	{
		#region Constructors

		public ViewCell()
		{
		}

		public ViewCell(IntPtr nativePointer) : base(nativePointer)
		{
		}

		#endregion
		public override void DrawWithFrame(CGRect cellFrame, NSView inView)
		{
			base.DrawWithFrame(cellFrame, inView);

			// ObjectValue must hold an NSViewController, or the cast throws.
			NSViewController controller = (NSViewController)this.ObjectValue;

			inView.AddSubview(controller.View);
		}

		static readonly ILog log = LogManager.GetClassLogger(typeof(ViewCell));
		static readonly Class ViewCellClass = new Class("BRABERIABackgroundView");

		public override NSColor HighlightColor(CGRect cellFrame, NSView controlView)
		{
			if (DaldeNor.CurrentEnvironment.CurrentOperatingSystem == DaldeNor.OperatingSystem.Darwin)
			{
				return NSColor.WindowBackground;
			}
			else
			{
				return null;
			}
		}
	}
}
