/*
 * Chooses the web proxy to use for a URL, or null for a direct connection, and remembers the
 * answer per URL in a static cache shared by every instance. create runs on the main GUI thread.
 * It builds a candidate proxy from either the configured host and port or detectProxy, then probes
 * it with proxyWorks using credentials in a setting-dependent order. If no credentials get through
 * and settings allow it, a logon dialog asks the user; otherwise null is returned.
 * clearCachedProxies empties the cache so the next call detects again.
 */
using Logging;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Threading;
using Utilities;
using Utilities.Interfaces;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// ProxyCreator tries to connect to a given URL, based on the proxysettings
    /// </summary>
    public class ProxyCreator : ProxyManager, ICreateProxy
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ProxyCreator));

        /// <summary>
        /// store created proxies for future use
        /// </summary>
        static Dictionary<string, WebProxy> _dicCachedProxies = new Dictionary<string, WebProxy>();

        /// <summary>
        /// Create the right proxy object based on the URL provided
        /// </summary>
        public WebProxy create(string pUrl, bool pCheckReachability, bool pAutoDetect)
        {
            // The whole method, including the logon dialog, must run on the main thread. From any
            // other thread the call is marshalled there and its result returned.
            var vMainFormThreadSwitcher = new TypeSafeThreadSwitcher<WebProxy, string, bool, bool>(ThreadSwitcherFactory.MainSwitcher);
            if (vMainFormThreadSwitcher.SwitchRequired) return vMainFormThreadSwitcher.run(create, pUrl, pCheckReachability, pAutoDetect);

            // NO_PROXY returns before the cache is read or written, so nothing is stored for that
            // setting.
            if (Settings.ProxyType == ProxyType.NO_PROXY) return null;

            var vBaseUrl = pUrl; // strip query and fragment from the URL for proxy storage
            try
            {
                var vURI = new System.Uri(vBaseUrl);
                vBaseUrl = vURI.GetLeftPart(System.UriPartial.Path);
            }
            catch
            {
                // don't fail if the Uri is not valid (looking up the proxy when being offline)
            }

            log.Debug("Looking up proxy for URL: " + vBaseUrl);
            // The cache is read only when CacheProxies is set, but results below are written to it
            // regardless. A stored null means direct connection and is returned as such.
            if (Settings.CacheProxies && _dicCachedProxies.ContainsKey(vBaseUrl))
            {
                log.Debug("Using Cached proxy");
                return _dicCachedProxies[vBaseUrl];
            }

            log.Debug("Proxy for URL \"" + vBaseUrl + "\" is not cached yet");

            WebProxy vProxy;
            if (Settings.ProxyType == ProxyType.AUTO_PROXY)
            {
                // For example, host proxy.local and port 8080 give the proxy address
                // proxy.local:8080.
                vProxy = new WebProxy(string.Format("{0}:{1}", Settings.ProxyHost, Settings.ProxyPort));
            }
            else
            {
                // "AUTO DETECT" PROXY
                vProxy = detectProxy(pUrl, pAutoDetect);
            }

            if (vProxy != null)
            {
                // Order matters, because each entry is probed in turn and the first one that works
                // wins. With configured basic auth, stored credentials come first and null second;
                // in every other case null is tried first. Stored credentials are added only when
                // both username and password are non-empty.
                var vCredentialsList = new List<ICredentials>();
                if (Settings.ProxyType == ProxyType.AUTO_PROXY && Settings.ProxyAuthMethod == ProxyAuthMethod.BASIC_AUTH)
                {
                    if (!string.IsNullOrEmpty(Settings.ProxyUsername) && !string.IsNullOrEmpty(Settings.ProxyPassword))
                    {
                        // add stored credentials first, if available
                        vCredentialsList.Add(new NetworkCredential(Settings.ProxyUsername,
                            Settings.ProxyPassword));
                    }

                    //add null credentials as fallback
                    vCredentialsList.Add(null);
                }
                else
                {
                    //add null credentials to try first https://www.perforce.com/manuals/v17.3/cmdref/Content/CmdRef/envvar.P4PROXYMETHOD.html
                    vCredentialsList.Add(null);
                    if (!string.IsNullOrEmpty(Settings.ProxyUsername) && !string.IsNullOrEmpty(Settings.ProxyPassword))
                    {
                        // add stored credentials if available
                        vCredentialsList.Add(new NetworkCredential(Settings.ProxyUsername, Settings.ProxyPassword));
                    }
                }
                foreach (var vCredentials in vCredentialsList)
                {
                    // Any status other than the two handled below falls through to the next
                    // credentials entry.
                    switch (proxyWorks(vProxy, pUrl, vCredentials))
                    {
                        case ConnectionStatusOverProxy.CAN_CONNECT:
                            {
                                vProxy.Credentials = vCredentials;
                                _dicCachedProxies[vBaseUrl] = vProxy;
                                return vProxy;
                            }
                        // The proxy accepted the credentials but cannot reach the URL. With
                        // reachability checking, null is cached to go direct; without it, the
                        // proxy is kept as if it worked.
                        case ConnectionStatusOverProxy.PROXY_CAN_NOT_ACCESS:
                            {
                                // if specified, check the required reachability!
                                if (pCheckReachability)
                                {
                                    log.Debug("A proxy was detected, but it can't access the provided url '" + vBaseUrl + "' (proxy credentials seem ok though).");
                                    log.Debug("Ignoring the detected proxy, trying direct connection.");
                                    _dicCachedProxies[vBaseUrl] = null;
                                    return null;
                                }
                                else
                                {
                                    vProxy.Credentials = vCredentials;
                                    _dicCachedProxies[vBaseUrl] = vProxy;
                                    return vProxy;
                                }
                            }
                    } // switch (proxyWorks(vProxy))
                }
                // Reached only when no credentials entry gave one of the two handled statuses.
                if (Settings.AskProxyCredentials)
                {
                    var vForm = GUIManager.showDialog(new ProxyLogonFormInfo(pUrl, vProxy)) as IProxyLogon; //this is running in GUI thread

                    if (vForm != null)
                    {
                        // On Windows this blocks the main thread, polling every 50 ms, until the
                        // form reports it is closed. Other platforms read the result straight
                        // away.
                        if (CurrentEnvironment.Platform == DaldeNor.OSPlatform.WINDOWS)
                        {
                            while (!vForm.getClosed())
                            {
                                Thread.Sleep(50);
                            }
                        }
                        // Entered credentials are saved into Settings and cached with the proxy.
                        // When the user gives none, or the form is unavailable, null is returned
                        // without caching, so the next call for this URL probes and asks again.
                        if (vForm.getCredentials() != null)
                        {
                            Settings.ProxyUsername = vForm.getUserName();
                            Settings.ProxyPassword = vForm.GetPassword();
                            vProxy.Credentials = vForm.getCredentials();
                            _dicCachedProxies[vBaseUrl] = vProxy;
                            return vProxy;
                        }
                        log.Debug("User didn't enter Credential for the proxy: not a valid proxy!!");
                        log.Debug(
                            "Ignoring the detected proxy, trying direct connection.");
                        return null;
                    }
                    log.Debug("Proxy was detected, credentials are required, but getting a result from the ProxyLogon form failed.");
                    log.Debug("Ignoring the detected proxy, trying direct connection.");
                    return null;
                }
                log.Debug("Proxy was detected, credentials are required, but Settings.AskProxyCredentials was set to False: don't ask the user!");
                log.Debug("Ignoring the detected proxy, trying direct connection.");
                // Unlike the dialog paths, null is cached here, so later calls for this URL go
                // direct without probing.
                _dicCachedProxies[vBaseUrl] = null;
                return null;
            }
            log.Debug("No proxy was detected: use direct connection.");
            _dicCachedProxies[vBaseUrl] = null;
            return null;
        }

        /// <summary>
        /// Forces a new detection of the proxy with all settings the next use!
        /// Don't call when syncing or checking (the syncthread uses an already existing proxy object then!)
        /// </summary>
        public static void clearCachedProxies()
        {
            // The cache is static and shared by all instances, so this resets detection for every
            // URL at once.
            _dicCachedProxies.Clear();
        }
    }

}
