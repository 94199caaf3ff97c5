using System;

using AppKit;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
    /// <summary>
    /// Button drawn as an underlined, coloured hyperlink that shows a pointing-hand cursor while
    /// the mouse is over it.
    /// </summary>
    [Register("BRABERIALinkButton")]
    public class BRABERIALinkButton : NSButton
    {
        private static readonly ObjCRuntime.Class BRABERIALinkButtonClass = new ObjCRuntime.Class("BRABERIALinkButton");
        private NSCursor curHover = NSCursor.PointingHandCursor;

        public NSString StrButtonText
        {
            get { return _strButtonText; }
            set
            {
                _strButtonText = value;
                // Each change to the text or the colour rebuilds both attributed titles.
                setAsHyperLink();
            }
        }

        private NSString _strButtonText;

        public string Color
        {
            get { return _color; }
            set
            {
                _color = value;
                setAsHyperLink();
            }
        }

        private string _color;

        private nint? _intTackingId;

        #region Constructors

        public BRABERIALinkButton()
        {
            // Built in the constructor too, so the link style appears before any property is set.
            setAsHyperLink();
        }

        public BRABERIALinkButton(IntPtr nativePointer) : base(nativePointer)
        {
            setAsHyperLink();
        }

        #endregion

        #region Private Methods

        // this method make the button look like a hyperlink except for the trackingarea and cursor
        private void setAsHyperLink()
        { 
            // set button title defined in xib as the default string value [control + option + click]
            if (string.IsNullOrWhiteSpace(StrButtonText))
            {
                // Falls back to the title from the XIB, or to an empty string, so the range below
                // is never built from a null string.
                _strButtonText = new NSString(Title ?? string.Empty);
            }

            // set attributed string of the button
            setAttributedString();

            // set attributed alternate title of the button
            setAlternateAttributed();
        }
        
        // Sets attributed string and all other variables related
        private void setAttributedString()
        {
            // set mutable attributed title
            NSMutableAttributedString attrTitle = new NSMutableAttributedString();

            NSMutableAttributedString strTitle = new NSMutableAttributedString(StrButtonText);
            NSRange range = new NSRange(0, StrButtonText.Length);
            
            strTitle.BeginEditing();
            // set title color
            strTitle.AddAttribute(NSStringAttributeKey.ForegroundColor, string.IsNullOrWhiteSpace(Color) ? NSColor.Blue : this.GetColorFromHex(Color), range);
            // set title underline
            strTitle.AddAttribute(NSStringAttributeKey.UnderlineStyle, new NSNumber(1), range);
            strTitle.EndEditing();

            attrTitle.Append(strTitle);

            this.AttributedTitle = attrTitle;
        }
        
        // Sets alternate attributed string and all other variable necessary for mouse up action sure state
        private void setAlternateAttributed()
        {
            // set attributed alternate title
            // text is underlined and colored
            NSMutableAttributedString attrAlternateTitle = new NSMutableAttributedString();

            NSMutableAttributedString strTitle = new NSMutableAttributedString(StrButtonText);
            NSRange range = new NSRange(0, StrButtonText.Length);
            strTitle.BeginEditing();
            strTitle.AddAttribute(NSStringAttributeKey.ForegroundColor, string.IsNullOrWhiteSpace(Color) ? NSColor.Blue : this.GetColorFromHex(Color), range);
            strTitle.AddAttribute(NSStringAttributeKey.UnderlineStyle, new NSNumber(1), range);
            strTitle.EndEditing();

            attrAlternateTitle.Append(strTitle);
            // set attributed alternate title
            this.AttributedAlternateTitle = attrAlternateTitle;
        }

        #endregion
        
        // Restores the previous cursor when the mouse exits the view
        public override void MouseExited(NSEvent theEvent)
        {
            // Pop must pair with the Push in MouseEntered, or the cursor stack gets out of
            // balance.
            curHover.Pop();
            base.MouseExited(theEvent);
        }

        // Displays the hand cursor when the mouse enters the view
        public override void MouseEntered(NSEvent theEvent)
        {
            curHover.Push();
            base.MouseEntered(theEvent);
        }

        #region tracking rectangle

        public override void ViewWillMoveToWindow(NSWindow newWindow)
        {
            // Removes the tracking rect before the view leaves its window so the window does not
            // keep a stale rect.
            if (newWindow == null && Window != null)
            {
                clearTrackingRect();
            }
            base.ViewWillMoveToWindow(newWindow);
        }

        public override void ViewDidMoveToWindow()
        {
            if (Window != null)
            {
                Window.AcceptsMouseMovedEvents = true;

                // The rect follows the bounds at the time the view is added and is not updated on
                // resize.
                _intTackingId = AddTrackingRect(Bounds, Self, IntPtr.Zero, false);
            }
            base.ViewDidMoveToWindow();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.SafeDispose(_strButtonText);
            }
            base.Dispose(disposing);
        }

        private void clearTrackingRect()
        {
            if (_intTackingId != null)
            {
                RemoveTrackingRect(_intTackingId.Value);
                _intTackingId = null;
            }
        }
    }
}
