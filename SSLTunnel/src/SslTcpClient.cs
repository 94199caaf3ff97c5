/*
 * Opens a TLS connection to a server, directly or through an HTTP, SOCKS4 or SOCKS5 proxy, and
 * relays standard input and output over it. Main reads the host and options from arguments, and
 * the proxy settings and certificate password from environment variables, then calls SetProxy and
 * Run. Run builds the TCP connection, loads one client certificate and authenticates an SslStream.
 * It then hands that single stream to a Tunnel whose two threads copy data in each direction.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace SSLTunnel
{
	public class SslTcpClient
	{
		/// <summary>
		/// Set in Run to the authenticated SslStream; because it is static, every instance shares
		/// it.
		/// </summary>
		private static Stream _objNetworkStream;

		private Tunnel _objTunnel = new Tunnel();

		private String _strProxyHost = "";
		private String _strProxyUser = "";
		private String _strProxyPass = "";
		private String _strProxyMethod = "";
		private String _strProxyAuthMethod = "";
		private int _intProxyPort = 8080;

		public static int Main(string[] args)
		{
			try
			{
				String serverCertificateName = null;
				if (args == null || args.Length < 1)
				{
					DisplayUsage();
				}
				int serverPort = 443;
				String serverName = (args.Length > 0) ? args[0] : "";
				String proxyName = "";
				String clientCert = "";
				String clientCertFile = "";
				bool logging = false;
				string clientVersion = "";
				string fileserver = "";
				string locationid = "";
				string unisonVersion = "";
				string syncToken = "";
				// The loop starts at index 1 because args[0] is the server name; each flag
				// consumes its value, and an unrecognised token is skipped by one position.
				for (int i = 1; i < args.Length; )
				{
					String c = args[i++];
					if (c.Equals("-e"))
					{
						i++;
					}
					if (c.Equals("-p"))
					{
						// A non-numeric value throws here, and Main's catch then returns 1.
						serverPort = Int32.Parse(args[i++]);
					}
					if (c.Equals("-cert"))
					{
						clientCert = args[i++];
					}
					if (c.Equals("-certfile"))
					{
						clientCertFile = args[i++];
					}
					if (c.Equals("-u"))
					{
						unisonVersion =args[i++];
					}
					if (c.Equals("-v"))
					{
						clientVersion = args[i++];
					}
					if (c.Equals("-f"))
					{
						fileserver = args[i++];
					}
					if (c.Equals("-l"))
					{
						locationid = args[i++];
					}
					if (c.Equals("-t"))
					{
						syncToken = args[i++];
					}
				}
				serverCertificateName = serverName;
				var clientCertPs = Environment.GetEnvironmentVariable("SyncClientCertPass");
				var proxyHost = Environment.GetEnvironmentVariable("SyncProxyHost");
				int proxyPort = 0;
				var proxyPor = Environment.GetEnvironmentVariable("SyncProxyPort");
				// With SyncProxyPort unset the port stays 0, which matters only when a proxy
				// method is chosen.
				if (!String.IsNullOrEmpty(proxyPor))
				{
					proxyPort = Int32.Parse(proxyPor);
				}
				var proxyUser = Environment.GetEnvironmentVariable("SyncProxyUser");
				var proxyPass = Environment.GetEnvironmentVariable("SyncProxyPass");
				var proxyMethod = Environment.GetEnvironmentVariable("SyncProxyMethod");
				var proxyAuthMethod = Environment.GetEnvironmentVariable("SyncProxyAuthMethod");
				SslTcpClient client = new SslTcpClient();
				client.SetProxy(proxyHost, proxyPort, proxyUser, proxyPass, proxyMethod, proxyAuthMethod);
				client.Run(proxyName, serverName, serverCertificateName, serverPort, clientCert, clientCertFile, clientCertPs, logging, clientVersion, fileserver, locationid, unisonVersion, syncToken);
				return 0;
			}
			catch (Exception e)
			{
				Log.debug("Exception occurred in Dornevio Secure Agent 3! Connection is closed...", e);
				return 1;
			}
		}

		public X509Certificate SelectLocalCertificate(
			object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
		{
			// Returns the first certificate offered, or null when the collection is empty; with
			// the single certificate loaded in Run, this is that certificate.
			foreach (X509Certificate certificate in localCertificates)
			{
				return certificate;
			}
			return null;
		}

		public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Any policy error, such as a name mismatch or an untrusted chain, makes the handshake
			// fail.
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		public void SetProxy(string strProxyHost, int intProxyPort, string strProxyUser, string strProxyPass, string strProxyMethod, string strProxyAuthMethod)
		{
			this._strProxyHost = strProxyHost;
			this._intProxyPort = intProxyPort;
			this._strProxyUser = strProxyUser;
			this._strProxyPass = strProxyPass;
			this._strProxyMethod = strProxyMethod;
			this._strProxyAuthMethod = strProxyAuthMethod;
		}

		public void Run(String proxy, String serverName, String serverCertificateName, int serverPort, String clientCert, String clientCertFile, string clientCertPass, bool logging, string clientVersion, string fileserver, string locationid, string unisonVersion, string syncToken)
		{
			try
			{
				TcpClient client;
				// A null or unrecognised SyncProxyMethod falls to the default branch and connects
				// directly.
				switch (this._strProxyMethod)
				{
					case "HTTP":
						client = ProxyTunnel.createHttpTunnel(this._strProxyHost, this._intProxyPort, this._strProxyUser, this._strProxyPass, serverName, serverPort.ToString());
						break;
					case "SOCKS4":
						// ushort.Parse turns a port above 65535 into an OverflowException, which
						// the outer catch logs before exiting with code 1.
						client = ProxyTunnel.createSocks4Tunnel(this._strProxyHost, ushort.Parse(this._intProxyPort.ToString()), serverName, ushort.Parse(serverPort.ToString()), this._strProxyUser, this._strProxyPass);
						break;
					case "SOCKS5":
						client = ProxyTunnel.createSocks5Tunnel(this._strProxyHost, ushort.Parse(this._intProxyPort.ToString()), serverName, ushort.Parse(serverPort.ToString()), this._strProxyUser, this._strProxyPass);
						break;
					default:
						client = new TcpClient(serverName, serverPort);
						break;
				}

				if (client == null)
				{
					throw new Exception("Unable to create TcpClient");
				}

				X509Certificate2Collection clientCertifacates = new X509Certificate2Collection();
				try
				{
					// The file path is used only when no base64 certificate is given, and
					// clientCertPass opens either form; invalid base64 throws FormatException,
					// which escapes to the outer catch.
					X509Certificate2 cert = (String.IsNullOrEmpty(clientCert) && !String.IsNullOrEmpty(clientCertFile))
						? new X509Certificate2(clientCertFile, clientCertPass)
						: new X509Certificate2(Convert.FromBase64String(clientCert), clientCertPass);
					clientCertifacates.Add(cert);
				}
				catch (System.Security.Cryptography.CryptographicException e)
				{
					Log.debug(e.Message);
					Log.debug("Client Certificate Authentication failed - closing the connection.");
					client.Close();
					return;
				}

				SslStream sslStream = new SslStream(
					client.GetStream(),
					false,
					new RemoteCertificateValidationCallback(ValidateServerCertificate),
					new LocalCertificateSelectionCallback(SelectLocalCertificate)
				);

				SslTcpClient._objNetworkStream = sslStream;

				try
				{
					// The last argument being false means certificate revocation is not checked;
					// TLS 1.0 to 1.2 are offered.
					sslStream.AuthenticateAsClient(serverCertificateName, clientCertifacates, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
				}
				catch (Exception e)
				{
					Log.debug(e.Message);
					if (e.InnerException != null)
					{
						Log.debug(e.InnerException.Message);
					}

					if (e is AuthenticationException)
					{
						Log.debug("Authentication failed - closing the connection.");
					}
					else
					{
						Log.debug("Exception occurred while setting up the connection");
					}

					client.Close();
					return;
				}

				// Standard input feeds the network, and network data goes to standard output.
				_objTunnel.UnisonToClientStream = Console.OpenStandardInput();
				_objTunnel.ClientToNetworkStream = _objNetworkStream;
				_objTunnel.NetworkToClientStream = _objNetworkStream;
				_objTunnel.ClientToUnisonStream = Console.OpenStandardOutput();
				_objTunnel.Logging = logging;

				_objTunnel.ClientVersion = clientVersion;
				_objTunnel.Fileserver = fileserver;
				_objTunnel.Locationid = locationid;
				_objTunnel.UnisonVersion = unisonVersion;
				_objTunnel.SyncToken = syncToken;
				// LocalToRemote first sends a space-separated header line built from these values,
				// then frames each stdin chunk; RemoteToLocal unframes network data onto stdout.
				Thread ltr = new Thread(new ThreadStart(_objTunnel.LocalToRemote));
				Thread rtl = new Thread(new ThreadStart(_objTunnel.RemoteToLocal));
				ltr.Start();
				rtl.Start();

				// Only the outbound thread is joined; it ends when stdin reaches end of stream,
				// and closing the client then ends the pending network read, after which
				// RemoteToLocal exits the process.
				ltr.Join();
				client.Close();
			}
			catch (Exception e)
			{
				Log.debug(e.Message);
				// Exceptions here end the process with code 1, while the certificate and handshake
				// failures above return normally, so Main then returns 0.
				Environment.Exit(1);
			}
		}

		private static void DisplayUsage()
		{
			Console.WriteLine("Usage: SSLTunnel.exe [serverCertificateName] [-p port] [-cert clientCert] [-certfile clientCertFile] -v clientversion -f fileserver -l locationid -t SyncToken");
			// Exits with code 1 at once, so Main never parses an empty argument list.
			Environment.Exit(1);
		}
	}
}
