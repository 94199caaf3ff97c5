using System;
using Foundation;
using AppKit;
using System.Linq;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS
{
    [Register ("WorkspaceImportCell")]
    public class WorkspaceImportCell : NSView
    {
        public WorkspaceImportCell (IntPtr handle) : base (handle)
        {
            initialize();
        }
        
        [Export ("initWithCoder:")]
        public WorkspaceImportCell (NSCoder coder) : base (coder)
        {
            initialize();
        }
        
        private void initialize()
        {
            ImportClickedAction = () => { };
        }

        [Outlet ("label")]
        public BelnoZo.Presentation.macOS.BRABERIALinkButton Label { get; set; }

        [Outlet ("image")]
        public NSImageView Image { get; set; }

        public Action ImportClickedAction { get; set; }
        public bool MouseOver { get; set; }

        private NSTrackingArea _trackingArea;
        
        public override void UpdateTrackingAreas()
        {
            EnsureTrackingArea();
			
            if (!TrackingAreas().Contains(_trackingArea))
            {
                AddTrackingArea(_trackingArea);
            }
			
            base.UpdateTrackingAreas();
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            this.GetColorFromHex(this.MouseOver ? "#FFDADADA" : "#FFEFEFEF").SetFill();
            NSGraphics.RectFill(dirtyRect);
            base.DrawRect(dirtyRect);
        }
		
        [Export("mouseExited:")]
        public override void MouseExited(NSEvent theEvent)
        {
            UpdateMouseOver(false);
        }
		
        [Export("mouseEntered:")]
        public override void MouseEntered(NSEvent theEvent)
        {
            UpdateMouseOver(true);
        }
		
        private void UpdateMouseOver(bool mouseOver)
        {
            MouseOver = mouseOver;
            NeedsDisplay = true;
        }
		
        private void EnsureTrackingArea()
        {
            if (_trackingArea == null)
            {
                _trackingArea = new NSTrackingArea(CGRect.Empty,
                    NSTrackingAreaOptions.MouseEnteredAndExited
                    | NSTrackingAreaOptions.ActiveAlways
                    | NSTrackingAreaOptions.InVisibleRect,
                    this,
                    null);
            }
        }


        [Action ("importClicked:")]
        void ImportClicked (Foundation.NSObject sender)
        {
            ImportClickedAction();
        }

        void ReleaseDesignerOutlets ()
        {
            this.SafeDispose(Label);
            this.SafeDispose(Image);
        }
    }
}
