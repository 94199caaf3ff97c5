using System;
using System.Net;
using System.Net.Sockets;

namespace SSLTunnel
{
	/// <summary>
	/// Opens a TCP connection through an HTTP, SOCKS4 or SOCKS5 proxy. It returns the connection
	/// once the proxy reports the tunnel open, or null when the proxy refuses.
	/// </summary>
	public class ProxyTunnel
	{
		public ProxyTunnel()
		{
		}

		public static TcpClient createSocks4Tunnel(string proxyAdress, ushort proxyPort, string destAddress, ushort destPort, string userName, string password)
		{
			byte[] tmp_rq = new byte[257];
			byte[] tmp_rp = new byte[257];
			string errormsg = "";

			//connection to the proxy
			TcpClient tcp_socket = new TcpClient(proxyAdress, proxyPort);

			//get ip addresses of the destination
			IPAddress[] DNS_list = Array.FindAll(Dns.GetHostAddresses(destAddress), a => a.AddressFamily == AddressFamily.InterNetwork);
			// SOCKS4 carries only IPv4, so the first IPv4 address of the destination is used. With
			// no IPv4 address, the indexing throws.
			byte[] IP = DNS_list[0].GetAddressBytes();

			// On a little-endian machine GetBytes gives the low byte first, so the bytes are
			// swapped below into network order. Port 443 (0x01BB) is sent as 0x01, 0xBB.
			byte[] nport = BitConverter.GetBytes(destPort);
			/* 
			###################################################
			################  SOCKS request  ##################
			###################################################
			field 1: SOCKS version number, 1 byte, must be 0x04 for this version
			field 2: Command code, 1 byte: 0x01 = CONNECT request.
			field 3: Network byte ordered port number, 2 bytes
			field 4: IPv4 address, 4 bytes
			field 5: Variable length string holding userid, var bytes,
					 terminated by null (0x00). The field can be empty.

			###################################################
			################  SOCKS reply  ####################
			###################################################
			field 1: reply code version (should be zero), 1 byte
			field 2: reply code, 1 byte, values:
					   90: request granted
					   91: request rejected or failed
					   92: request rejected becasue SOCKS server cannot connect to
						   identd on the client
					   93: request rejected because the client program and identd
						   report different user-ids
			field 3 : network order port number
			field 4 : network order IP address
			*/
			tmp_rq[0] = 4;
			tmp_rq[1] = 1;
			tmp_rq[2] = nport[1];
			tmp_rq[3] = nport[0];
			IP.CopyTo(tmp_rq, 4);
			// The user id is empty, so only its terminating zero is sent and the request is
			// 1+1+2+4+1 = 9 bytes.
			tmp_rq[8] = 0;

			tcp_socket.GetStream().Write(tmp_rq, 0, 9);

			int nb = tcp_socket.GetStream().Read(tmp_rp, 0, 257);

			// A valid SOCKS4 reply is exactly 8 bytes and must arrive in this single read.
			if (nb != 8)
				errormsg = "SOCKS4 Protocol error : Response should be 8 bytes long";
			else if (tmp_rp[0] != 0)
				errormsg = "SOCKS4 Protocol error : First response bit should be 0 (reply code version)";
			else
				switch (tmp_rp[1])
				{
					case 90:
						Log.debug("Request granted");
						return tcp_socket;
					case 91:
						errormsg = "Request rejected or failed";
						break;
					case 92:
						errormsg = "Request rejected : SOCKS server cannot connect to identd on the client";
						break;
					case 93:
						errormsg = "Request rejected : client and identd report different userids";
						break;
					default:
						errormsg = "SOCKS4 Protocol error : invalid result code (" + tmp_rp[1] + ")";
						break;
				}

			tcp_socket.Close();
			Log.debug(errormsg);
			return null;
		}

		public static TcpClient createSocks5Tunnel(string proxyAdress, int proxyPort, string destAddress, ushort destPort, string userName, string password)
		{
			byte[] tmp_rq = new byte[257];
			byte[] tmp_rp = new byte[257];
			string errormsg = "";

			//connection to the proxy
			TcpClient tcp_socket = new TcpClient(proxyAdress, proxyPort);

			/* 
			###################################################
			############  METHOD SELECTION REQUEST  ###########
			###################################################
			field 1: SOCKS version number,  1 byte,             must be 0x05 for this version
			field 2: number of methods,     1 byte
			field 3: methods,               variable,           number of bytes =
											number of methods

			###################################################
			########  METHOD SELECTION RESPONSE  ##############
			###################################################
			field 1: SOCKS version number, 1 byte, 0x05 for this version
			field 2: selected METHOD, 1 byte

			### METHODS ###
			X'00' NO AUTHENTICATION REQUIRED
			X'02' USERNAME/PASSWORD
			X'FF' NO ACCEPTABLE METHODS
			*/
			tmp_rq[0] = 5; //SOCKS 5
			// Two methods are offered, no authentication and username/password, and the proxy
			// picks one. That makes the request 4 bytes.
			tmp_rq[1] = 2;
			tmp_rq[2] = 0; // No authentication
			tmp_rq[3] = 2; //USERNAME/PASSWORD

			tcp_socket.GetStream().Write(tmp_rq, 0, 4);

			int nb = tcp_socket.GetStream().Read(tmp_rp, 0, 257);

			if (nb != 2)
				errormsg = "SOCKS5 Protocol error : Response (message selection method) should be 2 bytes long";
			else
				switch (tmp_rp[1])
				{
					case 0:
						break;
					case 1:
						errormsg = "SOCKS5 protocol : GSSAPI authentication not implemented yet";
						break;
					case 2:
						{
							Log.debug("SOCKS5 protocol : Username/password authentication not implemented yet");
							// Username/password subnegotiation is version 1, name length, name,
							// password length, password. User "ab" with password "xyz" gives
							// 2+2+1+3 = 8 bytes.
							tmp_rq[0] = 1;
							tmp_rq[1] = (byte)userName.Length;
							((System.Text.UTF8Encoding)System.Text.Encoding.UTF8).GetBytes(userName).CopyTo(tmp_rq, 2);
							tmp_rq[2 + userName.Length] = (byte)password.Length;
							((System.Text.UTF8Encoding)System.Text.Encoding.UTF8).GetBytes(password).CopyTo(tmp_rq, 2 + userName.Length + 1);

							tcp_socket.GetStream().Write(tmp_rq, 0, 2 + userName.Length + 1 + password.Length);
							nb = tcp_socket.GetStream().Read(tmp_rp, 0, 257);
							// On status 0 the break leaves errormsg empty, so the CONNECT request
							// below is sent.
							if (nb != 2)
								errormsg = "SOCKS5 Protocol error : Response (username/password authentication) should be 2 bytes long";
							else if (tmp_rp[1] == 0)
								break;
							else
								errormsg = "username/password authentication failed";
							break;
						}
					case 255:
						errormsg = "SOCKS5 protocol : No authentication method accepted by socks server";
						break;
					default:
						errormsg = "unsupported authentication method";
						break;
				}

			// Any failure in method selection or authentication closes the connection before a
			// request is sent.
			if (errormsg != "")
			{
				tcp_socket.Close();
				Log.debug(errormsg);
				return null;
			}

			/*
			###################################################
			#################### REQUEST ######################
			###################################################
			field 1: SOCKS version number,  1 byte, must be 0x05 for this version
			field 2: command code,          1 byte
			field 3: reserved,              must be 0x00
			field 4: address type,          1 byte,             IP V4 address: X'01'
																DOMAINNAME: X'03'
																IP V6 address: X'04'
			field 5: destination address,   variable,           Addresses:
																IP V4:          4 octets
																DOMAINNAME:     first octet length,
																				followed by bytes
			field 6: destination port,      2 bytes,            Port value:
																0 - 65.535
			### command codes ###
			CONNECT:                        X'01'
			BIND:                           X'02'
			UDP ASSOCIATE:                  X'03'


			###################################################
			##################### RESPONSE ####################
			###################################################
			field 1: SOCKS version number,  1 byte,             0x05 for this version
			field 2: status code,           1 byte,             see values
			field 3: reserved,              must be 0x00
			field 4: address type,          1 byte,           	IP V4 address: X'01'
																DOMAINNAME: X'03'
																IP V6 address: X'04'
			field 5: server bound address,  variable,           Server address
			field 6: server bound port,     2 bytes,            Server port

			### status / reply codes ###
			X'00' request granted
			X'01' general failure
			X'02' connection not allowed by ruleset
			X'03' network unreachable (Specifically, the error ECONNREFUSED was returned by the OS trying to create the connection.)
			X'04' host unreachable (specifically, the error EHOSTUNREACH)
			X'05' connection refused by destination host
			X'06' TTL expired
			X'07' command not supported / protocol error
			X'08' address type not supported
			*/
			//try to resolve destAddress
			tmp_rq[0] = 5;
			tmp_rq[1] = 1; //TCP/IP Stream connection
			tmp_rq[2] = 0;
			IPAddress[] DNS_list = Dns.GetHostAddresses(destAddress);
			byte[] IP;
			// Only the first resolved address is used, whether IPv4 or IPv6.
			IPAddress ad = DNS_list[0];
			if (ad != null)
			{
				switch (ad.AddressFamily)
				{
					case System.Net.Sockets.AddressFamily.InterNetwork: //IpV4 addresses
						// Address type 1 is IPv4 (4 bytes), and type 4 is IPv6 (16 bytes).
						tmp_rq[3] = 1;
						break;
					case System.Net.Sockets.AddressFamily.InterNetworkV6: //IpV6 addresses
						tmp_rq[3] = 4;
						break;
				}
				IP = ad.GetAddressBytes();
			}
			else //The host is probably daisy chained to another SOCKS server
			{
				tmp_rq[3] = 3;
				IP = ((System.Text.UTF8Encoding)System.Text.Encoding.UTF8).GetBytes(destAddress);
			}
			IP.CopyTo(tmp_rq, 4);
			byte[] nport = BitConverter.GetBytes(destPort);
			tmp_rq[4 + IP.Length] = nport[1];
			tmp_rq[4 + IP.Length + 1] = nport[0];

			// The request is a 4-byte header, the address and a 2-byte port: 10 bytes for IPv4, 22
			// for IPv6.
			tcp_socket.GetStream().Write(tmp_rq, 0, 4 + IP.Length + 2);

			nb = tcp_socket.GetStream().Read(tmp_rp, 0, 257);

			// Only the status byte of the reply decides, and 0 means the tunnel is open.
			switch (tmp_rp[1])
			{
				case 0:
					return tcp_socket;
				case 1:
					errormsg = "Request rejected : general failure";
					break;
				case 2:
					errormsg = "Request rejected : connection not allowed by ruleset";
					break;
				case 3:
					errormsg = "Request rejected : network unreachable";
					break;
				case 4:
					errormsg = "Request rejected : host unreachable";
					break;
				case 5:
					errormsg = "Request rejected : connection refused by destination host";
					break;
				case 6:
					errormsg = "Request rejected : TTL expired";
					break;
				case 7:
					errormsg = "Request rejected : command not supported / protocol error";
					break;
				case 8:
					errormsg = "Request rejected : address type not supported";
					break;
				default:
					errormsg = "SOCKS5 Protocol error : status code (" + tmp_rp[1] + ") not defined in rfc";
					break;
			}
			tcp_socket.Close();
			Log.debug(errormsg);
			return null;
		}

		public static TcpClient createHttpTunnel(string proxyipadd, int port, string struid, string strpwd, string destip, string destport)
		{
			//connection to the proxy
			TcpClient tcp_socket = new TcpClient(proxyipadd, port);

			//get ip addresses of the destination
			IPAddress[] DNS_list = Dns.GetHostAddresses(destip);
			string input = encodeUIDPWD(struid, strpwd);
			// The CONNECT line names the first resolved address rather than the host name, and
			// carries Basic credentials.
			string str = "CONNECT " + DNS_list[0].ToString() + ":" + destport + " HTTP/1.0\nProxy-Authorization:Basic " + input + "\n\n";

			byte[] request = ((System.Text.UTF8Encoding)System.Text.Encoding.UTF8).GetBytes(str);

			//Send the data out.
			tcp_socket.GetStream().Write(request, 0, request.Length);
			byte[] buffer = new byte[500];
			// The proxy's reply must arrive within this one read of up to 500 bytes.
			tcp_socket.GetStream().Read(buffer, 0, 500);

			string check = ((System.Text.UTF8Encoding)System.Text.Encoding.UTF8).GetString(buffer);

			// This is because the proxy will return eg.-
			// "HTTP/1.1 200 Connection established\r\n\r\n"
			// We aren't interested in the "HTTP/1.1 200 Connection established"
			int firstpos = check.IndexOf("200");

			// Any occurrence of "200" in the received text counts as an established tunnel.
			if (firstpos == -1)
				return null;
			else
				return tcp_socket;
		}

		private static string encodeUIDPWD(string uid, string pwd)
		{
			// Basic credentials are the base64 of "uid:pwd" in UTF-8. For example, "a" and "b"
			// give "YTpi".
			byte[] bytes = ((System.Text.UTF8Encoding)System.Text.Encoding.UTF8).GetBytes(uid + ":" + pwd);
			return Convert.ToBase64String(bytes);
		}
	}
}
