/*
 * Works out which HTTP proxy to use for a URL from the current user's Windows proxy settings,
 * returning a System.Net.WebProxy or null for a direct connection. detect reads those settings
 * through WinHTTP and checks the bypass list. When auto-detection or a configuration script
 * applies, it asks WinHttpGetProxyForUrl; otherwise, or if that lookup fails, it parses the manual
 * proxy string through FindProxyMatch and GetHttpOrHttpsProxy, and finally falls back to
 * GetDefaultProxy. The private structs mirror the native WinHTTP layouts and are filled in place
 * through ref parameters. Nothing is kept between calls except the static logger.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Logging;
using DaldeNor;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    internal class ProxyDetector : IProxyDetector
    {
        /// <summary>
        /// Static, so one logger serves every instance; each detection step writes its inputs and
        /// results to it at debug level.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ProxyDetector));

        private const int ERROR_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT = 12167;

        /// <summary>
        /// Returns a session handle, or zero on failure. SetLastError lets
        /// Marshal.GetLastWin32Error report the cause, and CharSet.Unicode marshals the strings as
        /// UTF-16 for the wide-character entry point.
        /// </summary>
        [DllImport("Winhttp.dll", EntryPoint = "WinHttpOpen", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr WinHttpOpen(string userAgent, int accessType, string proxyServer, string proxyBypass, int flags);
        /// <summary>
        /// Both structs go by ref, so WinHTTP reads the options and writes the result directly into
        /// the caller's locals. Returns false on failure, with the reason in the last Win32 error.
        /// </summary>
        [DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrl", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool WinHttpGetProxyForUrl(
            IntPtr hSession,
            string lpcwszUrl,
            ref WINHTTP_AUTOPROXY_OPTIONS pAutoProxyOptions,
            ref PROXY_INFO pProxyInfo);

        /// <summary>
        /// Fills the struct with the current user's proxy settings and returns false when they
        /// cannot be read; detect then takes its auto-detect fallback path.
        /// </summary>
        [DllImport("winhttp.dll", EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref WINHTTP_CURRENT_USER_IE_PROXY_CONFIG currentUserIEProxyConfig);

        [DllImport("Winhttp.dll", EntryPoint = "WinHttpCloseHandle", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int WinHttpCloseHandle(IntPtr hInternet);

        /// <summary>
        /// Bit flags combined with |= in detect: auto-detect plus a script URL gives 1 | 2 = 3, so
        /// WinHTTP tries both.
        /// </summary>
        private enum AUTOPROXY
        {
            AUTO_DETECT = 0x00000001,
            CONFIG_URL = 0x00000002
        }

        /// <summary>
        /// Also bit flags; DHCP | DNS_A = 3 asks WinHTTP to try both discovery methods.
        /// </summary>
        private enum AUTODETECT_TYPE
        {
            DHCP = 0x00000001,
            DNS_A = 0x00000002
        }

        /// <summary>
        /// Compared against the access type that WinHttpGetProxyForUrl reports; detect tests only
        /// NO_PROXY.
        /// </summary>
        private enum ACCESS_TYPE
        {
            DEFAULT_PROXY = 0,
            NO_PROXY = 1,
            NAMED_PROXY = 3
        }

        /// <summary>
        /// Sequential layout maps fields by position, so their order must match the native
        /// structure that WinHttpGetProxyForUrl fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PROXY_INFO
        {
            public ACCESS_TYPE dwAccessType;    // from ACCESS_TYPE above
            public string proxy;                // e.g. http://proxy.mentalis.org:8080
            public string proxyBypass;          // e.g. *.mentalis.org, *.microsoft.com
        }

        /// <summary>
        /// Field order and sizes must stay as declared, or WinHTTP would read the flags and URL
        /// from the wrong offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINHTTP_AUTOPROXY_OPTIONS
        {
            public AUTOPROXY dwFlags;
            public AUTODETECT_TYPE dwAutoDetectFlags;
            public string autoConfigUrl;
            public IntPtr lpReserved;
            public int dwReserved;
            public int autoLogon;               // TRUE if after Win XP SP1
        }

        /// <summary>
        /// Filled by WinHttpGetIEProxyConfigForCurrentUser; the bool uses default marshaling as a
        /// 4-byte Win32 BOOL, which keeps the later string fields at the right offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINHTTP_CURRENT_USER_IE_PROXY_CONFIG
        {
            public bool autoDetect;
            public string autoConfigUrl;
            public string proxy;
            public string proxyBypass;
        }

        /// <summary>
        /// Returns null for a direct connection, and also when anything throws, so callers cannot
        /// tell "no proxy" from a failure. Order: user bypass list, then auto-proxy (WPAD and/or
        /// PAC script), then the manual proxy string, then the framework default.
        /// </summary>
        public System.Net.WebProxy detect(string pUrl, bool pUseAutoDetect)
        {
            try
            {
                System.Net.WebProxy proxy = null;
                // Both structs start zeroed, with no flags and null strings, so a field the code
                // does not set is read as absent.
                WINHTTP_CURRENT_USER_IE_PROXY_CONFIG IeProxyConfig = new WINHTTP_CURRENT_USER_IE_PROXY_CONFIG();
                WINHTTP_AUTOPROXY_OPTIONS AutoProxyOptions = new WINHTTP_AUTOPROXY_OPTIONS();

                // Set whenever auto-detection or a script URL applies; it alone decides whether
                // WinHttpGetProxyForUrl is called.
                bool toDoAutoProxy = false;
                bool blnIeProxyConfig = false;
                // Starts true and becomes false only on DllNotFoundException.
                bool DllLoaded = true;

                // read the IE Proxy Configuration
                try
                {
                    // If the DLL is missing, DllLoaded stays false and every WinHTTP step is
                    // skipped, falling through to GetDefaultProxy.
                    blnIeProxyConfig = WinHttpGetIEProxyConfigForCurrentUser(ref IeProxyConfig);
                }
                catch (DllNotFoundException e)
                {
                    DllLoaded = false;
                    log.Debug("WinHttp.dll not available");
                    log.Debug(e.Message);
                }

                if (DllLoaded)
                {
                    if (blnIeProxyConfig)
                    {
                        log.Debug("WinHttp_IeProxyConfig_CurrentUser : ");
                        log.Debug(string.Format("--> AutoDetect = {0}", IeProxyConfig.autoDetect));
                        log.Debug(string.Format("--> AutoConfigURL = {0}", IeProxyConfig.autoConfigUrl));
                        log.Debug(string.Format("--> Proxy = {0}", IeProxyConfig.proxy));
                        log.Debug(string.Format("--> Proxy Bypass = {0}", IeProxyConfig.proxyBypass));

                        // Apply the ByPass setttings
                        if (!string.IsNullOrEmpty(IeProxyConfig.proxyBypass))
                        {
                            string urlAddr = pUrl.Replace("http://", "");
                            urlAddr = urlAddr.Replace("https://", "");

                            // Entries are separated by ';' and empty entries are dropped, so
                            // "a;;b" yields two patterns.
                            foreach (string bypass in IeProxyConfig.proxyBypass.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                string testpattern = bypass;
                                testpattern = testpattern.Replace("http://", "");
                                testpattern = testpattern.Replace("https://", "");
                                // A trailing star lets "*.corp.local" also match
                                // "a.corp.local:8080/x". Wildcard is built with IgnoreCase, so
                                // host case does not matter.
                                testpattern = testpattern + "*"; // make sure all port numbers and path files are covered

                                Wildcard wc = new Wildcard(testpattern, RegexOptions.IgnoreCase);
                                if(wc.IsMatch(urlAddr))
                                {
                                    log.Debug(string.Format("The proxy is ByPassed for url {0} because of the {1} bypass pattern.", urlAddr, testpattern));
                                    return null; // No proxy, direct connection
                                }
                            }
                        }

                        // Auto-detection needs both the user's setting and the caller's flag; if
                        // either is false, only a script URL can still lead to a lookup.
                        if (IeProxyConfig.autoDetect && pUseAutoDetect)
                        {
                            AutoProxyOptions.dwFlags = AUTOPROXY.AUTO_DETECT;
                            // The AUTO_DETECT flag is only set together with the DHCP/DNS flags,
                            // i.e. when pUseAutoDetect is true.
                            if (pUseAutoDetect)
                            {
                                AutoProxyOptions.dwAutoDetectFlags = AUTODETECT_TYPE.DHCP | AUTODETECT_TYPE.DNS_A;
                            }
                            toDoAutoProxy = true;
                        }

                        // The script URL is used regardless of pUseAutoDetect, and a
                        // whitespace-only value counts as absent.
                        if (IeProxyConfig.autoConfigUrl != null && IeProxyConfig.autoConfigUrl.Trim() != "")
                        {
                            // OR-ing keeps AUTO_DETECT when both it and a PAC URL are configured,
                            // so WinHTTP can try both.
                            AutoProxyOptions.dwFlags |= AUTOPROXY.CONFIG_URL;
                            AutoProxyOptions.autoConfigUrl = IeProxyConfig.autoConfigUrl;
                            toDoAutoProxy = true;
                        }
                    }
                    else
                    {
                        // When the current user's settings cannot be read, auto-detect is still
                        // attempted rather than skipping straight to the default proxy.
                        AutoProxyOptions.dwFlags = AUTOPROXY.AUTO_DETECT;
                        if (pUseAutoDetect)
                        {
                            AutoProxyOptions.dwAutoDetectFlags = AUTODETECT_TYPE.DHCP | AUTODETECT_TYPE.DNS_A;
                        }
                        toDoAutoProxy = true;
                    }

                    {
                        if (toDoAutoProxy)
                        {
                            // Access type 1 is NO_PROXY, so the session itself connects directly
                            // while it resolves the proxy.
                            IntPtr session = WinHttpOpen("Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)", 1, null, null, 0);
                            // A zero handle is only logged; execution still continues to the
                            // lookup below.
                            if (session.Equals(IntPtr.Zero))
                                log.Debug("Err opening handle : " + Marshal.GetLastWin32Error().ToString());

                            PROXY_INFO ProxyInfo = new PROXY_INFO();

                            // The stopwatch times the lookup for the debug log only.
                            Stopwatch swProxyDetection = new Stopwatch();
                            swProxyDetection.Start();

                            if (WinHttpGetProxyForUrl(session, pUrl, ref AutoProxyOptions, ref ProxyInfo))
                            {
                                log.Debug("WinHttp_GetProxyForUrl : ");
                                log.Debug("--> Access Type = " + ProxyInfo.dwAccessType.ToString());
                                log.Debug("--> Proxy = " + ProxyInfo.proxy);
                                log.Debug("--> Proxy Bypass = " + ProxyInfo.proxyBypass);
                                log.Debug("--> Proxy Detection Time = " + swProxyDetection.ElapsedMilliseconds.ToString());

                                // The session is closed on both branches, before any return that
                                // follows.
                                WinHttpCloseHandle(session);

                                // Second bypass pass after a successful lookup; unlike the first,
                                // a pattern that already ends in "*" gets no extra star.
                                if (!string.IsNullOrEmpty(IeProxyConfig.proxyBypass))
                                {
                                    var urlAddr = pUrl.Replace("http://", string.Empty);
                                    urlAddr = urlAddr.Replace("https://", string.Empty);
                                    foreach (string bypass in IeProxyConfig.proxyBypass.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        string testpattern = bypass;
                                        testpattern = testpattern.Replace("http://", string.Empty);
                                        testpattern = testpattern.Replace("https://", string.Empty);
                                        if (!testpattern.EndsWith("*"))
                                            testpattern = testpattern + "*";

                                        Wildcard wc = new Wildcard(testpattern, RegexOptions.IgnoreCase);
                                        if (wc.IsMatch(urlAddr))
                                        {
                                            log.Debug(string.Format("The proxy is ByPassed for url {0} because of the {1} bypass pattern.", urlAddr, testpattern));
                                            return null; // No proxy, direct connection
                                        }
                                    }
                                }

                                // An access type of NO_PROXY means the lookup chose a direct
                                // connection.
                                if (ProxyInfo.dwAccessType == ACCESS_TYPE.NO_PROXY)
                                {
                                    return null;
                                }

                                log.Debug("Proxies found : ");

                                // The result may list several proxies separated by ';'. The first
                                // non-loopback one that parses is used, and loopback entries are
                                // skipped.
                                foreach (string li in ProxyInfo.proxy.Split(';'))
                                {
                                    try
                                    {
                                        proxy = new System.Net.WebProxy(li);
                                        if (!proxy.Address.IsLoopback)
                                        {
                                            return proxy;
                                        }
                                        else
                                        {
                                            log.Debug(string.Format("IGNORING LOOPBACK PROXY {0}", li));
                                        }
                                    }

                                    catch (System.Exception e)
                                    {
                                        // A constructor failure is caught per entry, so the loop
                                        // goes on to the next listed proxy.
                                        log.Error(string.Format("Exception occurred while creating WebProxy for {0}", li));
                                        log.Error(e.Message);
                                        log.Info(e.StackTrace);
                                    }
                                }

                                // Reached when every listed proxy was loopback or unparsable; the
                                // manual and default proxies are not tried.
                                return null; // no proxy found
                            }
                            else
                            {
                                // A failed lookup does not end detection: control falls through to
                                // the manual proxy string and then to the default proxy.
                                log.Debug("WinHttp_GetProxyForUrl : ");
                                log.Debug("--> Err : " + Marshal.GetLastWin32Error().ToString());
                                log.Debug("--> Proxy Detection Time = " + swProxyDetection.ElapsedMilliseconds.ToString());

                                WinHttpCloseHandle(session);
                            }

                        }

                        // Reached only when auto-proxy was not configured or the lookup failed.
                        if (IeProxyConfig.proxy != null && IeProxyConfig.proxy.Trim() != "")
                        {
                            // The manual string is matched by URL scheme. A null result, meaning
                            // no matching per-scheme entry, goes on to GetDefaultProxy.
                            proxy = FindProxyMatch(pUrl, IeProxyConfig.proxy);
                            if (proxy != null)
                            {
                                return proxy;
                            }
                        }
                    }
                }

                // Reached when the DLL is missing, or when no earlier step returned a proxy.
                return GetDefaultProxy();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A URL with neither scheme prefix tries the https= entry first, then http=.
        /// </summary>
        private System.Net.WebProxy FindProxyMatch(string strURL, string strProxies)
        {
            bool bHttpServer = strURL.StartsWith("http://");
            bool bHttpsServer = strURL.StartsWith("https://");

            // An http URL looks only at the http= entry and never falls back to https=.
            if (bHttpServer)
            {
                return GetHttpOrHttpsProxy(true, strProxies);
            }

            if (bHttpsServer)
            {
                return GetHttpOrHttpsProxy(false, strProxies);
            }

            var proxy = GetHttpOrHttpsProxy(false, strProxies);
            if (proxy != null)
            {
                return proxy;
            }

            proxy = GetHttpOrHttpsProxy(true, strProxies);
            if (proxy != null)
            {
                return proxy;
            }

            return null;
        }

        /// <summary>
        /// Expects the per-scheme form "http=host:port;https=host:port". A bare "host:port" entry
        /// without a prefix never matches, so the result is null.
        /// </summary>
        private System.Net.WebProxy GetHttpOrHttpsProxy(bool bHttpServer, string strProxies)
        {
            // Split keeps empty entries; in "http=p:80;;https=q:443" the empty one matches neither
            // prefix and is skipped.
            string[] proxies = strProxies.Split(';');

            try
            {
                foreach (string proxyLine in proxies)
                {
                    if (bHttpServer)
                    {
                        if (proxyLine.StartsWith("http="))
                        {
                            string proxyAddress = proxyLine.Replace("http=", "");
                            proxyAddress = proxyAddress.Replace("http://", "");
                            return new System.Net.WebProxy("http://" + proxyAddress);
                        }
                    }
                    else
                    {
                        if (proxyLine.StartsWith("https="))
                        {
                            string proxyAddress = proxyLine.Replace("https=", "");
                            proxyAddress = proxyAddress.Replace("https://", "");
                            return new System.Net.WebProxy("http://" + proxyAddress);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A constructor failure ends the scan of all entries, so the method returns null
                // even if a later entry would have matched.
                log.Error(string.Format("Exception occurred while creating WebProxy", new object[] { }));
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }

            return null;
        }

        private System.Net.WebProxy GetDefaultProxy()
        {
            // The framework default proxy is the last fallback; an entry with no Address counts as
            // no proxy.
            var webproxy = System.Net.WebProxy.GetDefaultProxy();
            // A null result and a result without an address both yield null; the log tags NONE(1)
            // and NONE(2) tell the two cases apart.
            if (webproxy != null)
            {
                if (webproxy.Address != null)
                {
                    log.Debug("System.Net.WebProxy.GetDefaultProxy : ");
                    log.Debug("--> Proxy = " + webproxy.Address.ToString());
                    log.Debug("--> Host = " + webproxy.Address.Host);
                    log.Debug("--> Port = " + webproxy.Address.Port.ToString());
                    log.Debug("--> Scheme = " + webproxy.Address.Scheme);
                    return webproxy;
                }
                else
                {
                    log.Debug("System.Net.WebProxy.GetDefaultProxy : ");
                    log.Debug("--> Proxy = NONE(1)");
                    return null;
                }
            }
            else
            {
                log.Debug("System.Net.WebProxy.GetDefaultProxy : ");
                log.Debug("--> Proxy = NONE(2)");
                return null;
            }
        }
    }
}
