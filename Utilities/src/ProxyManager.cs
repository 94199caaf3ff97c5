/*
 * Finds a WebProxy for a URL, tests whether a destination can be reached through it and works out
 * which authentication the proxy demands. Detection goes to the IProxyDetector from the factory
 * base, or to an ICreateProxy registered through initialize; getProxy chooses based on whether the
 * web-request switcher requires a switch. proxyWorks and detectProxy re-enter themselves through a
 * thread switcher when one requires it, and proxyWorks then makes a real HTTP request with
 * temporary credentials. getAuthMethod sends a raw CONNECT over TCP to the proxy and reads the
 * status line and authentication headers of the reply.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;

using Threading;
using DaldeNor;
using Logging;
using ErrorHandling;

namespace Utilities
{
    using System.Diagnostics;
    using Interfaces;
    using LogCode = ErrorHandling.LogCode;

    public class ProxyManager : UtilitiesAbstractFactory< IProxyDetector >
    {
        /// <summary>
        /// These are set in the static constructor, except _objProxyCreator, which stays null until
        /// initialize is called; while it is null, getProxy falls back to direct detection.
        /// </summary>
        private static readonly ILog log;
        private static ICreateProxy _objProxyCreator;
        private static ThreadSwitcher _objWebRequestSwitcher;

        // WinHTTPProxyDetector produces an authentication header string. Needs to field it to decide which ProxyAuthMethod to return.        
        private const string c_strProxyAuthBasic = "Proxy-Authenticate: Basic";
        private const string c_strProxyAuthNtlm = "Proxy-Authenticate: NTLM";
        private const string c_strWwwAuthBasic = "WWW-Authenticate: Basic";
        private const string c_strWwwAuthNtlm = "WWW-Authenticate: NTLM";

        /// <summary>
        /// Runs once before the first static member is used, fixing the logger and the web-request
        /// switcher that every later call shares.
        /// </summary>
        static ProxyManager()
        {
            log = LogManager.GetClassLogger( typeof( ProxyManager ) );
            _objWebRequestSwitcher = ThreadSwitcherFactory.NextWebRequestSwitcher;
        }

        /// <summary>
        /// Replaces any earlier creator; later getProxy calls that reach the switch-required path
        /// go through it.
        /// </summary>
        public static void initialize( ICreateProxy pProxyCreator )
        {
            _objProxyCreator = pProxyCreator;
        }

        protected static WebProxy detectProxy( string pUrl, bool pAutoDetect )
        {
            if ( CurrentEnvironment.Platform == OSPlatform.UNIX )
            {
                // When this function is called on Mac and Linux, and when the Gui (4G QT) has its QNetworkProxyFactory set
                // to QNetworkProxyFactory::systemProxyForQuery();
                // It seems the query waits for the full_reload() function of Proxy//QtWebKit::QWebFrame to return..
                var switcher = new TypeSafeThreadSwitcher< WebProxy, string, bool >( ThreadSwitcherFactory.GuiSwitcher );
                // Only on UNIX is detection routed through the GUI switcher; when that switcher
                // requires a switch, the method is re-entered through run with the same arguments
                // and its result returned.
                if ( switcher.SwitchRequired )
                {
                    return switcher.run( detectProxy, pUrl, pAutoDetect );
                }
            }

            return ConcreteFactory.detect( pUrl, pAutoDetect ); // no reachability test
        }

        /// <summary>
        /// Sends one request through the given proxy with pCredentials set on it for the call only,
        /// restoring the proxy's own credentials on success and on failure. Non-success statuses
        /// such as 407 normally come back from GetResponse as a WebException, which is rethrown to
        /// proxyWorks.
        /// </summary>
        private static HttpStatusCode doRequest( WebProxy pWebProxy, string pUrl, ICredentials pCredentials )
        {
            var originalCredentials = pWebProxy.Credentials;

            try
            {
                var request = WebRequest.Create( pUrl ) as HttpWebRequest;
                request.ServicePoint.Expect100Continue = false;

                pWebProxy.Credentials = pCredentials;
                request.Proxy = pWebProxy;

                using ( var response = request.GetResponse() as HttpWebResponse )
                {
                    // Credentials are restored before the status is returned; the response is
                    // disposed when the using block ends.
                    pWebProxy.Credentials = originalCredentials;
                    return response.StatusCode;
                }
            }
            catch ( Exception )
            {
                pWebProxy.Credentials = originalCredentials;
                throw;
            }
        }

        // Check for authentication
        public static ConnectionStatusOverProxy proxyWorks( WebProxy pWebProxy, string pUrl, ICredentials pCred )
        {
            // When the web-request switcher requires a switch, the whole check is re-entered
            // through it with the same arguments and that result is returned.
            var switcher = new TypeSafeThreadSwitcher< ConnectionStatusOverProxy, WebProxy, string, ICredentials >( _objWebRequestSwitcher );
            if ( switcher.SwitchRequired )
            {
                return switcher.run( proxyWorks, pWebProxy, pUrl, pCred );
            }

            try
            {
                // A 407 may show up here as a returned status or, more usually, as a WebException
                // whose response is examined below; any other returned status counts as reachable.
                if ( doRequest( pWebProxy, pUrl, pCred ) == HttpStatusCode.ProxyAuthenticationRequired )
                {
                    return ConnectionStatusOverProxy.ProxyAuthenticationRequired;
                }

                return ConnectionStatusOverProxy.DestinationReachable;
            }
            catch ( Exception ex )
            {
                WebException webEx = ex as WebException;

                if ( webEx != null )
                {
                    // A response that is not an HttpWebResponse becomes null here and is handled
                    // as if no response came back.
                    using ( var response = webEx.Response as HttpWebResponse )
                    {
                        if ( response != null )
                        {
                            if ( response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired )
                            {
                                return ConnectionStatusOverProxy.ProxyAuthenticationRequired;
                            }
                            else
                            {
                                // Any other error status is only logged, and the method falls
                                // through to DestinationUnreachable.
                                log.Debug( "--> Response Status : " + response.StatusCode.ToString() );
                            }
                        }
                        else
                        {
                            if ( CurrentEnvironment.Platform == OSPlatform.UNIX &&
                               webEx.Status == WebExceptionStatus.ConnectFailure )
                            {
                                // Currently (2014-10-15) we think that ConnectFail means credentials are required
                                // Until we have a better way to check if the request fails because of credentials
                                // Problem with this approach: if there is a connectFail for some other reason and we have already
                                // a static listView that contains authentication information, then we will erroneously return and move
                                // to the requesting of the credentials, and probably end up back in that same exception
                                log.Debug( "ConnectFailure WebException occurred with no response while detecting proxy. On Mac, this probably means Authentication is required, but we can't be sure. Try next Auth." );
                                return ConnectionStatusOverProxy.ProxyAuthenticationRequired;
                            }
                            else
                            {
                                log.Debug( "--> No response received... the request timed out?" );
                            }
                        }
                    }
                }

                log.Error( "Failed doRequest in ProxyManager with proxy " + pWebProxy.Address.ToString() );
                log.Error( string.Format( "{0}: {1}", ex.GetType().ToString(), ex.Message ) );
                log.Info( ex.StackTrace );

                // Every failure that did not return ProxyAuthenticationRequired above ends here,
                // including exceptions other than WebException.
                return ConnectionStatusOverProxy.DestinationUnreachable;
            }
        }

        public static WebProxy getProxy( string pUrl, bool pCheckReachability, bool pAutoDetect )
        {
            // pCheckReachability is ignored on this path: the proxy is detected and returned
            // untested, and the warning carries the current stack trace to show the caller.
            if ( !_objWebRequestSwitcher.SwitchRequired )
            {
                // We want to respect what is configured in the applicationSettings, so just get the proxy
                // If it doesn't work, then the password manager needs to fix it
                string strMessage = "Attempting to get a proxy from the Web Request Worker!!";
                strMessage += "This would create a deadlock if we test the proxy.. Just return it, without testing.\n\n";
                strMessage += new StackTrace().ToString();
                log.Warn( strMessage );

                return detectProxy( pUrl, pAutoDetect );
            }

            // A registered creator receives all three arguments, and its result is returned
            // without further checks.
            if ( _objProxyCreator != null )
            {
                return _objProxyCreator.create( pUrl, pCheckReachability, pAutoDetect );
            }

            log.Debug( "ProxyManager wasn't initialized yet! detectproxy() will be returned, but you might not have the credentials for it!!" );
            return detectProxy( pUrl, pAutoDetect );
        }

        public static ProxyAuthMethod getAuthMethod( WebProxy objProxy, string sDestinationHostName, int iDestinationPort )
        {
            if ( objProxy == null )
            {
                log.Debug( "Getting AuthMethod while no Proxy is set ==> bad call!" );
                return ProxyAuthMethod.Err;
            }

            try
            {
                // Any failure from getHeader, such as a refused connection, lands in the catch
                // below and yields Err.
                string sStatus = getHeader( objProxy, sDestinationHostName, iDestinationPort );

                using ( StringReader objReader = new StringReader( sStatus ) )
                {
                    string sLine = objReader.ReadLine();

                    int iSpace = sLine.IndexOf( " " );
                    int iSpace2 = sLine.IndexOf( " ", iSpace + 1 );

                    // Takes the text between the first two spaces of the status line: for
                    // "HTTP/1.1 407 Proxy Authentication Required" iSpace is 8, iSpace2 is 12 and
                    // Substring(9, 3) gives 407. A status line with fewer than two spaces or a
                    // non-numeric code throws and ends as Err.
                    int iResponse = int.Parse( sLine.Substring( iSpace + 1, iSpace2 - iSpace - 1 ) );

                    switch ( iResponse )
                    {
                        case 200:
                            return ProxyAuthMethod.None;
                        case 401:
                        case 407:
                            // Scans header lines until the first empty one, which ends the header
                            // block. Each line is checked case-insensitively for Basic before
                            // NTLM, so the first header naming either scheme decides the result.
                            sLine = objReader.ReadLine();
                            while ( !string.IsNullOrEmpty( sLine ) )
                            {
                                // if Proxy
                                if ( sLine.ToLower().StartsWith( c_strProxyAuthBasic.ToLower() ) || sLine.ToLower().StartsWith( c_strWwwAuthBasic.ToLower() ) )
                                {
                                    return ProxyAuthMethod.Basic;
                                }
                                else if ( sLine.ToLower().StartsWith( c_strProxyAuthNtlm.ToLower() ) || sLine.ToLower().StartsWith( c_strWwwAuthNtlm.ToLower() ) )
                                {
                                    return ProxyAuthMethod.Ntlm;
                                }

                                sLine = objReader.ReadLine();
                            }

                            log.Info( "The proxy requires authentication, but we don't support the authentication method." );
                            log.Debug( "Proxy Connect header info:" + sStatus );
                            // Both an unsupported scheme and an unexpected status code are logged
                            // and also reported through the ErrorReportManager singleton, with the
                            // raw reply text.
                            DaldeNor.Singleton< ErrorReportManager >.Instance.Report( LogCode.ProxyErr_UnknownAuthMethod, "The proxy requires authentication, but we don't support the authentication method. " +
                                                                             Environment.NewLine + "Proxy Connect header info:" + sStatus, null );
                            return ProxyAuthMethod.Unknown;

                        default:
                            log.Info( "The proxy requires authentication, but an error occurred when checking the Auth method" );
                            log.Debug( "Proxy Connect header info:" + sStatus );
                            DaldeNor.Singleton< ErrorReportManager >.Instance.Report( LogCode.ProxyErr_UnknownAuthMethod, "The proxy requires authentication, but an error occurred when checking the Auth method." +
                                                                             Environment.NewLine + "Proxy Connect header info:" + sStatus, null );
                            return ProxyAuthMethod.Err;
                    }
                }
            }
            catch ( Exception ex )
            {
                log.Error( "Failed to get proxy AuthMethod.." );
                log.Error( ex.Message );
                log.Info( ex.StackTrace );
                return ProxyAuthMethod.Err;
            }
        }

        private static string getHeader( WebProxy objProxy, string sDestinationHostName, int iDestinationPort )
        {
            // Builds a CONNECT request for the destination with a matching Host header, closed by
            // an empty line; host example.com and port 443 give "CONNECT example.com:443
            // HTTP/1.1".
            string sConnect = "CONNECT " + sDestinationHostName + ":" + iDestinationPort.ToString() + " HTTP/1.1" + Environment.NewLine +
                              "Host: " + sDestinationHostName + ":" + iDestinationPort.ToString() + Environment.NewLine + Environment.NewLine;

            string sHost = objProxy.Address.Host;
            int iPort = objProxy.Address.Port;

            using ( TcpClient tcpClient = new TcpClient() )
            {
                // The connection goes to the proxy's own host and port taken from
                // WebProxy.Address, not to the destination.
                tcpClient.Connect( sHost, iPort );

                using ( NetworkStream objStream = tcpClient.GetStream() )
                {
                    objStream.Write( Encoding.ASCII.GetBytes( sConnect ), 0, sConnect.Length );
                    byte[] bytBuffer = new byte[ tcpClient.ReceiveBufferSize ];
                    // Only one Read is made, so the result holds only the bytes that arrived in
                    // that call; the unused rest of the buffer stays zero and decodes as NUL
                    // characters after the reply.
                    objStream.Read( bytBuffer, 0, tcpClient.ReceiveBufferSize );

                    return Encoding.ASCII.GetString( bytBuffer );
                }
            }
        }
    }
}
