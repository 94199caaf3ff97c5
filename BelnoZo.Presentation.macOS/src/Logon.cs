using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using Logging;
using CoreAnimation;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS
{
    /// <summary>
    /// Logon window that resizes itself and its account table with an NSViewAnimation whenever the
    /// account list changes height.
    /// </summary>
    [Register("Logon")]
    public class Logon : NSWindow, INSAnimationDelegate
    {
        #region private vars

        /// <summary>
        /// Guards against starting a second resize while one runs; it is reset only in
        /// animationDidEnd.
        /// </summary>
        private bool _animating = false;

        /// <summary>
        /// Animation descriptors for the next run: the table entry is added first, then the window
        /// entry, and both run in one NSViewAnimation.
        /// </summary>
        private List<NSDictionary> _mutAnimations = new List<NSDictionary>();

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public Logon(IntPtr handle) : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public Logon(NSCoder coder) : base(coder)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        #endregion

        public event EventHandler DoneAnimating;

        #region Public Methods

        /// <summary>
        /// When the window is done animating clear the pending animations and notify the listeners
        /// </summary>
        /// <param name="animation"></param>
        [Export("animationDidEnd:")]
        public void vwaAnimator_AnimationDidEnd(NSAnimation animation)
        {
            // Clearing here keeps descriptors from a finished run out of the next one.
            _mutAnimations.Clear();
            _animating = false;

            if (DoneAnimating != null)
                DoneAnimating(this, new EventArgs());
        }

        private CGRect RedrawAccountTable(CGSize pMaxSize, NSMutableArray accounts, BRABERIATable accountTable)
        {
            RedrawAccountViews(accounts, accountTable);

            // get tracking height for table
            nfloat intHeight = 0;
            if (accounts.Count > 0)
            {
                // The table height is taken from the bottom edge of the last account view, so
                // RedrawAccountViews must lay the rows out first.
                LogonAccountController objAccount = accounts.GetItem<LogonAccountController>(accounts.Count - 1);
                if (objAccount != null)
                    intHeight = objAccount.View.Frame.Y + objAccount.View.Frame.Size.Height + (2 * accountTable.IntercellSpacing.Height);
            }

            // expand/shrink the account table
            NSMutableDictionary dictTable = new NSMutableDictionary();
            // Animates the enclosing scroll view rather than the table, so the visible area grows
            // or shrinks.
            dictTable[new NSString("NSViewAnimationTargetKey")] = accountTable.EnclosingScrollView;

            // build new table frame
            CGRect mtxTableFrame = accountTable.EnclosingScrollView.Frame;

            // max height less than table height
            if (intHeight >= pMaxSize.Height)
                mtxTableFrame.Height = pMaxSize.Height;
            else
                mtxTableFrame.Height = intHeight;

            dictTable[new NSString("NSViewAnimationEndFrameKey")] = NSValue.FromCGRect(mtxTableFrame);
            _mutAnimations.Add(dictTable);

            // An empty account list gives a height of 0, which collapses the table.
            return mtxTableFrame;
        }
        private void RedrawAccountViews(NSMutableArray accounts, BRABERIATable accountTable)
        {
            // if the superview does not have the account view, then add it
            for (nuint i = 0; i < accounts.Count; i++)
            {
                LogonAccountController objAccount = accounts.GetItem<LogonAccountController>(i);
                if (objAccount != null)
                {
                    // set the superview dirty regions so that the views are redrawn
                    if (objAccount.View.Superview != null)
                        objAccount.View.Superview.SetNeedsDisplayInRect(objAccount.View.Frame);

                    // determine account y coordinate
                    nfloat y = 0;
                    // The first row sits at y = 0; each later row sits below the previous one plus
                    // the intercell spacing, e.g. 0, 80+2=82, 164 for 80-point rows with 2-point
                    // spacing.
                    if (i != 0)
                    {
                        LogonAccountController objPrevAccount = accounts.GetItem<LogonAccountController>(i - 1);
                        y = objPrevAccount.View.Frame.Y + accountTable.IntercellSpacing.Height + objPrevAccount.View.Frame.Size.Height;
                    }

                    // calc the new frame
                    objAccount.View.Frame = new CGRect(objAccount.View.Frame.X, y, objAccount.View.Frame.Size.Width, objAccount.View.Frame.Size.Height);
                    objAccount.View.NeedsDisplay = true;
                }
            }
        }

        /// <summary>
        /// Redraw the window and animate it growing or shrinking depending on the size of the account list
        /// </summary>
        public void RedrawLogon(NSMutableArray accounts, BRABERIATable accountTable)
        {
            // don't animate if we are already animating
            if (_animating || accountTable == null || Screen == null)
                return;

            // Current heights to compare change
            nfloat curTableHeight = accountTable.EnclosingScrollView.Frame.Size.Height;

            // calc change height - top of the window is the most up to date
            nfloat tableTopDif = Frame.Size.Height - accountTable.EnclosingScrollView.Frame.Size.Height;
            // A negative difference means the frames are not laid out yet, so a fixed 200-point
            // allowance for the window area above the table is used.
            if (tableTopDif < 0)
                tableTopDif = 200; //starting height

            // calc the height for the account table
            nfloat maxHeight = Screen.VisibleFrame.Size.Height - tableTopDif;

            // Determine the new point and size of the account table
            CGSize maxTableSize = new CGSize(accountTable.Frame.Size.Width, maxHeight);
            // Queues the table animation into _mutAnimations as a side effect, so it has to run
            // before the window entry is added.
            _mutAnimations.Clear();
            CGRect mtxTable = RedrawAccountTable(maxTableSize, accounts, accountTable);

            // new height after the redraw
            nfloat newTableHeight = mtxTable.Size.Height;

            // calc the delta of the height - if we made the account table taller then we need to grow the window
            nfloat heightDif = curTableHeight - newTableHeight;
           
            // With no change in height, nothing is animated and the queued table entry stays in
            // _mutAnimations until the next redraw clears it.
            if (heightDif != 0)
            {
                _animating = true;

                NSMutableDictionary dictWindow = new NSMutableDictionary();
                NSString terget = new NSString("NSViewAnimationTargetKey");
                NSString endFrame = new NSString("NSViewAnimationEndFrameKey");

                nfloat xHeight = Frame.Size.Height - heightDif;

                //build new window frame - y coordinate need to move down with change of top position
                dictWindow[terget] = this; dictWindow[endFrame] = NSValue.FromCGRect(new CGRect(Frame.X, Frame.Y + heightDif, Frame.Width, xHeight));
                _mutAnimations.Add(dictWindow);

                // Delegate = this routes animationDidEnd back to this window, which clears the
                // queue and raises DoneAnimating.
                NSViewAnimation animation = new NSViewAnimation(_mutAnimations.ToArray())
                {
                    Duration = .5,
                    AnimationCurve = NSAnimationCurve.EaseInOut,
                    Delegate = this
                };

                animation.StartAnimation();
            }
        }

        #endregion //public methods

    }
}
