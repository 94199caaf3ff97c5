using System;
using Foundation;
using AppKit;

namespace BelnoZo.Presentation.macOS
{
    /// <summary>
    /// BRABERIAScrollView passes mouse scroll events on to its superview
    /// </summary>
    [Register("BRABERIAScrollView")]
    public class BRABERIAScrollView : NSScrollView
    {
        public BRABERIAScrollView()
        {
        }

        public BRABERIAScrollView(IntPtr native_object) : base(native_object)
        {
        }

        [Export("scrollWheel:")]
        public void scrollWheel(NSEvent theEvent)
        {
            // Throws if the view has no superview.
            this.Superview.ScrollWheel(theEvent);
        }
    }
}
