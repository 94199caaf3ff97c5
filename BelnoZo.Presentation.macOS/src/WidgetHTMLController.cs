/*
 * Controls the widget-HTML window and publishes its URL, width, height, generated HTML and
 * explanation text to bindings through key-value coding. Each public Set method stores one value,
 * then rebuilds HTML from the localized template using all three current values. The close
 * button's action raises closeClicked, and disposal releases the URL and HTML strings.
 */
using System;
using AppKit;
using Foundation;
using BelnoZo.Branding.Properties;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
	[Register("WidgetHTMLController")]
	public partial class WidgetHTMLController : BaseWindowController, IWidgetHTML, IForm
	{
		#region Constructors

		public WidgetHTMLController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public WidgetHTMLController(NSCoder coder) : base(coder) { }

		public WidgetHTMLController() : base("WidgetHTML") { }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		/// <summary>
		/// Raised by the close button action; it stays null until something subscribes.
		/// </summary>
		public event ClickEventHandler closeClicked;

		#endregion

		#region Methods

		/// <summary>
		/// HTML is rebuilt from all three values on every call, so output produced before the
		/// others are set uses width or height 0 or an empty URL.
		/// </summary>
		public void SetWidgetLink(string pValue)
		{
			this.WidgetUrl = new NSString(pValue);
			this.UpdateHTML();
		}

		public void SetWidth(int pValue)
		{
			this.Width = pValue;
			this.UpdateHTML();
		}

		public void SetHeight(int pValue)
		{
			this.Height = pValue;
			this.UpdateHTML();
		}


		#endregion

		#region Properties

		[Export("widgetUrl")]
		public NSString WidgetUrl
		{
			get
			{
				return _strUrl;
			}
			[Export("setWidgetUrl:")]
			set
			{
				// The previous string is disposed before the new one is stored.
				this.WillChangeValue("widgetUrl");
				if (_strUrl != null)
					_strUrl.Dispose();
				_strUrl = value;
				this.DidChangeValue("widgetUrl");
			}
		}
		private NSString _strUrl;

		[Export("hTML")]
		public NSString HTML
		{
			get
			{
				return _strWidgetHTML;
			}
			[Export("setHTML:")]
			set
			{
				this.WillChangeValue("hTML");
				if (_strWidgetHTML != null)
					_strWidgetHTML.Dispose();
				_strWidgetHTML = value;
				this.DidChangeValue("hTML");
			}
		}
		private NSString _strWidgetHTML;

		[Export("width")]
		public int Width
		{
			get
			{
				return _intWidth;
			}
			[Export("setWidth:")]
			set
			{
				this.WillChangeValue("width");
				_intWidth = value;
				this.DidChangeValue("width");
			}
		}
		private int _intWidth;

		[Export("height")]
		public int Height
		{
			get
			{
				return _intHeight;
			}
			[Export("setHeight:")]
			set
			{
				this.WillChangeValue("height");
				_intHeight = value;
				this.DidChangeValue("height");
			}
		}
		private int _intHeight;

		[Export("explanation")]
		public NSString Explanation
		{
			get
			{
				// Builds a new string on every read by inserting the app's display name into the
				// localized text.
				return new NSString(string.Format(LocalizedStrings.WidgetHTML_Text, BelnoZo.Branding.Properties.Branding.AppDisplayName));
			}
		}

		private void UpdateHTML()
		{
			// Width, Height and WidgetUrl fill the template's placeholders 0, 1 and 2; for
			// example, 300 and 200 fill 0 and 1.
			this.HTML = new NSString(string.Format(LocalizedStrings.WidgetHTML_HTML, Width, Height, WidgetUrl));
		}

		#endregion

		#region Dispose Object

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.SafeDispose(_strUrl, _strWidgetHTML);
			}

			base.Dispose(disposing);
		}

		#endregion

		public new WidgetHTML Window
		{
			// The cast throws if the loaded window is not a WidgetHTML.
			get { return (WidgetHTML)base.Window; }
		}

		[Action("btnCloseClicked:")]
		private void CloseClicked(NSObject sender)
		{
			// The null check stops a NullReferenceException when no handler is attached.
			if (this.closeClicked != null)
				this.closeClicked();
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
