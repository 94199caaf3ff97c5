/*
 * Finds which HTTP proxy, if any, to use for a URL, based on the current user's macOS system proxy
 * settings. detect reloads the SystemConfiguration proxy dictionary, which the typed properties
 * read lazily through the get helpers. It then checks the bypass list, then the proxy
 * auto-configuration (PAC) script, then the manual HTTPS or HTTP proxy chosen by the URL scheme. A
 * null result means direct access, and a loopback proxy is treated the same way. PAC scripts are
 * run by evaluating them in a WebKit WebView with a FindProxyForURL call appended.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using Foundation;
using System.Runtime.InteropServices;
using DaldeNor;
using Logging;
using ErrorHandling;

namespace Utilities.MacOS
{
	internal partial class ProxyDetector : Interfaces.IProxyDetector
	{
		private static readonly ILog log = LogManager.GetClassLogger (typeof(ProxyDetector));

		/// <summary>
		/// Cached copy of the proxy settings. detect clears it so that each detection reads the
		/// settings current at that moment.
		/// </summary>
		private NSDictionary _dictProxies;

		/// <Summary>
		/// Gets the current proxy settings for the current user.
		/// </Summary>
		/// <returns>
		/// A dictionary that contains current proxy settings.
		/// </returns>
		/// <Param name="store">
		/// An SCDynamicStore session object that specifies the dynamic store session to use for accessing the preference item that represents the proxy preference settings. Pass <em>NULL</em> to obtain the current proxy preference settings without requiring an SCDynamicStore session.
		/// </Param>
		[DllImport ("/System/Library/Frameworks/SystemConfiguration.framework/SystemConfiguration")]
		[return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType = "Utilities.MacOS.IdMarshaler`1[[Foundation.NSDictionary, Xamarin.Mac, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065]]")]
		private static extern NSDictionary SCDynamicStoreCopyProxies (
			[MarshalAs (UnmanagedType.CustomMarshaler, MarshalType = "Utilities.MacOS.IdMarshaler`1[[Foundation.NSString, Xamarin.Mac, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065]]")] NSString propertyOrLabel
		);

		private NSDictionary ProxyDictionary {
			get {
				if (_dictProxies == null) {
					// The first property read after a reset triggers this call, and later reads
					// during the same detection reuse its result.
					_dictProxies = SCDynamicStoreCopyProxies (null); //null means get the current proxy preference settings
				}
				return _dictProxies;
			}
		}

		/// <summary>
		/// Builds a new list on every read, and the list is empty when the key is absent.
		/// </summary>
		private List<string> ExceptionsList {
			get { 
				return getStringList ("ExceptionsList");
			}
		}

		private bool HTTPEnable {
			get { 
				return getBool ("HTTPEnable");
			}
		}

		private string HTTPProxy {
			get { 
				return getString ("HTTPProxy");
			}
		}

		private int HTTPPort {
			get { 
				return getInt ("HTTPPort");
			}
		}

		private bool HTTPSEnable {
			get { 
				return getBool ("HTTPSEnable");
			}
		}

		private string HTTPSProxy {
			get { 
				return getString ("HTTPSProxy");
			}
		}

		private int HTTPSPort {
			get { 
				return getInt ("HTTPSPort");
			}
		}

		private bool ProxyAutoConfigEnable {
			get { 
				return getBool ("ProxyAutoConfigEnable");
			}
		}

		private string ProxyAutoConfigURLString {
			get { 
				return getString ("ProxyAutoConfigURLString");
			}
		}

		/// <summary>
		/// A missing key reads as false, and getInt likewise reads it as 0, so an unset port
		/// becomes port 0.
		/// </summary>
		private bool getBool (string s)
		{
			NSNumber l_nsn = getNSNumber (s);
			if (l_nsn == null) {
				return false;
			}
			return l_nsn.BoolValue;
		}

		private int getInt (string s)
		{
			NSNumber l_nsn = getNSNumber (s);
			if (l_nsn == null) {
				return 0;
			}
			return l_nsn.Int32Value;
		}

		private NSNumber getNSNumber (string s)
		{
			NSObject l_obj = this.ProxyDictionary [s];
			if (l_obj == null) {
				return null;
			}

			// The cast throws if the settings hold a non-number under this key, and detect's outer
			// handler turns that into a null result.
			return (NSNumber)l_obj;
		}

		private string getString (string s)
		{
			NSObject l_obj = this.ProxyDictionary [s];
			if (l_obj == null) {
				return null;
			}

			return (NSString)l_obj;
		}

		private List<string> getStringList (string s)
		{
			List<string> l_list = new List<string> ();

			NSObject l_obj = this.ProxyDictionary [s];
			if (l_obj != null) {
				NSArray l_array = (NSArray)l_obj;

				if (l_array != null) {
					// Wrap NSArray to String[]
					foreach (NSString l_nsstring in NSArray.FromArray<NSString> (l_array)) {
						if (l_nsstring == null) {
							l_list.Add (null);
						} else {
							string l_string = (string)l_nsstring;
							l_list.Add (l_string);
						}
					}
				}
			}

			return l_list;
		}

		/// <summary>
		/// Walks the PAC result entries in order. The first PROXY entry that is not loopback is
		/// returned, DIRECT returns null, and SOCKS and unknown entries are skipped. If no entry
		/// decides, or no PAC URL is set, it throws so that detect falls back to the manual
		/// proxies. For example, 'PROXY h:8080; DIRECT' returns a proxy for h:8080, while 'PROXY
		/// localhost:3128; DIRECT' logs the loopback entry and then returns null at DIRECT.
		/// </summary>
		private WebProxy getPacProxy(string pUrl)
		{
			string l_pac = ProxyAutoConfigURLString;

			if (!string.IsNullOrEmpty (l_pac)) {
				string l_host = "";
				try{
					// The host stays empty when pUrl is not an absolute URI, and the PAC script
					// still runs with that empty host.
					l_host = (new Uri(pUrl)).Host;
				}catch (Exception) {}

				string l_proxies_string = findProxiesForURL (l_pac.Trim(), pUrl, l_host);

				if (!string.IsNullOrEmpty (l_proxies_string)) {
					string[] l_proxies = l_proxies_string.Split (';');

					foreach (string p in l_proxies) {
						if (!string.IsNullOrEmpty (p) && !string.IsNullOrEmpty (p.Trim ())) {
							if (p.Trim ().StartsWith ("PROXY")) {
								// The keyword is removed from the untrimmed entry, so ' PROXY
								// h:80' yields 'h:80' after Trim.
								string l_proxy = p.Replace ("PROXY ", string.Empty).Trim ();
								if (!string.IsNullOrEmpty (l_proxy)) {
									try{
										WebProxy wp = new WebProxy(l_proxy);
										if(!wp.Address.IsLoopback){
											return wp;
										}else{
											log.Info(string.Format("  --> PROXY: Ignoring Loopback proxy: {0}. Try direct access.", wp.Address.ToString()));	
										}
									}catch(Exception e){
										log.Error (string.Format ("Exception occurred while creating WebProxy for {0}", p));
										log.Error(e.Message);
										log.Info(e.StackTrace);
									}
								}
							} else if (p.Trim ().StartsWith ("DIRECT")) {
								//Don't use a proxy, the url is directly accessible
								log.Info("Proxy AutoConfiguration (PAC) File returned Direct access: No Proxy required");
								return null;
							} else if (p.Trim ().StartsWith ("SOCKS")) {
								//try the next one
								log.Info("SOCKS proxy detected, but for now, we don't support SOCKS proxies...: try next one");
							}
						}
					}
				}
			}
			throw new Exception ("No valid proxy found via Proxy AutoConfiguration (PAC) file");
		}

		/// <summary>
		/// Fetches the PAC script text, appends a FindProxyForURL(url, host) call, and evaluates
		/// the whole script in a WebView. The value of that last expression, such as 'PROXY h:80;
		/// DIRECT', is returned as a string, and any failure is wrapped in a single exception.
		/// </summary>
		private string findProxiesForURL (string pac, string url, string host)
		{
			try {
				string pacFileContents = getAutoConfigurationFile (pac);

				string script = pacFileContents + " FindProxyForURL(\"" + escapeScriptString (url) + "\", \"" + escapeScriptString (host) + "\");";

				var webView = new WebKit.WebView ();
				var result = webView.WindowScriptObject.EvaluateWebScript (script);
				return (string)(NSString)result;
			} catch (Exception ex) {
				throw  new Exception ("Couldn't retrieve proxy from PAC file.", ex);
			}
		}

		/// <summary>
		/// Backslashes are escaped first, so the backslashes added later for quotes and line breaks
		/// are not doubled. For example, a"b becomes a\"b and C:\x becomes C:\\x, while null
		/// becomes an empty string.
		/// </summary>
		private static string escapeScriptString (string s)
		{
			if (s == null) {
				return string.Empty;
			}
			return s.Replace ("\\", "\\\\").Replace ("\"", "\\\"").Replace ("\r", "\\r").Replace ("\n", "\\n");
		}

		public WebProxy detect(string pUrl, bool pUseAutodetect)
		{
			// Forces the settings to be re-read, so changes made since the last call are seen.
			_dictProxies = null;

			try {
				if (ProxyAutoConfigEnable || HTTPSEnable || HTTPEnable) {
					if (ExceptionsList != null && ExceptionsList.Count > 0) {
						// Scheme prefixes are removed from both the URL and each pattern, and a
						// trailing '*' is added, so patterns match as prefixes. For example,
						// '*.local' becomes '*.local*' and matches 'host.local/path' without
						// regard to case.
						var url_to_test = pUrl.Replace ("http://", string.Empty);
						url_to_test = url_to_test.Replace ("https://", string.Empty);
						foreach (string exception in ExceptionsList) {
							var exceptionEndPoint = exception;
							exceptionEndPoint = exceptionEndPoint.Replace ("http://", string.Empty);
							exceptionEndPoint = exceptionEndPoint.Replace ("https://", string.Empty);
							if (!exceptionEndPoint.EndsWith ("*")) {
								exceptionEndPoint += "*";
							}
							exceptionEndPoint = exceptionEndPoint.Trim ();

							var l_wildcard = new Wildcard (exceptionEndPoint, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
							if (l_wildcard.IsMatch (url_to_test)) {
								log.Info(string.Format("  --> PROXY: The proxy is ByPassed because of the {0} bypass pattern.", exceptionEndPoint));
								return null;
							}
						}
					}

					if (ProxyAutoConfigEnable) {
						log.Info ("  --> PROXY: Proxy AutoConfiguration File is enabled, check if we can get the proxy");
						try{
							// If this throws because the PAC script failed or gave no usable
							// entry, the error is logged and the manual HTTPS/HTTP settings below
							// are tried. A DIRECT or loopback answer instead ends detection with
							// null.
							WebProxy wp = getPacProxy(pUrl);
							if(wp != null && !wp.Address.IsLoopback){
								log.Info(string.Format("  --> PROXY: Detected Proxy form PAC file: {0}", (wp.Address.ToString ())));
								return wp;
							}else{
								if (wp != null) {
									log.Info(string.Format("  --> PROXY: Ignoring Loopback proxy: {0}. Try direct access.", (wp.Address.ToString ())));	
								}
								return null;
							}
						}catch (Exception e) {
							log.Error(string.Format("Error {0} [{1}] occurred while looking up proxy via Proxy AutoConfiguration (PAC) file", (int)LogCode.UTILITIES_MACOS_GET_PROXY_ERROR, LogCode.UTILITIES_MACOS_GET_PROXY_ERROR), e);
						}
					}

					// A URL with an explicit scheme uses only the matching proxy, and returns null
					// when that proxy is disabled or loopback. Any other URL tries HTTPS, then
					// HTTP, skipping loopback ones, before falling back to null.
					if (pUrl.StartsWith ("https://")) {
						log.Info ("Destination Url begins with https://");
						if (HTTPSEnable) {
							string l_proxy_url = HTTPSProxy.Replace ("http://", string.Empty).Replace ("https://", string.Empty);
							int l_port = HTTPSPort;
							WebProxy wp = new WebProxy(l_proxy_url, l_port);
							if(wp != null && !wp.Address.IsLoopback){
								log.Info(string.Format("  --> PROXY: HTTPS proxy is enabled: {0}", wp.Address.ToString ()));
								return wp;
							}else{
								log.Info(string.Format("  --> PROXY: Ignoring Loopback HTTPS proxy: {0}. Try direct access.", wp.Address.ToString ()));
								return null;
							}
						} else {
							log.Info ("  --> PROXY: HTTPS proxy is disabled: try Direct Access.");
							return null;
						}
					} else if (pUrl.StartsWith ("http://")) {
						log.Info ("Destination Url begins with http://");
						if (HTTPEnable) {
							string l_proxy_url = HTTPProxy.Replace ("http://", string.Empty).Replace ("https://", string.Empty);
							int l_port = HTTPPort;
							WebProxy wp = new WebProxy(l_proxy_url, l_port);
							if(wp != null && !wp.Address.IsLoopback){
								log.Info(string.Format("  --> PROXY: HTTP proxy is enabled: {0}", wp.Address.ToString ()));
								return wp;
							}else{
								log.Info(string.Format("  --> PROXY: Ignoring Loopback HTTP proxy: {0}. Try direct access.", wp.Address.ToString ()));
								return null;	
							}
						} else {
							log.Info ("  --> PROXY: HTTP proxy is disabled: try Direct Access.");
							return null;
						}
					} else {
						log.Info ("Destination Url doesn't begin with https:// or http://: try HTTPS proxy first, then HTTP, then direct access.");
						if (HTTPSEnable) {
							string l_proxy_url = HTTPSProxy.Replace ("http://", string.Empty).Replace ("https://", string.Empty);
							int l_port = HTTPSPort;
							WebProxy wp = new WebProxy(l_proxy_url, l_port);
							if(wp != null && !wp.Address.IsLoopback){
								log.Info(string.Format("  --> PROXY: HTTPS proxy is enabled: {0}", wp.Address.ToString ()));
								return wp;
							}else{
								log.Info(string.Format("  --> PROXY: Ignoring Loopback HTTPS proxy: {0}.", wp.Address.ToString ()));
							}
						} 

						if (HTTPEnable) {
							string l_proxy_url = HTTPProxy.Replace ("http://", string.Empty).Replace ("https://", string.Empty);
							int l_port = HTTPPort;
							WebProxy wp = new WebProxy(l_proxy_url, l_port);
							if(wp != null && !wp.Address.IsLoopback){
								log.Info(string.Format("  --> PROXY: HTTP proxy is enabled: {0}", wp.Address.ToString ()));
								return wp;
							}else{
								log.Info(string.Format("  --> PROXY: Ignoring Loopback HTTP proxy: {0}. Try direct access.", wp.Address.ToString ()));
							}
						}
						log.Info("  --> PROXY: HTTPS and HTTP proxies are disabled (or LoopBack addresses): try Direct Access.");
						return null;
					}
				}else {
					log.Info("  --> PROXY: Pac file, HTTPS and HTTP proxies are disabled in System Configurations: Direct access");
					return null;
				}
			} catch (Exception e) {
				// Any exception escaping the steps above is logged and reported as null, which
				// means direct access.
				log.Error(string.Format("An error {0} [{1}] occurred while detecting the proxy on Mac", (int)LogCode.UTILITIES_MACOS_GET_PROXY_ERROR, LogCode.UTILITIES_MACOS_GET_PROXY_ERROR), e);
				return null;
			}
		}
	}
}
