using System;
using System.Drawing;
using Foundation;
using AppKit;
using Logging;
using ObjCRuntime;
using System.ComponentModel;
using CoreGraphics;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
    [Register("AboutController")]
    public class AboutController : BaseWindowController,IAbout
    {
        #region Constructors

        // Called when created from unmanaged code
        public AboutController(IntPtr handle) : base (handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public AboutController(NSCoder coder) : base (coder)
        {
        }

        // Call to load from the XIB/NIB file
        public AboutController () : base ("About")
        {
        }
        #endregion
        #region Private properties

        NSString _body = new NSString();
        NSString _version = new NSString();
        /// <summary>
        /// Formatted once, when the controller is constructed, with the year of that moment put
        /// into the localized template; it is not recomputed while the controller lives.
        /// </summary>
        NSString _copyright = new NSString(string.Format(LocalizedStrings.getString("About_LblCopyright"), DateTime.Now.Year));

        #endregion
        public override void AwakeFromNib()
        {
            // Outlets from the nib are connected by the time AwakeFromNib runs, so logo can be
            // assigned here.
            NSImage nsImage = Icons.Instance.logo_logon;

            logo.Image = nsImage;

            base.AwakeFromNib();
        }
        public event ClickEventHandler exportLogsClicked;
        public event ClickEventHandler checkForUpdatesClicked;

        #region IAbout interface

        public void SetVersion(string pVersion)
        {
            // Assigning through the property rather than _version sends the version change
            // notifications, so the bound label refreshes.
            Version = new NSString(pVersion);
        }

        #endregion
        #region IForm

        public void SetAllowCheckForUpdates(bool pValue)
        {
        }

        #endregion


        #region Bindings
        [Export("body", ArgumentSemantic.None)]
        public NSString Body
        {
            get { return _body; }
            set
            {
                // Notifications are sent only when the new value differs, so assigning the same
                // string again leaves observers untouched.
                if (_body != value)
                {
                    this.WillChangeValue("body");
                    _body = value;
                    this.DidChangeValue("body");
                }
            }
        }

        public NSString Copyright
        {
            [Export("copyright")]
            get { return _copyright; }
            [Export("setCopyright:")]
            set
            {
                if (_copyright != value)
                {
                    this.WillChangeValue("copyright");
                    _copyright = value;
                    this.DidChangeValue("copyright");
                }
            }
        }

        public NSString Version
        {
            // The getter builds a new string on every read by merging the stored raw version into
            // the localized About_LblVersion template, while the setter stores and compares only
            // the raw value.
            [Export("version")]
            get { return new NSString(string.Format(LocalizedStrings.getString("About_LblVersion"), _version)); }
            [Export("setVersion:")]
            set
            {
                if (_version != value)
                {
                    this.WillChangeValue("version");
                    _version = value;
                    this.DidChangeValue("version");
                }
            }
        }
        #endregion
        #region Custom Actions
        #region IDispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The three backing strings are released together with the controller.
                this.SafeDispose(_version, _copyright, _body);
            }
            base.Dispose(disposing);
        }


        #endregion
        #region BaseWindowController

        public override void Close()
        {
            base.Close();
        }

        #endregion
        #endregion

        #region Designer generated code

        [Action("btnExportLogsClicked:")]
        void ExportLogsClicked(Foundation.NSObject sender)
        {
            // With no subscriber the click is ignored.
            if (exportLogsClicked != null)
            {
                exportLogsClicked();
            }
        }

        [Action("btnCheckForUpdatesClicked:")]
        void CheckForUpdatesClicked(Foundation.NSObject sender)
        {
            if (checkForUpdatesClicked != null)
            {
                checkForUpdatesClicked();
            }
        }

        //Strongly typed window accessor
        public new About Window
        {
            get
            {
                // The cast throws InvalidCastException if the loaded window is not an About.
                return (About)base.Window;
            }
        }
        [Outlet]
        AppKit.NSImageView logo { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (logo != null)
            {
                logo.Dispose();
                logo = null;
            }
        }

        #endregion
    }
}
