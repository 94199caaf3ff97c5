// Stand-in for WebKit.WebView of Xamarin.Mac (not served by any registry): the script evaluation 054's ProxyDetector
// calls to run a proxy auto-config script, and the page loading 015's SamlBrowserController calls. There is no
// WebKit (no page loading, no JavaScript engine) here: the address set is kept, no load event is raised, and
// evaluating a script is refused.
using System;
using Foundation;

namespace WebKit
{
    public class WebView : AppKit.NSView
    {
        public WebScriptObject WindowScriptObject { get; } = new WebScriptObject();
        public event EventHandler<WebFrameEventArgs> StartedProvisionalLoad;
        public event EventHandler<WebFrameEventArgs> FinishedLoad;
        public string MainFrameUrl { get; set; }

        public string StringByEvaluatingJavaScriptFromString(string script) =>
            throw new PlatformNotSupportedException("Evaluating a script needs WebKit (macOS).");
    }

    public class WebFrameEventArgs : EventArgs { }

    public class WebScriptObject : NSObject
    {
        public NSObject EvaluateWebScript(string script) =>
            throw new PlatformNotSupportedException("Evaluating a script needs WebKit (macOS).");
    }
}
