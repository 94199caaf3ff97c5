using System;
using Foundation;
using AppKit;
using System.Linq;
using BelnoZo.Presentation;
using BelnoZo.Presentation.Interfaces;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS
{
    [Register ("WorkspaceViewCell")]
	public class WorkspaceViewCell : NSView
    {
        public WorkspaceViewModel CurrentModel { get; set; }

        private NSTextField _vaultLabel;

        [Export("vaultLabel")]
        public NSTextField VaultLabel
        {
            get => _vaultLabel;
            [Export("setVaultLabel:")]
            set
            {
                WillChangeValue("vaultLabel");
                _vaultLabel?.Dispose();
                
                _vaultLabel = value;

                DidChangeValue("vaultLabel");
            }
        }

        public string VaultName { get; set; }

        private NSImageView _syncStatusImage, _synclfcStatusSpinnerImg;
        private NSImageView _vaultImage;
        private NSTextField _lastSyncLabel;
        private Progressbar _progressbar;
		
        private NSTextField _progressETALabel;
        private NSButton _menuButton;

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

        private NSTrackingArea _trackingArea;
        
        [Export ("updateTrackingAreas")]
        public override void UpdateTrackingAreas()
        {
            EnsureTrackingArea();
			
            if (!TrackingAreas().Contains(_trackingArea))
            {
                AddTrackingArea(_trackingArea);
            }
        }
		
        public bool MouseOver { get; set; }

        private void UpdateMouseOver(bool mouseOver)
        {
            MouseOver = mouseOver;
            NeedsDisplay = true;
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

        public NSColor BackgroundColor { get; set; }

        public override void DrawRect(CGRect dirtyRect)
        {
            BackgroundColor = this.GetColorFromHex(this.MouseOver ? "#FFDADADA" : "#FFEFEFEF");
            BackgroundColor.SetFill();
            NSGraphics.RectFill(dirtyRect);
            base.DrawRect(dirtyRect);
        }

        public WorkspaceViewCell(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public WorkspaceViewCell(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
            ActionLinkClickedAction = (pVaultName, pLabel) => { };
        }

        public Action<string, string> ActionLinkClickedAction { get; set; }
        [Outlet ("activityspinner")]
        public BelnoZo.Presentation.macOS.Progressbar ActivitySpinner { get; private set; }

        [Outlet ("actionLink")]
        public BelnoZo.Presentation.macOS.BRABERIALinkButton ActionLink { get; private set; }

        [Outlet ("lastSyncLabel")]
        public NSTextField LastSyncLabel { get; private set; }

        [Outlet ("menuButton")]
        public NSButton MenuButton { get; private set; }

        [Outlet ("progressbar")]
        public Progressbar Progressbar { get; private set; }

        [Outlet ("progressETALabel")]
        public NSTextField ProgressETALabel { get; private set; }

        [Outlet ("synclfcStatusSpinnerImg")]
        public NSImageView SynclfcStatusSpinnerImg { get; private set; }

        [Outlet ("syncStatusImage")]
        public NSImageView SyncStatusImage { get; private set; }

        [Outlet ("vaultImage")]
        public NSImageView VaultImage { get; private set; }

        [Action ("menuClicked:")]
        private void btnMenu_click (NSObject sender)
        {
            var ourButton = sender as NSButton;
            if (ourButton != null)
            {
                var menuButtonCell = new NSPopUpButtonCell()
                {
                    Menu = DashboardWorkspaceTable.CreateMenu(this.CurrentModel)
                };
                menuButtonCell.Menu.ItemArray()[0].State = NSCellStateValue.Off;
                CGRect pop_up_rect = ourButton.Frame;
                pop_up_rect.X = 0;
                pop_up_rect.Y = ourButton.Frame.Size.Height / 2;
                menuButtonCell.PerformClick(pop_up_rect, ourButton);
            }
        }

        [Action ("actionLinkClicked:")]
        private void ActionLinkClicked (NSObject sender)
        {
            ActionLinkClickedAction(VaultName, VaultLabel.StringValue);
        }

        private void ReleaseDesignerOutlets ()
        {
            if (ActivitySpinner != null) {
				ActivitySpinner.Dispose ();
				ActivitySpinner = null;
			}

            if (ActionLink != null) {
                ActionLink.Dispose ();
                ActionLink = null;
            }

            if (LastSyncLabel != null) {
				LastSyncLabel.Dispose ();
				LastSyncLabel = null;
			}

            if (MenuButton != null) {
				MenuButton.Dispose ();
				MenuButton = null;
			}

            if (this.Progressbar != null) {
				this.Progressbar.Dispose ();
				this.Progressbar = null;
			}

            if (ProgressETALabel != null) {
				ProgressETALabel.Dispose ();
				ProgressETALabel = null;
			}

            if (SynclfcStatusSpinnerImg != null) {
				SynclfcStatusSpinnerImg.Dispose ();
				SynclfcStatusSpinnerImg = null;
			}

            if (SyncStatusImage != null) {
				SyncStatusImage.Dispose ();
				SyncStatusImage = null;
			}

            if (VaultImage != null) {
				VaultImage.Dispose ();
				VaultImage = null;
			}
        }
    }
}
