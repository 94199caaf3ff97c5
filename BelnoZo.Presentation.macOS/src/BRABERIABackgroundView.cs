/*
 * Paints its whole dirty region in one fill colour, read from the hex string in Color through
 * GetColorFromHex, before letting NSView draw. The colour can be set per instance.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Logging;
using ObjCRuntime;
using Utils.Misc;

namespace BelnoZo.Presentation.macOS
{
    [Register("BRABERIABackgroundView")]
    public class BRABERIABackgroundView : NSView
    {
        private static readonly Class BRABERIABackgroundViewClass = new Class("BRABERIABackgroundView");
        private static readonly ILog log = LogManager.GetClassLogger(typeof(BRABERIABackgroundView));
        /// <summary>
        /// This default is used until a nib or caller assigns another hex string.
        /// </summary>
        public string Color { get; set; } = "FF000000";

        public BRABERIABackgroundView()
        {
        }

        public BRABERIABackgroundView(IntPtr nativePointer) : base(nativePointer)
        {
        }

        [Export("drawRect:")]
        public override void DrawRect(CGRect dirtyRect)
        {

            this.GetColorFromHex(Color).SetFill();
            NSGraphics.RectFill(dirtyRect);

            base.DrawRect(dirtyRect);
        }
    }
}
