/*
 * Fills its dirty region with Color, or with HoverColor while the pointer is inside. Drawing
 * installs mouse tracking lazily, with one tracking area for each distinct dirty rectangle. Enter
 * and exit events from that area flip Hovering and request a redraw, which then picks the other
 * colour.
 */
using Foundation;
using AppKit;
using ObjCRuntime;
using System.Collections.Generic;
using CoreGraphics;
using System.Linq;

namespace BelnoZo.Presentation.macOS
{
	[Register("BRABERIAHoverBackgroundView")]
    public class BRABERIAHoverBackgroundView : NSView
    {
        /// <summary>
        /// Keyed by the rectangle passed to DrawRect, so a rectangle drawn again reuses its area
        /// instead of creating another.
        /// </summary>
        private Dictionary<CGRect, NSTrackingArea> _trackingAreas = new Dictionary<CGRect, NSTrackingArea>();

        public BRABERIAHoverBackgroundView()
        {
            HoverColor = "FF000000";
            Color = "FF000000";
        }

        public BRABERIAHoverBackgroundView(System.IntPtr nativePointer) : base(nativePointer)
        {
            HoverColor = "FF000000";
            Color = "FF000000";
        }

        public string HoverColor { get; set; }
        public string Color { get; set; }
        public bool Hovering { get; set; }

        private void EnsureTrackingArea(CGRect dirtyRect)
        {
            if (!_trackingAreas.ContainsKey(dirtyRect))
            {
                // InVisibleRect makes AppKit track the view's visible rectangle whatever rectangle
                // is given, and ActiveAlways keeps tracking while the window is not key.
                _trackingAreas[dirtyRect] = new NSTrackingArea(dirtyRect, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.InVisibleRect),
                                                              this, null);

                if (!TrackingAreas().Contains(_trackingAreas[dirtyRect]))
                {
                    AddTrackingArea(_trackingAreas[dirtyRect]);
                }
            }
        }

        [Export("mouseExited:")]
        public override void MouseExited(NSEvent theEvent)
        {
            UpdateMouseOver(false);
        }

        private void UpdateMouseOver(bool pHovering)
        {
            // Redraws only on a real change, so repeated enter or exit events cost nothing.
            if (pHovering != Hovering)
            {
                Hovering = pHovering;
                NeedsDisplay = true;
            }
        }

        [Export("mouseEntered:")]
        public override void MouseEntered(NSEvent theEvent)
        {
            UpdateMouseOver(true);
        }

        [Export("drawRect:")]
        public override void DrawRect(CGRect dirtyRect)
        {
            EnsureTrackingArea(dirtyRect);
            
            this.GetColorFromHex(Hovering ? HoverColor : Color).SetFill();
            NSGraphics.RectFill(dirtyRect);

            base.DrawRect(dirtyRect);
        }
    }
}
