using System;
using AppKit;
using Foundation;
using WebKit;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Browser for a SAML sign-in: it opens the server's sign-in address, which leads through the
	/// identity provider's pages back to the server. The server's answer is its XML logon response,
	/// which is handed on before the window closes. A password typed into a page is handed on when
	/// that page is left, unless a password is known already.
	/// </summary>
	public partial class SamlBrowserController : BaseWindowController, ISamlBrowser
	{
		private const string PASSWORD_SCRIPT = "(function(){var f=document.querySelector('input[type=password]');return f?f.value:'';})()";
		private const string XML_RESPONSE_SCRIPT = "/xml/.test(document.contentType)?new XMLSerializer().serializeToString(document):''";

		private Uri _objUri;
		private bool _blnWeHaveAPassword;
		private bool _blnResponseReceived;

		// Called when created from unmanaged code
		public SamlBrowserController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SamlBrowserController (NSCoder coder) : base (coder)
		{
		}

		public SamlBrowserController () : base ("SamlBrowser")
		{
		}

		public override void AwakeFromNib ()
		{
			webView.StartedProvisionalLoad += webView_StartedProvisionalLoad;
			webView.FinishedLoad += webView_FinishedLoad;
			base.AwakeFromNib ();
			Navigate ();
		}

		public new SamlBrowser Window {
			get { return (SamlBrowser)base.Window; }
		}

		#region ISamlBrowser
		public event genericEventHandler<string> samlResponseReceived;
		public event genericEventHandler<string> passwordIntercepted;

		public void WeHaveAPassword (bool weHave)
		{
			_blnWeHaveAPassword = weHave;
		}

		public void SetUri (Uri pHost)
		{
			_objUri = pHost;
			Navigate ();
		}
		#endregion

		private void Navigate ()
		{
			if (webView != null && _objUri != null)
				webView.MainFrameUrl = _objUri.AbsoluteUri;
		}

		/// <summary>
		/// The page being left still holds what was typed into it.
		/// </summary>
		private void webView_StartedProvisionalLoad (object sender, WebFrameEventArgs e)
		{
			if (_blnWeHaveAPassword || passwordIntercepted == null)
				return;
			string strPassword = webView.StringByEvaluatingJavaScriptFromString (PASSWORD_SCRIPT);
			if (!string.IsNullOrEmpty (strPassword))
				passwordIntercepted (strPassword);
		}

		/// <summary>
		/// The identity provider's pages are HTML; the first XML document is the server's answer.
		/// </summary>
		private void webView_FinishedLoad (object sender, WebFrameEventArgs e)
		{
			string strResponse = webView.StringByEvaluatingJavaScriptFromString (XML_RESPONSE_SCRIPT);
			if (_blnResponseReceived || string.IsNullOrEmpty (strResponse))
				return;
			_blnResponseReceived = true;
			if (samlResponseReceived != null)
				samlResponseReceived (strResponse);
			Close ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				ReleaseDesignerOutlets ();
			base.Dispose (disposing);
		}
	}
}
