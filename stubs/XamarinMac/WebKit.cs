// Stand-in for WebKit.WebView of Xamarin.Mac (not served by any registry): the script evaluation 054's ProxyDetector
// calls to run a proxy auto-config script. There is no WebKit (no JavaScript engine) here, so it is refused.
using System;
using Foundation;

namespace WebKit
{
    public class WebView : NSObject
    {
        public WebScriptObject WindowScriptObject { get; } = new WebScriptObject();
    }

    public class WebScriptObject : NSObject
    {
        public NSObject EvaluateWebScript(string script) =>
            throw new PlatformNotSupportedException("Evaluating a script needs WebKit (macOS).");
    }
}
