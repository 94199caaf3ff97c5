// Stand-in for AppKit of Xamarin.Mac (not served by any registry): the application, windows, views, controls, menus,
// images and colours the macOS parts call. There is no Cocoa here: views and controls keep the values set on them
// (frames, titles, states, items), and what needs the window server (running the application, loading nibs,
// showing windows and alerts) is refused with PlatformNotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    static class Cocoa
    {
        public static PlatformNotSupportedException Missing(string what) => new PlatformNotSupportedException(what + " needs Cocoa (macOS).");
    }

    public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
    public enum NSTextAlignment : ulong { Left = 0, Right = 1, Center = 2, Justified = 3, Natural = 4 }
    public enum NSImageScale : ulong { ProportionallyDown = 0, AxesIndependently, None, ProportionallyUpOrDown }
    public enum NSBezelStyle : ulong { Rounded = 1, RegularSquare = 2, ShadowlessSquare = 6, SmallSquare = 10, Inline = 15, Recessed = 13 }
    public enum NSButtonType : ulong { MomentaryLightButton = 0, PushOnPushOff = 1, Toggle = 2, Switch = 3, Radio = 4, MomentaryChange = 5, OnOff = 6, MomentaryPushIn = 7 }
    public enum NSCellImagePosition : ulong { NoImage = 0, ImageOnly, ImageLeft, ImageRight, ImageBelow, ImageAbove, ImageOverlaps }
    public enum NSAlertStyle : ulong { Warning = 0, Informational = 1, Critical = 2 }
    public enum NSAlertButtonReturn : long { First = 1000, Second = 1001, Third = 1002 }
    public enum NSPanelButtonType : long { Cancel = 0, Ok = 1 }
    public enum NSModalResponse : long { OK = 1, Cancel = 0, Stop = -1000, Abort = -1001, Continue = -1002 }
    public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now = 1, Later = 2 }
    public enum NSApplicationActivationPolicy : long { Regular = 0, Accessory = 1, Prohibited = 2 }
    public enum NSAnimationCurve : ulong { EaseInOut = 0, EaseIn, EaseOut, Linear }
    public enum NSAnimationBlockingMode : ulong { Blocking = 0, Nonblocking, NonblockingThreaded }
    public enum NSProgressIndicatorStyle : ulong { Bar = 0, Spinning = 1 }
    public enum NSWindowLevel : long { Normal = 0, Floating = 3, ModalPanel = 8, MainMenu = 24, Status = 25, PopUpMenu = 101, ScreenSaver = 1000 }
    public enum NSEventType : ulong { LeftMouseDown = 1, LeftMouseUp = 2, RightMouseDown = 3, RightMouseUp = 4, MouseMoved = 5, MouseEntered = 8, MouseExited = 9, KeyDown = 10, KeyUp = 11 }
    public enum NSTableViewSelectionHighlightStyle : long { None = -1, Regular = 0, SourceList = 1 }
    public enum NSFocusRingType : ulong { Default = 0, None = 1, Exterior = 2 }
    public enum NSStatusItemLength { Variable = -1, Square = -2 }
    public enum NSCompositingOperation : ulong { Clear = 0, Copy = 1, SourceOver = 2 }

    [Flags]
    public enum NSEventModifierMask : ulong { AlphaShiftKeyMask = 1 << 16, ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19, CommandKeyMask = 1 << 20 }

    [Flags]
    public enum NSTrackingAreaOptions : ulong
    {
        MouseEnteredAndExited = 1, MouseMoved = 2, CursorUpdate = 4, ActiveWhenFirstResponder = 16, ActiveInKeyWindow = 32,
        ActiveInActiveApp = 64, ActiveAlways = 128, AssumeInside = 256, InVisibleRect = 512, EnabledDuringMouseDrag = 1024,
    }

    [Flags]
    public enum NSWindowStyle : ulong { Borderless = 0, Titled = 1, Closable = 2, Miniaturizable = 4, Resizable = 8 }

    [Flags]
    public enum NSViewResizingMask : ulong { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }

    public interface INSTableViewDataSource { }
    public interface INSTableViewDelegate { }
    public interface INSAnimationDelegate { }
    public interface INSWindowDelegate { }
    public interface INSUserNotificationCenterDelegate { }

    public class NSResponder : NSObject
    {
        public NSResponder() { }
        public NSResponder(IntPtr handle) : base(handle) { }
        public NSResponder(NSCoder coder) { }
        protected NSResponder(NSObjectFlag t) { }

        public virtual NSMenu Menu { get; set; }
        /// <summary>
        /// Nothing here ever sets NextResponder, so the event methods below forward only along a
        /// chain set by hand. AppKit makes a view's superview its next responder when the view is
        /// added.
        /// </summary>
        public NSResponder NextResponder { get; set; }
        public virtual bool AcceptsFirstResponder() => false;
        public virtual bool BecomeFirstResponder() => true;
        public virtual bool ResignFirstResponder() => true;
        public virtual void KeyDown(NSEvent theEvent) => NextResponder?.KeyDown(theEvent);
        public virtual void KeyUp(NSEvent theEvent) => NextResponder?.KeyUp(theEvent);
        public virtual void MouseDown(NSEvent theEvent) => NextResponder?.MouseDown(theEvent);
        public virtual void MouseUp(NSEvent theEvent) => NextResponder?.MouseUp(theEvent);
        public virtual void MouseEntered(NSEvent theEvent) => NextResponder?.MouseEntered(theEvent);
        public virtual void MouseExited(NSEvent theEvent) => NextResponder?.MouseExited(theEvent);
        public virtual void MouseMoved(NSEvent theEvent) => NextResponder?.MouseMoved(theEvent);
        public virtual void RightMouseDown(NSEvent theEvent) => NextResponder?.RightMouseDown(theEvent);
        public virtual void ScrollWheel(NSEvent theEvent) => NextResponder?.ScrollWheel(theEvent);
    }

    /// <summary>A rectangle in a window; it keeps its frame, subviews and flags, and is drawn by no one here.</summary>
    public class NSView : NSResponder
    {
        readonly List<NSView> subviews = new List<NSView>();
        readonly List<NSTrackingArea> trackingAreas = new List<NSTrackingArea>();

        public NSView() { }
        public NSView(IntPtr handle) : base(handle) { }
        public NSView(NSCoder coder) : base(coder) { }
        public NSView(CGRect frameRect) { Frame = frameRect; }
        protected NSView(NSObjectFlag t) : base(t) { }

        public virtual CGRect Frame { get; set; }
        /// <summary>
        /// Bounds here always has origin (0,0) and the frame's size, and setting it keeps only the
        /// size. In AppKit the bounds origin is a value of its own, so an origin that is set stays.
        /// </summary>
        public virtual CGRect Bounds { get => new CGRect(CGPoint.Empty, Frame.Size); set => Frame = new CGRect(Frame.Location, value.Size); }
        public virtual bool Hidden { get; set; }
        public virtual nfloat AlphaValue { get; set; } = 1;
        public virtual nint Tag { get; set; }
        public virtual string ToolTip { get; set; }
        public virtual bool NeedsDisplay { get; set; }
        public virtual bool WantsLayer { get; set; }
        /// <summary>
        /// A layer exists from the start, whatever WantsLayer says. In AppKit, Layer is null until
        /// the view is layer-backed.
        /// </summary>
        public virtual CoreAnimation.CALayer Layer { get; set; } = new CoreAnimation.CALayer();
        public virtual NSViewResizingMask AutoresizingMask { get; set; }
        public virtual bool AutoresizesSubviews { get; set; } = true;
        public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
        public virtual string Identifier { get; set; }
        public virtual bool IsFlipped => false;
        public NSView Superview { get; private set; }
        public virtual NSWindow Window { get; internal set; }
        public NSView[] Subviews
        {
            get => subviews.ToArray();
            set
            {
                foreach (var v in subviews.ToArray()) v.RemoveFromSuperview();
                foreach (var v in value) AddSubview(v);
            }
        }
        public virtual NSView NextKeyView { get; set; }
        readonly Dictionary<nint, CGRect> trackingRects = new Dictionary<nint, CGRect>();
        static long lastTrackingTag;

        /// <summary>Registers a rectangle for mouse-entered/exited events; the tag removes it again.</summary>
        public nint AddTrackingRect(CGRect aRect, NSObject anObject, IntPtr data, bool assumeInside)
        {
            var tag = (nint)System.Threading.Interlocked.Increment(ref lastTrackingTag);
            trackingRects[tag] = aRect;
            return tag;
        }

        public void RemoveTrackingRect(nint tag) => trackingRects.Remove(tag);
        public NSScrollView EnclosingScrollView { get { var v = Superview; while (v != null && !(v is NSScrollView)) v = v.Superview; return (NSScrollView)v; } }
        public NSTrackingArea[] TrackingAreas() => trackingAreas.ToArray();
        /// <summary>
        /// Returns all of Bounds. AppKit returns only the part that superviews and the window do
        /// not clip.
        /// </summary>
        public CGRect VisibleRect() => Bounds;

        /// <summary>
        /// Only the added view gets the new Window, and ViewWillMoveToWindow runs even when the
        /// window stays the same. Its own subviews keep their old Window: a child B of view A stays
        /// null when A joins a window's view. AppKit moves every descendant to the window.
        /// </summary>
        public virtual void AddSubview(NSView aView)
        {
            aView.RemoveFromSuperview();
            subviews.Add(aView);
            aView.Superview = this;
            aView.ViewWillMoveToWindow(Window);
            aView.Window = Window;
            aView.ViewDidMoveToWindow();
        }

        /// <summary>
        /// The place and otherView arguments are ignored, and the view always goes last. AppKit
        /// orders it just above or below otherView.
        /// </summary>
        public void AddSubview(NSView aView, NSWindowOrderingMode place, NSView otherView) => AddSubview(aView);

        /// <summary>
        /// Window stays as it was, and no window-move callbacks run. In AppKit, a removed view's
        /// window becomes nil.
        /// </summary>
        public virtual void RemoveFromSuperview()
        {
            Superview?.subviews.Remove(this);
            Superview = null;
        }

        public void ReplaceSubviewWith(NSView oldView, NSView newView)
        {
            // Keeps the old slot. With subviews [a, b, c], replacing b by d gives [a, c, d] after
            // AddSubview, then [a, d, c]. If oldView is not a child here, i is -1 and newView is
            // simply appended.
            int i = subviews.IndexOf(oldView);
            oldView.RemoveFromSuperview();
            AddSubview(newView);
            if (i >= 0) { subviews.Remove(newView); subviews.Insert(i, newView); }
        }

        public virtual void AddTrackingArea(NSTrackingArea trackingArea) => trackingAreas.Add(trackingArea);
        public virtual void RemoveTrackingArea(NSTrackingArea trackingArea) => trackingAreas.Remove(trackingArea);
        public virtual void UpdateTrackingAreas() { }
        public virtual void DrawRect(CGRect dirtyRect) { }
        public virtual void ViewWillMoveToWindow(NSWindow newWindow) { }
        public virtual void ViewDidMoveToWindow() { }
        public void SetNeedsDisplayInRect(CGRect invalidRect) => NeedsDisplay = true;
        public void SetFrameSize(CGSize newSize) => Frame = new CGRect(Frame.Location, newSize);
        public void SetFrameOrigin(CGPoint newOrigin) => Frame = new CGRect(newOrigin, Frame.Size);
        /// <summary>
        /// Points pass through unchanged in both directions here. AppKit maps them between the two
        /// views' coordinate systems.
        /// </summary>
        public CGPoint ConvertPointFromView(CGPoint aPoint, NSView aView) => aPoint;
        public CGPoint ConvertPointToView(CGPoint aPoint, NSView aView) => aPoint;
        /// <summary>
        /// Only clears the flag. AppKit's display also calls DrawRect, which nothing here ever
        /// calls.
        /// </summary>
        public void Display() => NeedsDisplay = false;
        public void LockFocus() { }
        public void UnlockFocus() { }
    }

    public enum NSWindowOrderingMode : long { Below = -1, Out = 0, Above = 1 }

    public class NSControl : NSView
    {
        public NSControl() { }
        public NSControl(IntPtr handle) : base(handle) { }
        public NSControl(NSCoder coder) : base(coder) { }
        public NSControl(CGRect frameRect) : base(frameRect) { }

        public event EventHandler Activated;
        public virtual string StringValue { get; set; } = "";
        public virtual int IntValue { get => int.TryParse(StringValue, out var i) ? i : 0; set => StringValue = value.ToString(); }
        public virtual double DoubleValue { get => double.TryParse(StringValue, out var d) ? d : 0; set => StringValue = value.ToString(); }
        public virtual NSAttributedString AttributedStringValue { get => new NSAttributedString(StringValue); set => StringValue = value?.Value ?? ""; }
        public virtual bool Enabled { get; set; } = true;
        public virtual NSFont Font { get; set; }
        public virtual NSTextAlignment Alignment { get; set; }
        public virtual NSCell Cell { get; set; } = new NSCell();
        public virtual NSObject Target { get; set; }
        public virtual ObjCRuntime.Selector Action { get; set; }
        public virtual bool Highlighted { get; set; }
        public virtual void SizeToFit() { }

        /// <summary>Raises Activated, as a click or Return does.</summary>
        public void PerformClick(NSObject sender) => Activated?.Invoke(this, EventArgs.Empty);
        protected void OnActivated() => Activated?.Invoke(this, EventArgs.Empty);
    }

    public class NSButton : NSControl
    {
        public NSButton() { }
        public NSButton(IntPtr handle) : base(handle) { }
        public NSButton(NSCoder coder) : base(coder) { }
        public NSButton(CGRect frameRect) : base(frameRect) { }

        public virtual string Title { get; set; } = "";
        public virtual NSAttributedString AttributedTitle { get => new NSAttributedString(Title); set => Title = value?.Value ?? ""; }
        public virtual string AlternateTitle { get; set; } = "";
        public virtual NSAttributedString AttributedAlternateTitle { get => new NSAttributedString(AlternateTitle); set => AlternateTitle = value?.Value ?? ""; }
        public virtual NSCellStateValue State { get; set; }
        public virtual NSImage Image { get; set; }
        public virtual NSImage AlternateImage { get; set; }
        public virtual NSCellImagePosition ImagePosition { get; set; }
        public virtual bool Bordered { get; set; } = true;
        public virtual bool Transparent { get; set; }
        public virtual string KeyEquivalent { get; set; } = "";
        public virtual NSBezelStyle BezelStyle { get; set; }
        public virtual bool ShowsBorderOnlyWhileMouseInside { get; set; }
        /// <summary>
        /// The type is not stored and changes nothing here. AppKit changes how the button tracks
        /// clicks and state.
        /// </summary>
        public virtual void SetButtonType(NSButtonType aType) { }
    }

    public class NSTextField : NSControl
    {
        public NSTextField() { }
        public NSTextField(IntPtr handle) : base(handle) { }
        public NSTextField(NSCoder coder) : base(coder) { }
        public NSTextField(CGRect frameRect) : base(frameRect) { }

        public event EventHandler Changed;
        public event EventHandler EditingBegan;
        public event EventHandler EditingEnded;
        public virtual bool Editable { get; set; } = true;
        public virtual bool Selectable { get; set; } = true;
        public virtual bool Bezeled { get; set; } = true;
        public virtual bool Bordered { get; set; }
        public virtual bool DrawsBackground { get; set; }
        public virtual NSColor TextColor { get; set; }
        public virtual NSColor BackgroundColor { get; set; }
        public virtual string PlaceholderString { get; set; }
        public virtual NSObject Delegate { get; set; }
        public virtual NSObject Formatter { get; set; }
        public virtual nint MaximumNumberOfLines { get; set; }
        public virtual nfloat PreferredMaxLayoutWidth { get; set; }
        public virtual CGSize IntrinsicContentSize => Frame.Size;

        public override string StringValue
        {
            get => base.StringValue;
            set { base.StringValue = value ?? ""; }
        }

        /// <summary>Raises Changed, as typing does.</summary>
        public void TextDidChange(NSNotification notification) => Changed?.Invoke(this, EventArgs.Empty);
        public void TextDidEndEditing(NSNotification notification) => EditingEnded?.Invoke(this, EventArgs.Empty);
        public void TextDidBeginEditing(NSNotification notification) => EditingBegan?.Invoke(this, EventArgs.Empty);
        public void SelectText(NSObject sender) { }
    }

    public class NSSecureTextField : NSTextField
    {
        public NSSecureTextField() { }
        public NSSecureTextField(IntPtr handle) : base(handle) { }
        public NSSecureTextField(NSCoder coder) : base(coder) { }
    }

    public class NSComboBox : NSTextField
    {
        readonly List<NSObject> items = new List<NSObject>();

        public NSComboBox() { }
        public NSComboBox(IntPtr handle) : base(handle) { }
        public NSComboBox(NSCoder coder) : base(coder) { }

        public event EventHandler SelectionChanged;
        public nint Count => items.Count;
        public NSObject[] Values => items.ToArray();
        public nint SelectedIndex { get; private set; } = -1;
        public NSObject SelectedValue => SelectedIndex >= 0 ? items[(int)SelectedIndex] : null;
        public bool UsesDataSource { get; set; }
        public bool Completes { get; set; }
        public nint VisibleItems { get; set; }

        public void Add(NSObject obj) => items.Add(obj);
        public void Add(NSObject[] objs) => items.AddRange(objs);
        public void Insert(NSObject obj, nint index) => items.Insert((int)index, obj);
        public void RemoveAll() { items.Clear(); SelectedIndex = -1; }
        public void RemoveAt(nint index) => items.RemoveAt((int)index);
        public NSObject GetItemObject(nint index) => items[(int)index];
        public nint IndexOf(NSObject obj) => items.IndexOf(obj);
        public void SelectItem(nint index)
        {
            SelectedIndex = index;
            StringValue = index >= 0 ? items[(int)index].ToString() : "";
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
        public void Select(NSObject obj) => SelectItem(items.IndexOf(obj));
        public void DeselectItem(nint index) { if (SelectedIndex == index) SelectedIndex = -1; }
    }

    public class NSImageView : NSControl
    {
        public NSImageView() { }
        public NSImageView(IntPtr handle) : base(handle) { }
        public NSImageView(NSCoder coder) : base(coder) { }
        public NSImageView(CGRect frameRect) : base(frameRect) { }
        public virtual NSImage Image { get; set; }
        public virtual NSImageScale ImageScaling { get; set; }
        public virtual bool Animates { get; set; }
    }

    public class NSProgressIndicator : NSView
    {
        public NSProgressIndicator() { }
        public NSProgressIndicator(IntPtr handle) : base(handle) { }
        public NSProgressIndicator(NSCoder coder) : base(coder) { }
        public NSProgressIndicator(CGRect frameRect) : base(frameRect) { }
        public virtual double DoubleValue { get; set; }
        public virtual double MinValue { get; set; }
        public virtual double MaxValue { get; set; } = 100;
        public virtual bool Indeterminate { get; set; }
        public virtual NSProgressIndicatorStyle Style { get; set; }
        public bool Animating { get; private set; }
        public void StartAnimation(NSObject sender) => Animating = true;
        public void StopAnimation(NSObject sender) => Animating = false;
        public void IncrementBy(double delta) => DoubleValue += delta;
    }

    public class NSScrollView : NSView
    {
        public NSScrollView() { }
        public NSScrollView(IntPtr handle) : base(handle) { }
        public NSScrollView(NSCoder coder) : base(coder) { }
        public NSScrollView(CGRect frameRect) : base(frameRect) { }
        NSView documentView;
        public virtual NSView DocumentView { get => documentView; set { documentView = value; if (value != null) AddSubview(value); } }
        public virtual NSClipView ContentView { get; set; } = new NSClipView();
        public virtual bool HasVerticalScroller { get; set; }
        public virtual bool HasHorizontalScroller { get; set; }
        public virtual bool DrawsBackground { get; set; }
        public virtual NSColor BackgroundColor { get; set; }
    }

    public class NSClipView : NSView
    {
        /// <summary>
        /// Bounds drops the origin, so scrolling here leaves Bounds at (0,0). In AppKit,
        /// scrollToPoint sets the clip view's bounds origin to the point.
        /// </summary>
        public void ScrollToPoint(CGPoint newOrigin) => Bounds = new CGRect(newOrigin, Bounds.Size);
    }

    public class NSTableColumn : NSObject
    {
        public NSTableColumn() { }
        public NSTableColumn(string identifier) { Identifier = identifier; }
        public string Identifier { get; set; }
        public nfloat Width { get; set; }
        public NSCell DataCell { get; set; } = new NSTextFieldCell();
        public NSTableHeaderCell HeaderCell { get; set; } = new NSTableHeaderCell();
    }

    public class NSTableHeaderCell : NSCell { }

    public class NSTableRowView : NSView { }

    /// <summary>Rows come from the data source's exported numberOfRowsInTableView:, read on ReloadData.</summary>
    public class NSTableView : NSControl
    {
        readonly List<NSTableColumn> columns = new List<NSTableColumn>();

        public NSTableView() { }
        public NSTableView(IntPtr handle) : base(handle) { }
        public NSTableView(NSCoder coder) : base(coder) { }
        public NSTableView(CGRect frameRect) : base(frameRect) { }

        public event EventHandler SelectionDidChange;
        public event EventHandler DoubleClick;
        public virtual NSObject DataSource { get; set; }
        public virtual NSObject Delegate { get; set; }
        public virtual INSTableViewDataSource WeakDataSource { get => DataSource as INSTableViewDataSource; set => DataSource = value as NSObject; }
        public virtual nint SelectedRow { get; private set; } = -1;
        public virtual nint ClickedRow { get; set; } = -1;
        public virtual nint RowCount { get; private set; }
        public virtual nfloat RowHeight { get; set; } = 17;
        public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
        public virtual bool AllowsMultipleSelection { get; set; }
        public virtual bool AllowsEmptySelection { get; set; } = true;
        public virtual NSColor BackgroundColor { get; set; }
        public virtual NSTableColumn[] TableColumns() => columns.ToArray();
        public virtual NSIndexSet SelectedRows => SelectedRow >= 0 ? new NSIndexSet(SelectedRow) : new NSIndexSet();
        public virtual void AddColumn(NSTableColumn tableColumn) => columns.Add(tableColumn);

        public virtual void ReloadData()
        {
            // Only the row count is read here. No cell or view method of the data source or
            // delegate is ever called, unlike AppKit, which asks for the contents of the visible
            // rows.
            var m = DataSource?.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttributes(typeof(ExportAttribute), true).Cast<ExportAttribute>().Any(a => a.Selector == "numberOfRowsInTableView:"));
            RowCount = m == null ? 0 : (nint)Convert.ToInt64(m.Invoke(DataSource, new object[] { this }));
            if (SelectedRow >= RowCount) SelectedRow = -1;
        }

        public virtual void SelectRow(nint row, bool byExtendingSelection)
        {
            // byExtendingSelection and AllowsMultipleSelection are ignored, so at most one row is
            // selected and SelectRows keeps only the first index. AppKit can keep several rows
            // selected.
            SelectedRow = row;
            SelectionDidChange?.Invoke(this, EventArgs.Empty);
        }

        public virtual void SelectRows(NSIndexSet indexes, bool byExtendingSelection) => SelectRow(indexes.Count > 0 ? (nint)indexes.FirstIndex : -1, byExtendingSelection);
        public virtual void DeselectAll(NSObject sender) => SelectRow(-1, false);
        public virtual void DeselectRow(nint row) { if (SelectedRow == row) SelectRow(-1, false); }
        public virtual CGSize IntercellSpacing { get; set; } = new CGSize(3, 2);
        /// <summary>
        /// Rows here are RowHeight apart, with no spacing and no upper limit: with RowHeight 17, a
        /// Y of 100 gives row 5 even when RowCount is 3. AppKit adds IntercellSpacing.Height
        /// between rows and returns -1 below the last row.
        /// </summary>
        public virtual nint GetRow(CGPoint point) => RowHeight > 0 ? (nint)(long)Math.Floor((double)point.Y / RowHeight) : -1;
        public virtual CGRect RectForRow(nint row) => new CGRect(0, (double)(RowHeight * row), (double)Frame.Width, (double)RowHeight);
        /// <summary>
        /// Both always return null. AppKit gives a view from a registered nib, or the view of a
        /// visible row.
        /// </summary>
        public virtual NSView MakeView(string identifier, NSObject owner) => null;
        public virtual NSView GetView(nint column, nint row, bool makeIfNecessary) => null;
        public virtual NSMenu MenuForEvent(NSEvent theEvent) => Menu;
        public virtual void HighlightSelection(CGRect clipRect) { }
        public virtual void NoteNumberOfRowsChanged() => ReloadData();
        public virtual void ScrollRowToVisible(nint row) { }
        public virtual void BeginUpdates() { }
        public virtual void EndUpdates() { }
        public virtual void RemoveRows(NSIndexSet indexes, NSTableViewAnimation withAnimation) => ReloadData();
        public virtual void InsertRows(NSIndexSet indexes, NSTableViewAnimation withAnimation) => ReloadData();
        public virtual void ReloadData(NSIndexSet rowIndexes, NSIndexSet columnIndexes) => ReloadData();
    }

    [Flags]
    public enum NSTableViewAnimation : ulong { None = 0, Fade = 1, Gap = 2, SlideUp = 16, SlideDown = 32, SlideLeft = 48, SlideRight = 64 }

    public class NSOutlineView : NSTableView
    {
        public NSOutlineView() { }
        public NSOutlineView(IntPtr handle) : base(handle) { }
        public NSOutlineView(NSCoder coder) : base(coder) { }
        public virtual void ExpandItem(NSObject item, bool expandChildren) { }
        public virtual void CollapseItem(NSObject item) { }
    }

    public class NSCell : NSObject
    {
        public NSCell() { }
        public NSCell(IntPtr handle) : base(handle) { }
        public NSCell(NSCoder coder) { }
        public NSCell(string aString) { Title = aString; }
        public virtual string Title { get; set; } = "";
        public virtual string StringValue { get; set; } = "";
        public virtual NSImage Image { get; set; }
        public virtual NSCellStateValue State { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Highlighted { get; set; }
        public virtual NSFont Font { get; set; }
        public virtual NSObject RepresentedObject { get; set; }
        public virtual NSObject ObjectValue { get; set; }
        public virtual void PerformClick(NSObject sender) { }
        public virtual void DrawWithFrame(CGRect cellFrame, NSView inView) { }
        public virtual void DrawInteriorWithFrame(CGRect cellFrame, NSView inView) { }
        public virtual NSColor HighlightColor(CGRect cellFrame, NSView controlView) => NSColor.SelectedControl;
    }

    public class NSActionCell : NSCell
    {
        public NSActionCell() { }
        public NSActionCell(IntPtr handle) : base(handle) { }
        public NSActionCell(NSCoder coder) : base(coder) { }
    }

    public class NSButtonCell : NSActionCell
    {
        public NSButtonCell() { }
        public NSButtonCell(IntPtr handle) : base(handle) { }
    }

    public class NSTextFieldCell : NSActionCell
    {
        public NSTextFieldCell() { }
        public NSTextFieldCell(IntPtr handle) : base(handle) { }
        public NSTextFieldCell(NSCoder coder) : base(coder) { }
        public virtual NSColor TextColor { get; set; }
        public virtual NSColor BackgroundColor { get; set; }
        public virtual bool DrawsBackground { get; set; }
    }

    public class NSPopUpButtonCell : NSButtonCell
    {
        public NSPopUpButtonCell() { }
        public NSPopUpButtonCell(IntPtr handle) : base(handle) { }
        public NSPopUpButtonCell(string stringValue, bool pullDown) { Title = stringValue; PullsDown = pullDown; }
        public bool PullsDown { get; set; }
        public NSMenu Menu { get; set; } = new NSMenu();
        public void PerformClick(CGRect frame, NSView controlView) => throw Cocoa.Missing("A pop-up menu");
    }

    public class NSTextStorage : NSMutableAttributedString
    {
        public NSTextStorage() : base("") { }
        /// <summary>
        /// Appends str to whatever the storage already holds. AppKit's setAttributedString replaces
        /// the contents.
        /// </summary>
        public void SetString(NSAttributedString str) { BeginEditing(); Append(str); EndEditing(); }
    }

    public class NSTextView : NSView
    {
        public NSTextView() { }
        public NSTextView(IntPtr handle) : base(handle) { }
        public NSTextView(NSCoder coder) : base(coder) { }
        public NSTextView(CGRect frameRect) : base(frameRect) { }
        public virtual string Value { get => String; set => String = value; }
        public virtual bool Editable { get; set; } = true;
        public virtual bool Selectable { get; set; } = true;
        public virtual bool RichText { get; set; }
        public virtual NSFont Font { get; set; }
        public virtual NSColor TextColor { get; set; }
        public virtual NSColor BackgroundColor { get; set; }
        public virtual bool DrawsBackground { get; set; }
        public virtual NSTextStorage TextStorage { get; } = new NSTextStorage();
        public virtual string String { get => TextStorage.Value; set => TextStorage.MutableString.SetString(new NSString(value ?? "")); }
        public void Replace(NSRange range, string aString) => TextStorage.Replace(range, aString);
        public void ScrollRangeToVisible(NSRange range) { }
        public virtual NSObject Delegate { get; set; }
        /// <summary>
        /// Appends to the end of the text. AppKit inserts at the insertion point, replacing any
        /// selection.
        /// </summary>
        public void InsertText(NSObject insertString) => Value += insertString?.ToString();
    }

    public class NSEvent : NSObject
    {
        public NSEvent() { }
        public NSEvent(IntPtr handle) : base(handle) { }
        public NSEventType Type { get; set; }
        public CGPoint LocationInWindow { get; set; }
        public ushort KeyCode { get; set; }
        public string Characters { get; set; } = "";
        public string CharactersIgnoringModifiers { get; set; } = "";
        public nint ClickCount { get; set; }
        public NSEventModifierMask ModifierFlags { get; set; }
        public NSWindow Window { get; set; }
        public NSTrackingArea TrackingArea { get; set; }
        /// <summary>
        /// Always null here. AppKit returns the event being handled while there is one.
        /// </summary>
        public static NSEvent CurrentEvent => null;
    }

    public class NSTrackingArea : NSObject
    {
        public NSTrackingArea(CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
        {
            Rect = rect; Options = options; Owner = owner; UserInfo = userInfo;
        }
        public CGRect Rect { get; }
        public NSTrackingAreaOptions Options { get; }
        public NSObject Owner { get; }
        public NSDictionary UserInfo { get; }
    }

    public class NSScreen : NSObject
    {
        /// <summary>
        /// Fixed at 1440x900, with 877 visible and a scale of 1, whatever the actual display.
        /// AppKit reports the real screens.
        /// </summary>
        public static NSScreen MainScreen { get; } = new NSScreen { Frame = new CGRect(0, 0, 1440, 900), VisibleFrame = new CGRect(0, 0, 1440, 877) };
        public static NSScreen[] Screens => new[] { MainScreen };
        public CGRect Frame { get; private set; }
        public CGRect VisibleFrame { get; private set; }
        public nfloat BackingScaleFactor => 1;
    }

    /// <summary>A window keeps its frame, title, content view and visibility; it is put on no screen here.</summary>
    public class NSWindow : NSResponder
    {
        NSView contentView = new NSView();

        public NSWindow() { contentView.Window = this; }
        public NSWindow(IntPtr handle) : base(handle) { contentView.Window = this; }
        public NSWindow(NSCoder coder) : base(coder) { contentView.Window = this; }
        protected NSWindow(NSObjectFlag t) : base(t) { contentView.Window = this; }
        /// <summary>
        /// The rect becomes the frame itself. AppKit treats it as the content rect and adds the
        /// title bar around it, so ContentRectFor and FrameRectFor are identities here, and
        /// SetContentSize sets the frame's size.
        /// </summary>
        public NSWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation) { Frame = contentRect; StyleMask = aStyle; contentView.Window = this; }

        public event EventHandler WillClose;
        public event EventHandler DidResize;
        public event EventHandler DidBecomeKey;
        public event EventHandler DidResignKey;
        public event EventHandler DidMiniaturize;

        public virtual string Title { get; set; } = "";
        public virtual bool IsVisible { get; set; }
        public virtual CGRect Frame { get; private set; }
        public virtual NSScreen Screen => NSScreen.MainScreen;
        public virtual NSWindowLevel Level { get; set; }
        public virtual NSWindowStyle StyleMask { get; set; }
        public virtual NSColor BackgroundColor { get; set; }
        public virtual bool HasShadow { get; set; } = true;
        public virtual bool IsOpaque { get; set; } = true;
        public virtual nfloat AlphaValue { get; set; } = 1;
        public virtual bool IsKeyWindow { get; private set; }
        public virtual bool IsMiniaturized { get; private set; }
        public virtual bool ReleasedWhenClosed { get; set; }
        public virtual bool ShowsResizeIndicator { get; set; }
        public virtual CGSize MinSize { get; set; }
        public virtual CGSize MaxSize { get; set; }
        public virtual NSButtonCell DefaultButtonCell { get; set; }
        public virtual bool AcceptsMouseMovedEvents { get; set; }
        public virtual NSResponder FirstResponder { get; private set; }
        public virtual NSObject Delegate { get; set; }
        public virtual NSWindowController WindowController { get; set; }
        public virtual NSWindow ParentWindow { get; set; }
        public virtual NSWindow[] ChildWindows { get; set; } = new NSWindow[0];

        public virtual NSView ContentView
        {
            get => contentView;
            // Only the new view's Window is set. Its subviews and the old content view keep
            // theirs, and no window-move callbacks run, unlike AppKit.
            set { contentView = value; if (value != null) value.Window = this; }
        }

        public virtual void SetFrame(CGRect frameRect, bool display) => Frame = frameRect;
        public virtual void SetFrame(CGRect frameRect, bool display, bool animate) => Frame = frameRect;
        public virtual void SetContentSize(CGSize aSize) => Frame = new CGRect(Frame.Location, aSize);
        public virtual void SetFrameOrigin(CGPoint aPoint) => Frame = new CGRect(aPoint, Frame.Size);
        public virtual void SetFrameTopLeftPoint(CGPoint aPoint) => Frame = new CGRect(new CGPoint(aPoint.X, aPoint.Y - Frame.Height), Frame.Size);
        /// <summary>
        /// Centres exactly on the visible frame: a 400x300 window on the 1440x877 area gets origin
        /// (520, 288.5). AppKit centres horizontally but places the window somewhat above centre.
        /// </summary>
        public virtual void Center() => Frame = new CGRect(Screen.VisibleFrame.GetMidX() - Frame.Width / 2, Screen.VisibleFrame.GetMidY() - Frame.Height / 2, Frame.Width, Frame.Height);
        public virtual CGRect ContentRectFor(CGRect frameRect) => frameRect;
        public virtual CGRect FrameRectFor(CGRect contentRect) => contentRect;

        public virtual void MakeKeyAndOrderFront(NSObject sender) { IsVisible = true; IsKeyWindow = true; DidBecomeKey?.Invoke(this, EventArgs.Empty); }
        public virtual void OrderFront(NSObject sender) => IsVisible = true;
        public virtual void OrderFrontRegardless() => IsVisible = true;
        public virtual void OrderOut(NSObject sender) { IsVisible = false; IsKeyWindow = false; }
        public virtual void OrderBack(NSObject sender) => IsVisible = true;
        public virtual void MakeKeyWindow() => IsKeyWindow = true;
        public virtual void MakeMainWindow() { }
        public virtual void Miniaturize(NSObject sender) { IsMiniaturized = true; DidMiniaturize?.Invoke(this, EventArgs.Empty); }
        public virtual void Deminiaturize(NSObject sender) => IsMiniaturized = false;
        public virtual bool MakeFirstResponder(NSResponder aResponder) { FirstResponder = aResponder; return true; }
        public virtual void AddChildWindow(NSWindow childWin, NSWindowOrderingMode place) { ChildWindows = ChildWindows.Concat(new[] { childWin }).ToArray(); childWin.ParentWindow = this; }
        public virtual void RemoveChildWindow(NSWindow childWin) { ChildWindows = ChildWindows.Where(w => w != childWin).ToArray(); childWin.ParentWindow = null; }
        public virtual void Display() { }
        public virtual void Update() { }
        public virtual void EndEditingFor(NSObject anObject) { }

        /// <summary>Closes the window: WillClose is raised, then it is hidden.</summary>
        public virtual void Close()
        {
            WillClose?.Invoke(this, EventArgs.Empty);
            IsVisible = false;
            IsKeyWindow = false;
        }

        /// <summary>
        /// Goes straight to Close. AppKit's performClose first asks the delegate's
        /// windowShouldClose and does nothing if the delegate declines.
        /// </summary>
        public virtual void PerformClose(NSObject sender) => Close();
    }

    public enum NSBackingStore : ulong { Retained = 0, Nonretained = 1, Buffered = 2 }

    public class NSPanel : NSWindow
    {
        public NSPanel() { }
        public NSPanel(IntPtr handle) : base(handle) { }
        public NSPanel(NSCoder coder) : base(coder) { }
        public virtual bool FloatingPanel { get; set; }
    }

    public class NSSavePanel : NSPanel
    {
        public virtual string Prompt { get; set; }
        public virtual string Message { get; set; }
        public virtual string NameFieldStringValue { get; set; }
        public virtual bool CanCreateDirectories { get; set; }
        public virtual string[] AllowedFileTypes { get; set; }
        public virtual NSUrl DirectoryUrl { get; set; }
        public virtual NSUrl Url { get; protected set; }

        /// <summary>A file panel is a window of its own that the user answers; there is none here.</summary>
        public virtual nint RunModal() => throw Cocoa.Missing("A file panel");
        public virtual void BeginSheet(NSWindow window, Action<nint> onComplete) => throw Cocoa.Missing("A file panel");
    }

    public class NSOpenPanel : NSSavePanel
    {
        public static NSOpenPanel OpenPanel => new NSOpenPanel();
        public virtual bool CanChooseFiles { get; set; } = true;
        public virtual bool CanChooseDirectories { get; set; }
        public virtual bool AllowsMultipleSelection { get; set; }
        public virtual bool ResolvesAliases { get; set; } = true;
        public virtual NSUrl[] Urls { get; protected set; } = new NSUrl[0];
        public virtual nint RunModal(string[] types) => RunModal();
        public virtual nint RunModal(string directory, string fileName) => RunModal();
        /// <summary>The chosen path, once the panel has been answered.</summary>
        public string Filename => Url?.Path;
        public string Directory => DirectoryUrl?.Path;
    }

    /// <summary>Loads its window from the nib of that name when first asked for it (refused here: no nibs).</summary>
    public class NSWindowController : NSResponder
    {
        readonly string windowNibName;
        NSWindow window;

        public NSWindowController() { }
        public NSWindowController(IntPtr handle) : base(handle) { }
        public NSWindowController(NSCoder coder) : base(coder) { }
        public NSWindowController(string windowNibName) { this.windowNibName = windowNibName; }
        public NSWindowController(string windowNibName, NSObject owner) { this.windowNibName = windowNibName; }
        public NSWindowController(NSWindow window) { Window = window; }
        protected NSWindowController(NSObjectFlag t) : base(t) { }

        public string WindowNibName => windowNibName;
        public virtual bool IsWindowLoaded => window != null;

        public virtual NSWindow Window
        {
            get
            {
                if (window == null && windowNibName != null) LoadWindow();
                return window;
            }
            set { window = value; if (value != null) value.WindowController = this; }
        }

        public virtual void LoadWindow()
        {
            NSBundle.LoadNib(windowNibName, this);
            WindowDidLoad();
        }

        public virtual void WindowDidLoad() { }
        public virtual void WindowWillLoad() { }
        public virtual void ShowWindow(NSObject sender) => Window?.MakeKeyAndOrderFront(sender);
        public virtual void Close() => window?.Close();
    }

    public class NSViewController : NSResponder
    {
        readonly string nibName;
        NSView view;

        public NSViewController() { }
        public NSViewController(IntPtr handle) : base(handle) { }
        public NSViewController(NSCoder coder) : base(coder) { }
        public NSViewController(string nibNameOrNull, NSBundle nibBundleOrNull) { nibName = nibNameOrNull; }
        protected NSViewController(NSObjectFlag t) : base(t) { }

        public string NibName => nibName;
        public virtual NSObject RepresentedObject { get; set; }
        public virtual string Title { get; set; }

        public virtual NSView View
        {
            get
            {
                if (view == null && nibName != null) LoadView();
                return view;
            }
            set => view = value;
        }

        public virtual void LoadView()
        {
            NSBundle.LoadNib(nibName, this);
            ViewDidLoad();
        }

        public virtual void ViewDidLoad() { }
        public virtual void ViewWillAppear() { }
        public virtual void ViewDidAppear() { }
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }
        public virtual void WillFinishLaunching(NSNotification notification) { }
        public virtual void WillTerminate(NSNotification notification) { }
        public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) => NSApplicationTerminateReply.Now;
        public virtual bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows) => true;
        public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
        public virtual void DidBecomeActive(NSNotification notification) { }
    }

    /// <summary>The application object; running it (the Cocoa event loop) is refused here.</summary>
    public class NSApplication : NSResponder
    {
        static bool initialized;

        public static bool CheckForEventAndDelegateMismatches { get; set; } = true;
        public static bool CheckForIllegalCrossThreadCalls { get; set; } = true;
        public static NSApplication SharedApplication { get; } = new NSApplication();

        public virtual NSApplicationDelegate Delegate { get; set; }
        public virtual NSMenu MainMenu { get; set; }
        public virtual NSWindow KeyWindow => Windows.FirstOrDefault(w => w.IsKeyWindow);
        public virtual NSWindow MainWindow => KeyWindow;
        public virtual NSWindow ModalWindow { get; private set; }
        public virtual bool Active { get; private set; }
        public virtual NSImage ApplicationIconImage { get; set; }
        public virtual NSDockTile DockTile { get; } = new NSDockTile();
        /// <summary>
        /// Always empty, so KeyWindow and MainWindow stay null even after MakeKeyAndOrderFront.
        /// AppKit lists the application's windows.
        /// </summary>
        public virtual NSWindow[] Windows => new NSWindow[0];

        /// <summary>Readies the stand-in for use; the calling thread becomes the main thread.</summary>
        public static void Init()
        {
            if (initialized) return;
            initialized = true;
            NSObject.SetMainContext(System.Threading.SynchronizationContext.Current);
            _ = NSThread.MainThread;
        }

        public static void Main(string[] args) => throw Cocoa.Missing("The application's event loop");
        public static void EnsureUIThread() { }

        public virtual void Run() => throw Cocoa.Missing("The application's event loop");
        /// <summary>
        /// Skips the delegate's ApplicationShouldTerminate, which AppKit asks first, and ends the
        /// process with exit code 0 right after WillTerminate.
        /// </summary>
        public virtual void Terminate(NSObject sender)
        {
            Delegate?.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification", this, null));
            Environment.Exit(0);
        }
        public virtual void ActivateIgnoringOtherApps(bool flag) => Active = true;
        public virtual nint RunModalForWindow(NSWindow theWindow) => throw Cocoa.Missing("A modal window");
        public virtual void StopModal() => ModalWindow = null;
        public virtual void StopModalWithCode(nint returnCode) => ModalWindow = null;
        public virtual void AbortModal() => ModalWindow = null;
        public virtual void ReplyToApplicationShouldTerminate(bool shouldTerminate) { if (shouldTerminate) Terminate(this); }
        public virtual bool SetActivationPolicy(NSApplicationActivationPolicy activationPolicy) => true;
        public virtual void Hide(NSObject sender) { }
        public virtual void Unhide(NSObject sender) { }
        public virtual void OrderFrontStandardAboutPanel(NSObject sender) { }
        public virtual void BeginSheet(NSWindow sheet, NSWindow docWindow) => throw Cocoa.Missing("A sheet");
        public virtual void EndSheet(NSWindow sheet) => sheet.OrderOut(this);
        public virtual void EndSheet(NSWindow sheet, nint returnCode) => sheet.OrderOut(this);
    }

    public class NSDockTile : NSObject
    {
        public string BadgeLabel { get; set; }
    }

    public class NSMenu : NSObject
    {
        readonly List<NSMenuItem> items = new List<NSMenuItem>();

        public NSMenu() { }
        public NSMenu(IntPtr handle) : base(handle) { }
        public NSMenu(NSCoder coder) { }
        public NSMenu(string title) { Title = title; }

        public string Title { get; set; } = "";
        public bool AutoEnablesItems { get; set; } = true;
        public NSObject Delegate { get; set; }
        public nint Count => items.Count;
        public NSMenuItem[] ItemArray() => items.ToArray();
        public NSMenuItem[] Items { get => items.ToArray(); set { items.Clear(); items.AddRange(value); } }

        /// <summary>
        /// An item already in another menu is added anyway, and its Menu moves here; AppKit throws
        /// for such an item. RemoveItem leaves the item's Menu set, where AppKit clears it.
        /// </summary>
        public void AddItem(NSMenuItem newItem) { items.Add(newItem); newItem.Menu = this; }
        public void InsertItem(NSMenuItem newItem, nint index) { items.Insert((int)index, newItem); newItem.Menu = this; }
        public void RemoveItem(NSMenuItem item) => items.Remove(item);
        public void RemoveItemAt(nint index) => items.RemoveAt((int)index);
        public void RemoveAllItems() => items.Clear();
        public NSMenuItem ItemAt(nint index) => items[(int)index];
        public NSMenuItem ItemWithTitle(string title) => items.FirstOrDefault(i => i.Title == title);
        public NSMenuItem ItemWithTag(nint tag) => items.FirstOrDefault(i => i.Tag == tag);
        public nint IndexOf(NSMenuItem item) => items.IndexOf(item);
        public void Update() { }
        public void CancelTracking() { }
        public static void PopUpContextMenu(NSMenu menu, NSEvent theEvent, NSView view) => throw Cocoa.Missing("A context menu");
        public bool PopUpMenu(NSMenuItem item, CGPoint location, NSView view) => throw Cocoa.Missing("A pop-up menu");
    }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem() { }
        public NSMenuItem(IntPtr handle) : base(handle) { }
        public NSMenuItem(NSCoder coder) { }
        public NSMenuItem(string title) { Title = title; }
        public NSMenuItem(string title, EventHandler handler) { Title = title; Activated += handler; }
        public NSMenuItem(string title, string charCode, EventHandler handler) { Title = title; KeyEquivalent = charCode; Activated += handler; }
        public NSMenuItem(string title, ObjCRuntime.Selector selectorAction, string charCode) { Title = title; Action = selectorAction; KeyEquivalent = charCode; }

        public event EventHandler Activated;
        public static NSMenuItem SeparatorItem => new NSMenuItem { IsSeparatorItem = true };

        public string Title { get; set; } = "";
        public NSAttributedString AttributedTitle { get; set; }
        public string KeyEquivalent { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public bool Hidden { get; set; }
        public NSImage Image { get; set; }
        public NSCellStateValue State { get; set; }
        public nint Tag { get; set; }
        public NSMenu Submenu { get; set; }
        public NSMenu Menu { get; internal set; }
        public NSObject Target { get; set; }
        public ObjCRuntime.Selector Action { get; set; }
        public NSObject RepresentedObject { get; set; }
        public NSView View { get; set; }
        public string ToolTip { get; set; }
        public bool IsSeparatorItem { get; private set; }
        public bool HasSubmenu => Submenu != null;

        /// <summary>Raises Activated, as choosing the item does.</summary>
        public void PerformActivated() => Activated?.Invoke(this, EventArgs.Empty);
    }

    public class NSStatusBar : NSObject
    {
        public static NSStatusBar SystemStatusBar { get; } = new NSStatusBar();
        public nfloat Thickness => 22;
        public NSStatusItem CreateStatusItem(nfloat length) => new NSStatusItem { Length = length };
        public NSStatusItem CreateStatusItem(NSStatusItemLength length) => new NSStatusItem { Length = (int)length };
        public void RemoveStatusItem(NSStatusItem item) { }
    }

    public class NSStatusItem : NSObject
    {
        public event EventHandler DoubleClick;
        /// <summary>Raises DoubleClick, as a double click on the item does.</summary>
        public void PerformDoubleClick() => DoubleClick?.Invoke(this, EventArgs.Empty);
        public nfloat Length { get; set; }
        public NSMenu Menu { get; set; }
        public NSImage Image { get; set; }
        public NSImage AlternateImage { get; set; }
        public string Title { get; set; }
        public string ToolTip { get; set; }
        public bool HighlightMode { get; set; }
        public bool Enabled { get; set; } = true;
        public NSView View { get; set; }
        public NSStatusBarButton Button { get; } = new NSStatusBarButton();
        public void PopUpStatusItemMenu(NSMenu menu) => throw Cocoa.Missing("A status bar menu");
    }

    public class NSStatusBarButton : NSButton { }

    public class NSFont : NSObject
    {
        public string FontName { get; private set; }
        public nfloat PointSize { get; private set; }
        /// <summary>
        /// Always returns a font, whatever the name; AppKit returns null for a name it cannot find.
        /// A size of 0 is kept as 0 here, where AppKit's system-font methods give the default size.
        /// </summary>
        public static NSFont FromFontName(string fontName, nfloat fontSize) => new NSFont { FontName = fontName, PointSize = fontSize };
        public static NSFont SystemFontOfSize(nfloat fontSize) => FromFontName(".AppleSystemUIFont", fontSize);
        public static NSFont BoldSystemFontOfSize(nfloat fontSize) => FromFontName(".AppleSystemUIFontBold", fontSize);
        public static nfloat SystemFontSize => 13;
        public static nfloat SmallSystemFontSize => 11;
    }

    /// <summary>A colour by its RGBA components (0..1).</summary>
    public class NSColor : NSObject
    {
        public nfloat RedComponent { get; private set; }
        public nfloat GreenComponent { get; private set; }
        public nfloat BlueComponent { get; private set; }
        public nfloat AlphaComponent { get; private set; }

        public static NSColor FromCalibratedRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha) =>
            new NSColor { RedComponent = red, GreenComponent = green, BlueComponent = blue, AlphaComponent = alpha };
        public static NSColor FromRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha) => FromCalibratedRgba(red, green, blue, alpha);
        public static NSColor FromDeviceRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha) => FromCalibratedRgba(red, green, blue, alpha);
        public static NSColor FromSrgb(nfloat red, nfloat green, nfloat blue, nfloat alpha) => FromCalibratedRgba(red, green, blue, alpha);
        public static NSColor FromCalibratedWhite(nfloat white, nfloat alpha) => FromCalibratedRgba(white, white, white, alpha);
        public static NSColor FromRgb(nfloat red, nfloat green, nfloat blue) => FromCalibratedRgba(red, green, blue, 1);
        public static NSColor FromDeviceRgb(nfloat red, nfloat green, nfloat blue) => FromCalibratedRgba(red, green, blue, 1);
        public static NSColor FromRgb(int red, int green, int blue) => FromCalibratedRgba(red / (nfloat)255f, green / (nfloat)255f, blue / (nfloat)255f, 1);
        public static NSColor FromRgba(int red, int green, int blue, int alpha) => FromCalibratedRgba(red / (nfloat)255f, green / (nfloat)255f, blue / (nfloat)255f, alpha / (nfloat)255f);

        public static NSColor Clear => FromCalibratedRgba(0, 0, 0, 0);
        public static NSColor White => FromCalibratedRgba(1, 1, 1, 1);
        public static NSColor Black => FromCalibratedRgba(0, 0, 0, 1);
        public static NSColor Red => FromCalibratedRgba(1, 0, 0, 1);
        public static NSColor Green => FromCalibratedRgba(0, 1, 0, 1);
        public static NSColor Blue => FromCalibratedRgba(0, 0, 1, 1);
        public static NSColor Gray => FromCalibratedRgba(0.5f, 0.5f, 0.5f, 1);
        public static NSColor LightGray => FromCalibratedRgba(2 / 3f, 2 / 3f, 2 / 3f, 1);
        public static NSColor DarkGray => FromCalibratedRgba(1 / 3f, 1 / 3f, 1 / 3f, 1);
        public static NSColor Orange => FromCalibratedRgba(1, 0.5f, 0, 1);
        public static NSColor Yellow => FromCalibratedRgba(1, 1, 0, 1);
        /// <summary>
        /// These system colours are fixed RGBA values that ignore the appearance. In AppKit they
        /// are dynamic, and reading RedComponent from them throws unless they are first converted
        /// to an RGB colour space.
        /// </summary>
        public static NSColor ControlText => Black;
        public static NSColor ControlBackground => White;
        public static NSColor WindowBackground => FromCalibratedWhite(0.93f, 1);
        public static NSColor SelectedControl => FromCalibratedRgba(0.7f, 0.84f, 1, 1);
        public static NSColor Control => FromCalibratedWhite(0.93f, 1);
        public static NSColor Text => Black;
        public static NSColor SecondaryLabelColor => FromCalibratedWhite(0, 0.5f);
        public static NSColor LabelColor => Black;
        public static NSColor LinkColor => Blue;

        public NSColor ColorWithAlphaComponent(nfloat alpha) => FromCalibratedRgba(RedComponent, GreenComponent, BlueComponent, alpha);
        public CoreGraphics.CGColor CGColor => new CoreGraphics.CGColor(RedComponent, GreenComponent, BlueComponent, AlphaComponent);
        public void Set() { }
        public void SetFill() { }
        public void SetStroke() { }
    }

    public class NSGradient : NSObject
    {
        public NSGradient(NSColor startingColor, NSColor endingColor) { Colors = new[] { startingColor, endingColor }; }
        public NSGradient(NSColor[] colors) { Colors = colors; }
        public NSColor[] Colors { get; }
        public void DrawInRect(CGRect rect, nfloat angle) { }
        public void DrawInBezierPath(NSBezierPath path, nfloat angle) { }
    }

    /// <summary>A path of points; drawing it needs a graphics context, which is absent here, so it draws nothing.</summary>
    public class NSBezierPath : NSObject
    {
        readonly List<CGPoint> points = new List<CGPoint>();
        public nfloat LineWidth { get; set; } = 1;
        /// <summary>
        /// Only the From factories set Bounds; MoveTo, LineTo and the Append methods leave it as it
        /// was. AppKit computes the bounds from the path's elements.
        /// </summary>
        public CGRect Bounds { get; private set; }
        public CGPoint[] Points => points.ToArray();

        public static NSBezierPath FromRect(CGRect rect) => FromRoundedRect(rect, 0, 0);
        /// <summary>
        /// Only the rect's four corners are stored, and the radii are ignored, so an oval or
        /// rounded rect here has the same points as FromRect. AppKit builds curves.
        /// </summary>
        public static NSBezierPath FromOvalInRect(CGRect rect) => FromRoundedRect(rect, rect.Width / 2, rect.Height / 2);
        public static NSBezierPath FromRoundedRect(CGRect rect, nfloat xRadius, nfloat yRadius)
        {
            var p = new NSBezierPath { Bounds = rect };
            p.points.AddRange(new[] { rect.Location, new CGPoint(rect.Right, rect.Y), new CGPoint(rect.Right, rect.Bottom), new CGPoint(rect.X, rect.Bottom) });
            return p;
        }
        public static void FillRect(CGRect rect) { }
        public static void StrokeRect(CGRect rect) { }
        public void MoveTo(CGPoint point) => points.Add(point);
        public void LineTo(CGPoint point) => points.Add(point);
        public void ClosePath() { }
        public void AppendPathWithRect(CGRect rect) => points.AddRange(FromRect(rect).points);

        /// <summary>Adds the arc's end points (angles in degrees, counter-clockwise).</summary>
        public void AppendPathWithArc(CGPoint center, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise = false)
        {
            foreach (double a in new[] { (double)startAngle, (double)endAngle })
                points.Add(new CGPoint(center.X + radius * (nfloat)Math.Cos(a * Math.PI / 180), center.Y + radius * (nfloat)Math.Sin(a * Math.PI / 180)));
        }
        public void Fill() { }
        public void Stroke() { }
        public void AddClip() { }
    }

    public class NSCursor : NSObject
    {
        public static NSCursor ArrowCursor { get; } = new NSCursor();
        public static NSCursor PointingHandCursor { get; } = new NSCursor();
        public static NSCursor IBeamCursor { get; } = new NSCursor();
        public static NSCursor CurrentCursor { get; private set; } = ArrowCursor;
        public void Set() => CurrentCursor = this;
        public void Push() => CurrentCursor = this;
        /// <summary>
        /// Always returns to the arrow. AppKit keeps a stack of cursors, so Pop restores the one
        /// current before the last Push.
        /// </summary>
        public void Pop() => CurrentCursor = ArrowCursor;
    }

    public static class NSGraphics
    {
        public static void RectFill(CGRect rect) { }
        public static void FrameRect(CGRect rect) { }
        public static void DrawWindowBackground(CGRect rect) { }
    }

    public class NSGraphicsContext : NSObject
    {
        public static NSGraphicsContext CurrentContext { get; set; }
        public CoreGraphics.CGContext GraphicsPort { get; } = new CoreGraphics.CGContext();
        public CoreGraphics.CGContext CGContext => GraphicsPort;
        public static void GlobalSaveGraphicsState() { }
        public static void GlobalRestoreGraphicsState() { }
        public void SaveGraphicsState() { }
        public void RestoreGraphicsState() { }
    }

    /// <summary>Shows a message and buttons; it is a window the user answers, so running it is refused here.</summary>
    public class NSAlert : NSObject
    {
        readonly List<NSButton> buttons = new List<NSButton>();
        public string MessageText { get; set; } = "";
        public string InformativeText { get; set; } = "";
        public NSAlertStyle AlertStyle { get; set; }
        public NSImage Icon { get; set; }
        public bool ShowsSuppressionButton { get; set; }
        public NSButton SuppressionButton { get; } = new NSButton();
        public NSWindow Window { get; } = new NSPanel();
        public NSButton[] Buttons => buttons.ToArray();
        public NSView AccessoryView { get; set; }

        public NSButton AddButton(string title)
        {
            var b = new NSButton { Title = title, Tag = (nint)NSAlertButtonReturn.First + buttons.Count };
            buttons.Add(b);
            return b;
        }

        /// <summary>
        /// When every button title is empty, no button is added; AppKit's alertWithMessageText
        /// gives a default OK button then. That call's buttons also return 1, 0 and -1 in AppKit,
        /// not the 1000-based tags AddButton sets here.
        /// </summary>
        public static NSAlert WithMessage(string message, string defaultButton, string alternateButton, string otherButton, string full)
        {
            var a = new NSAlert { MessageText = message, InformativeText = full };
            foreach (var b in new[] { defaultButton, alternateButton, otherButton }) if (!string.IsNullOrEmpty(b)) a.AddButton(b);
            return a;
        }

        public nint RunModal() => throw Cocoa.Missing("An alert");
        public nint RunSheetModal(NSWindow window) => throw Cocoa.Missing("An alert");
        public void BeginSheet(NSWindow window, Action onEnded) => throw Cocoa.Missing("An alert");
        public void BeginSheetForResponse(NSWindow window, Action<nint> onEnded) => throw Cocoa.Missing("An alert");
    }

    public class NSArrayController : NSObject
    {
        public NSArrayController() { }
        public NSArrayController(IntPtr handle) : base(handle) { }
        public NSArrayController(NSCoder coder) { }
        public NSObject Content { get; set; }
        public NSObject[] ArrangedObjects() => (Content as NSArray)?.ToArray() ?? new NSObject[0];
        public NSIndexSet SelectionIndexes { get; set; } = new NSIndexSet();
        public nuint SelectionIndex { get => SelectionIndexes.FirstIndex; set => SelectionIndexes = new NSIndexSet(value); }
        public NSObject[] SelectedObjects => SelectionIndexes.ToArray().Where(i => (long)i < ArrangedObjects().Length).Select(i => ArrangedObjects()[(int)i]).ToArray();
        public bool SetSelectionIndex(nuint index) { SelectionIndex = index; return true; }
        public void AddObject(NSObject obj) => (Content as NSMutableArray)?.Add(obj);
        /// <summary>
        /// Empty body, so the object stays in Content. AppKit removes it from the content array.
        /// </summary>
        public void RemoveObject(NSObject obj) { }
        public void Rearrange() { }
    }

    public class NSTreeController : NSObject
    {
        public NSTreeController() { }
        public NSTreeController(IntPtr handle) : base(handle) { }
        public NSTreeController(NSCoder coder) { }
        public NSObject Content { get; set; }
        public NSIndexPath[] SelectionIndexPaths { get; set; } = new NSIndexPath[0];
        public NSObject[] SelectedObjects { get; set; } = new NSObject[0];
        public bool SetSelectionIndexPath(NSIndexPath indexPath) { SelectionIndexPaths = new[] { indexPath }; return true; }
        public void Rearrange() { }
    }

    public static class NSImageName
    {
        public const string Caution = "NSCaution";
        public const string Info = "NSInfo";
        public const string StatusAvailable = "NSStatusAvailable";
        public const string StatusNone = "NSStatusNone";
        public const string StatusUnavailable = "NSStatusUnavailable";
        public const string StatusPartiallyAvailable = "NSStatusPartiallyAvailable";
        public const string ApplicationIcon = "NSApplicationIcon";
        public const string ActionTemplate = "NSActionTemplate";
    }

    /// <summary>Animates views' frames and fades; with no screen to draw on, Start puts each view in its end state.</summary>
    public class NSAnimation : NSObject
    {
        public NSAnimation() { }
        public NSAnimation(double duration, NSAnimationCurve animationCurve) { Duration = duration; AnimationCurve = animationCurve; }
        public event EventHandler AnimationDidEnd;
        public event EventHandler AnimationDidStop;
        public double Duration { get; set; }
        public NSAnimationCurve AnimationCurve { get; set; }
        public NSAnimationBlockingMode AnimationBlockingMode { get; set; }
        public float FrameRate { get; set; }
        public NSObject Delegate { get; set; }
        public bool IsAnimating { get; private set; }
        /// <summary>
        /// Runs synchronously whatever the Duration, FrameRate or blocking mode, and calls no
        /// delegate. AppKit advances over Duration and, in the non-blocking modes, returns before
        /// the end.
        /// </summary>
        public virtual void StartAnimation() { IsAnimating = true; Finish(); IsAnimating = false; AnimationDidEnd?.Invoke(this, EventArgs.Empty); }
        public virtual void StopAnimation() { IsAnimating = false; AnimationDidStop?.Invoke(this, EventArgs.Empty); }
        protected virtual void Finish() { }
    }

    public class NSViewAnimation : NSAnimation
    {
        public static readonly NSString TargetKey = new NSString("NSViewAnimationTargetKey");
        public static readonly NSString StartFrameKey = new NSString("NSViewAnimationStartFrameKey");
        public static readonly NSString EndFrameKey = new NSString("NSViewAnimationEndFrameKey");
        public static readonly NSString EffectKey = new NSString("NSViewAnimationEffectKey");
        public static readonly NSString FadeInEffect = new NSString("NSViewAnimationFadeInEffect");
        public static readonly NSString FadeOutEffect = new NSString("NSViewAnimationFadeOutEffect");

        public NSViewAnimation() { }
        public NSViewAnimation(NSDictionary[] viewAnimations) { ViewAnimations = viewAnimations; }
        public NSDictionary[] ViewAnimations { get; set; } = new NSDictionary[0];

        protected override void Finish()
        {
            foreach (var d in ViewAnimations)
            {
                var target = d[TargetKey];
                var end = d[EndFrameKey] as NSValue;
                var effect = d[EffectKey] as NSString;
                if (target is NSView v)
                {
                    if (end != null) v.Frame = end.CGRectValue;
                    if (effect != null) v.Hidden = effect.Equals(FadeOutEffect);
                }
                else if (target is NSWindow w)
                {
                    if (end != null) w.SetFrame(end.CGRectValue, true);
                    // Only IsVisible changes for a window, and IsKeyWindow stays as it was; any
                    // effect other than fade-out makes the window visible. AppKit's fade-out
                    // orders the window out.
                    if (effect != null) w.IsVisible = !effect.Equals(FadeOutEffect);
                }
            }
        }
    }

    public class NSUserNotification : NSObject
    {
        public const string NSUserNotificationDefaultSoundName = "DefaultSoundName";
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string InformativeText { get; set; }
        public string SoundName { get; set; }
        public string Identifier { get; set; }
        public NSDictionary UserInfo { get; set; }
        public bool HasActionButton { get; set; }
        public string ActionButtonTitle { get; set; }
        public NSDate DeliveryDate { get; set; }
        public bool Presented { get; internal set; }
    }

    public class UNCDidActivateNotificationEventArgs : EventArgs
    {
        public UNCDidActivateNotificationEventArgs(NSUserNotification notification) { Notification = notification; }
        public NSUserNotification Notification { get; }
    }

    public class UNCDidDeliverNotificationEventArgs : EventArgs
    {
        public UNCDidDeliverNotificationEventArgs(NSUserNotification notification) { Notification = notification; }
        public NSUserNotification Notification { get; }
    }

    public delegate bool UNCShouldPresentNotification(NSUserNotificationCenter center, NSUserNotification notification);

    /// <summary>Keeps the notifications delivered to it; there is no Notification Center here to show them.</summary>
    public class NSUserNotificationCenter : NSObject
    {
        readonly List<NSUserNotification> delivered = new List<NSUserNotification>();
        public static NSUserNotificationCenter DefaultUserNotificationCenter { get; } = new NSUserNotificationCenter();

        public event EventHandler<UNCDidActivateNotificationEventArgs> DidActivateNotification;
        public event EventHandler<UNCDidDeliverNotificationEventArgs> DidDeliverNotification;
        public UNCShouldPresentNotification ShouldPresentNotification { get; set; }
        public NSObject Delegate { get; set; }
        public NSUserNotification[] DeliveredNotifications => delivered.ToArray();

        /// <summary>Delivers the notification now, or keeps it for delivery when its date lies ahead.</summary>
        public void ScheduleNotification(NSUserNotification notification)
        {
            if (notification.DeliveryDate == null || notification.DeliveryDate.Value <= DateTime.UtcNow) DeliverNotification(notification);
            else scheduled.Add(notification);
        }

        /// <summary>
        /// A notification with a later date stays in this list. Nothing delivers it when the date
        /// comes, as Notification Center does.
        /// </summary>
        readonly List<NSUserNotification> scheduled = new List<NSUserNotification>();
        public NSUserNotification[] ScheduledNotifications => scheduled.ToArray();

        public void DeliverNotification(NSUserNotification notification)
        {
            delivered.Add(notification);
            notification.Presented = ShouldPresentNotification?.Invoke(this, notification) ?? false;
            DidDeliverNotification?.Invoke(this, new UNCDidDeliverNotificationEventArgs(notification));
        }

        /// <summary>Raises DidActivateNotification, as the user's click on it does.</summary>
        public void Activate(NSUserNotification notification) => DidActivateNotification?.Invoke(this, new UNCDidActivateNotificationEventArgs(notification));
        public void RemoveDeliveredNotification(NSUserNotification notification) => delivered.Remove(notification);
        public void RemoveAllDeliveredNotifications() => delivered.Clear();
    }

    public class NSImage : NSObject
    {
        public NSImage() { }
        public NSImage(string fileName) { FileName = fileName; }
        public NSImage(NSData data) { Data = data; }
        public NSImage(NSData data, bool ignoresOrientation) { Data = data; }
        public NSImage(CGSize size) { Size = size; }
        public NSImage(NSUrl url) { FileName = url.Path; }
        public string FileName { get; }
        public NSData Data { get; }
        public CGSize Size { get; set; }
        public bool Template { get; set; }
        public string Name { get; private set; }

        public static NSImage FromStream(Stream stream) => new NSImage(NSData.FromStream(stream));

        /// <summary>The image file of that name, or null when there is none (as Cocoa answers for a missing file).</summary>
        public static NSImage FromFile(string filename) => File.Exists(filename) ? new NSImage(filename) : null;
        /// <summary>
        /// Always returns a new image with only Name set, even for an unknown name, where AppKit
        /// returns null. No image here is decoded, so Size stays zero unless it is set.
        /// </summary>
        public static NSImage ImageNamed(string name) => new NSImage { Name = name };
        public void LockFocus() { }
        public void UnlockFocus() { }
        public void Draw(CGRect dstRect, CGRect srcRect, NSCompositingOperation op, nfloat delta) { }
        public void DrawInRect(CGRect rect) { }
    }

    [Flags]
    public enum NSWorkspaceIconCreationOptions : ulong
    {
        NSExcludeQuickDrawElementsIconCreationOption = 1 << 1,
        NSExclude10_4ElementsIconCreationOption = 1 << 2,
        ExcludeQuickDrawElementsIconCreationOption = NSExcludeQuickDrawElementsIconCreationOption,
    }

    public class NSWorkspace : NSObject
    {
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

        /// <summary>Custom Finder icons are a macOS feature; no file manager here reads them.</summary>
        public bool SetIconforFile(NSImage image, string fullPath, NSWorkspaceIconCreationOptions options) =>
            throw new PlatformNotSupportedException("Setting a file icon needs the macOS Finder.");

        public bool OpenUrl(NSUrl url)
        {
            // Always returns true; a failure to start shows up as an exception from Process.Start.
            // AppKit returns false instead.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url.AbsoluteString) { UseShellExecute = true });
            return true;
        }

        public bool OpenFile(string fullPath)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullPath) { UseShellExecute = true });
            return true;
        }
    }
}
