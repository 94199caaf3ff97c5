/*
 * Backs the widget-settings window. Title, website, width, height, the show-date, show-size and
 * allow-upload flags and a view choice are bound key-value-observable properties, and the
 * IGetWidget Get/Set methods let a presenter read and write them. The view choice is an int from 0
 * to 2 that is mapped to and from GUIWidgetView. Setting it also forces the show-date and
 * show-size flags, so a later SetShowDate or SetShowSize call overrides the defaults a view
 * brings. OK and Cancel only raise events; reading the settings back is left to the presenter.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;

using BelnoZo.Presentation.Interfaces;
using BelnoZo.Branding.Properties;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
    public partial class GetWidgetController : BaseWindowController, IGetWidget
    {
        #region Constructors

        /// <summary>
        /// Start as empty strings so GetTitle and GetWebsite have something to convert before
        /// anything is set.
        /// </summary>
        private NSString _strTitle = new NSString();
        private NSString _strWebsite = new NSString();
        private int _intWidth;
        private int _intHeight;
        private bool _blnShowDate;
        private bool _blnShowSize;
        private bool _blnAllowUpload;
        /// <summary>
        /// 0 = List, 1 = ListSize and 2 = ListSizeDate, as mapped by SetView and GetView; this is
        /// also the value behind the widgetView binding.
        /// </summary>
        private int _intWidgetView;

        // Called when created from unmanaged code
        public GetWidgetController(IntPtr handle)
            : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public GetWidgetController(NSCoder coder)
            : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public GetWidgetController()
            : base("GetWidget")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Assigned here because the image-view outlets are connected only once the nib has
            // loaded.
            this.ListView.Image = Icons.Instance.ListViewIcon;
            this.ThumbView.Image = Icons.Instance.ThumbViewIcon;

        }

        partial void OkClicked(NSObject sender)
        {
            // Each action raises its event only when a handler is subscribed.
            if (this.okClicked != null)
                this.okClicked();
        }

        partial void CancelClicked(NSObject sender)
        {
            if (this.cancelClicked != null)
                this.cancelClicked();
        }

        #endregion

        //strongly typed window accessor
        public new GetWidget Window
        {
            get { return (GetWidget)base.Window; }
        }

        #region Interface IForm methodes

        public event ClickEventHandler okClicked;

        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// The site the widget is for, as bound to "website".
        /// </summary>
        public string GetWebsite()
        {
            // Needs a non-null Website, because calling ToString on null throws.
            return this.Website.ToString();
        }

        public string GetTitle()
        {
            return this.Title.ToString();
        }

        public void SetView(GUIWidgetView pValue)
        {
            // Unknown enum values fall back to 0; the assignment also resets the flags, so
            // ListSize gives 1 with ShowSize true and ShowDate false.
            switch (pValue)
            {
                case GUIWidgetView.List:
                    this.WidgetView = 0;
                    break;
                case GUIWidgetView.ListSize:
                    this.WidgetView = 1;
                    break;
                case GUIWidgetView.ListSizeDate:
                    this.WidgetView = 2;
                    break;
                default:
                    this.WidgetView = 0;
                    break;
            }
        }

        public GUIWidgetView GetView()
        {
            // Any value outside 0 to 2 reads back as List.
            switch(this.WidgetView)
            {
                case 0:
                    return GUIWidgetView.List;
                case 1:
                    return GUIWidgetView.ListSize;
                case 2:
                    return GUIWidgetView.ListSizeDate;
                default:
                    return GUIWidgetView.List;
            }
        }

        public void SetWidth(int pValue)
        {
            this.Width = pValue;
        }

        public int GetWidth()
        {
            return this.Width;
        }

        public void SetHeight(int pValue)
        {
            this.Height = pValue;
        }

        public int GetHeight()
        {
            return this.Height;
        }

        public void SetShowDate(bool pValue)
        {
            this.ShowDate = pValue;
        }

        public bool GetShowDate()
        {
            return this.ShowDate;
        }

        public void SetShowSize(bool pValue)
        {
            this.ShowSize = pValue;
        }
        
        public bool GetShowSize()
        {
            return this.ShowSize;
        }

        public void SetAllowUpload(bool pValue)
        {
            this.AllowUpload = pValue;
        }

        public bool GetAllowUpload()
        {
            return this.AllowUpload;
        }

        #endregion

        #region Binding
        [Export("title")]
        public NSString Title
        {
            get
            {
                return this._strTitle;
            }
            [Export("setTitle:")]
            set
            {
                // Notifies, disposes the old title, then stores the new one, which the controller
                // owns from then on.
                this.WillChangeValue("title");
                if (this._strTitle != null)
                    this._strTitle.Dispose();
                this._strTitle = value;
                this.DidChangeValue("title");
            }
        }

        [Export("website")]
        public NSString Website
        {
            get
            {
                return this._strWebsite;
            }
            [Export("setWebsite:")]
            set
            {
                this.WillChangeValue("website");
                this._strWebsite = value;
                this.DidChangeValue("website");
            }
        }

        [Export("explanation")]
        public NSString Explanation
        {
            get
            {
                // Rebuilt on every read from the localized format and the app's display name; it
                // has no setter and never sends a change notice.
                return new NSString(string.Format(LocalizedStrings.Widget_lblTitle, BelnoZo.Branding.Properties.Branding.AppDisplayName));
            }
        }

        [Export("width")]
        public int Width
        {
            get
            {
                return this._intWidth;
            }
            [Export("setWidth:")]
            set
            {
                // Notifies on every assignment, even when the value is unchanged; the other simple
                // setters below behave the same way.
                this.WillChangeValue("width");
                this._intWidth = value;
                this.DidChangeValue("width");
            }
        }

        [Export("height")]
        public int Height
        {
            get
            {
                return this._intHeight;
            }
            [Export("setHeight:")]
            set
            {
                this.WillChangeValue("height");
                this._intHeight = value;
                this.DidChangeValue("height");
            }
        }

        [Export("showDate")]
        public bool ShowDate
        {
            get
            {
                return this._blnShowDate;
            }
            [Export("setShowDate:")]
            set
            {
                this.WillChangeValue("showDate");
                this._blnShowDate = value;
                this.DidChangeValue("showDate");
            }
        }

        [Export("showSize")]
        public bool ShowSize
        {
            get
            {
                return this._blnShowSize;
            }
            [Export("setShowSize:")]
            set
            {
                this.WillChangeValue("showSize");
                this._blnShowSize = value;
                this.DidChangeValue("showSize");
            }
        }

        [Export("allowUpload")]
        public bool AllowUpload
        {
            get
            {
                return this._blnAllowUpload;
            }
            [Export("setAllowUpload:")]
            set
            {
                this.WillChangeValue("allowUpload");
                this._blnAllowUpload = value;
                this.DidChangeValue("allowUpload");
            }
        }


        [Export("widgetView")]
        public int WidgetView
        {
            get
            {
                return this._intWidgetView;
            }
            [Export("setWidgetView:")]
            set
            {
                this.WillChangeValue("widgetView");
                this._intWidgetView = value;
                this.DidChangeValue("widgetView");
                // Runs after the change notice, so a choice made in the window through the
                // widgetView binding also sets ShowDate and ShowSize through their notifying
                // setters.
                this.UpdateSettings(value);
            }
        }

        private void UpdateSettings(int pValue)
        {
            switch (pValue)
            {
                // 0 shows neither date nor size, 1 shows size only and 2 shows both; any other
                // value leaves both flags as they were.
                case 0:
                    this.ShowDate = false;
                    this.ShowSize = false;
                    break;
                case 1:
                    this.ShowDate = false;
                    this.ShowSize = true;
                    break;
                case 2:
                    this.ShowDate = true;
                    this.ShowSize = true;
                    break;
            }
        }

        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the title and then the designer outlets, only on explicit disposal.
                this.SafeDispose(this._strTitle);

                this.ReleaseDesignerOutlets();
            }
            base.Dispose(disposing);
        }
    }
}
