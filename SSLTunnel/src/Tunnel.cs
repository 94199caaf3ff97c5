using System;
using System.IO;

namespace SSLTunnel
{
	public class Tunnel
	{
		/*
		 * Process communication is common between the client and server tunnel.
		 * The protocol is message based with arbitrary length, that is to say,
		 * the bit sent by the client to server can be of different length. So, 
		 * the server has know to reconstruct the message in exactly the same way
		 * it was sent. 
		 * 
		 * Each data message is prefixed by a 5 byte header. The frist byte defines the 
		 * channel, the reset four bytes define the size of the data, message, 
		 * following the header. The channel defines the processes on the receiving 
		 * train. Channel 0 is always PingBack, a single byte without length. Channel 1 is "data channel".
		 */

		private static int PACKET_SIZE = 65536;
		/// <summary>
		/// Parser state is kept between calls, so a header or payload split across network reads
		/// resumes where it stopped. Being static, it is shared by every Tunnel instance.
		/// </summary>
		private static int headerLength = 0;
		private static byte[] header = new byte[4];
		/// <summary>
		/// -1 means the channel byte of the next message has not been read yet.
		/// </summary>
		private static int channel = -1;
		private static int payloadLength = 0;

		/// <summary>
		/// Serialises writes to ClientToNetworkStream, so the ping reply byte from the reading
		/// thread never lands inside a data frame.
		/// </summary>
		private object objSyncBlock = new object();

		//members
		private Stream _objUnisonToClientStream;
		private Stream _objClientToNetworkStream;
		private Stream _objNetworkToClientStream;
		private Stream _objClientToUnisonStream;
		private int _intLogCounterUnisonToClient;
		private int _intLogCounterClientToNetwork;
		private int _intLogCounterNetworkToClient;
		private int _intLogCounterClientToUnison;
		private bool _blnLogging;
		private string _strClientVersion;
		private string _strUnisonVersion;
		private string _strFileserver;
		private string _strLocationid;
		private string _strSyncToken;

		//properties
		public Stream UnisonToClientStream
		{
			get
			{
				return _objUnisonToClientStream;
			}
			set
			{
				_objUnisonToClientStream = value;
			}
		}

		public Stream ClientToNetworkStream
		{
			get
			{
				return _objClientToNetworkStream;
			}
			set
			{
				_objClientToNetworkStream = value;
			}
		}

		public Stream NetworkToClientStream
		{
			get
			{
				return _objNetworkToClientStream;
			}
			set
			{
				_objNetworkToClientStream = value;
			}
		}

		public Stream ClientToUnisonStream
		{
			get
			{
				return _objClientToUnisonStream;
			}
			set
			{
				_objClientToUnisonStream = value;
			}
		}

		public bool Logging
		{
			get
			{
				return _blnLogging;
			}
			set
			{
				_blnLogging = value;
			}
		}

		public string ClientVersion
		{
			get
			{
				return _strClientVersion;
			}
			set
			{
				_strClientVersion = value;
			}
		}

		public string Fileserver
		{
			get
			{
				return _strFileserver;
			}
			set
			{
				_strFileserver = value;
			}
		}

		public string Locationid
		{
			get
			{
				return _strLocationid;
			}
			set
			{
				_strLocationid = value;
			}
		}

		public string SyncToken
		{
			get
			{
				return _strSyncToken;
			}
			set
			{
				_strSyncToken = value;
			}
		}

		public string UnisonVersion
		{
			get
			{
				return _strUnisonVersion;
			}
			set
			{
				_strUnisonVersion = value;
			}
		}

		/// <summary>
		/// Sends one space-separated, newline-terminated text line first. After that, each Unison
		/// read goes out as a channel 1 frame. A read of 0 bytes ends the loop.
		/// </summary>
		public void LocalToRemote()
		{
			try
			{
				var strClientAgentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

				//Send the header(clientagentversion clientversion fileserver locationid unisonversion synctoken)
				byte[] headerArray = System.Text.Encoding.UTF8.GetBytes(strClientAgentVersion + " " + ClientVersion + " " + Fileserver + " " + Locationid + " " + UnisonVersion + " " + SyncToken + "\n");

				writeClientToNetwork(headerArray, 0, headerArray.Length);

				//Send unison message
				byte[] tempArray = new byte[PACKET_SIZE - 10];

				//Include channel (1) and length header to the data
				int length = readUnisonToClient(tempArray);
				while (length > 0)
				{

					byte[] buffer = new byte[5 + length];

					buffer[0] = 1;

					// The length is written in host byte order. The receiver assembles it least
					// significant byte first, so 300 is 2C 01 00 00 on a little-endian host.
					byte[] temparray = BitConverter.GetBytes(length);

					Array.Copy(temparray, 0, buffer, 1, 4);
					Array.Copy(tempArray, 0, buffer, 5, length);

					// Holding the lock over the whole frame keeps it contiguous against
					// writePingBack.
					lock (objSyncBlock)
					{
						writeClientToNetwork(buffer, 0, buffer.Length);
					}

					length = readUnisonToClient(tempArray);
				}
			}
			catch (Exception e)
			{
				Log.debug("Exception occurred in Dornevio Secure Agent 3! LocalToRemote Thread crashed.", e);
				Environment.Exit(1);
			}
		}

		/// <summary>
		/// When the network stream returns 0 bytes, the connection has closed and the whole process
		/// exits.
		/// </summary>
		public void RemoteToLocal()
		{
			try
			{
				byte[] tempArray = new byte[PACKET_SIZE];
				int length = readNetworkToClient(tempArray);

				while (length > 0)
				{
					processRemoteToLocalBuffer(tempArray, length);
					length = readNetworkToClient(tempArray);
				}

				Environment.Exit(1);
			}
			catch (Exception e)
			{
				Log.debug("Exception occurred in Dornevio Secure Agent 3! RemoteToLocal Thread crashed.", e);
				Environment.Exit(1);
			}
		}

		/// <summary>
		/// One read may hold several messages, or only part of a header or payload. The static
		/// fields carry the position into the next call.
		/// </summary>
		private void processRemoteToLocalBuffer(byte[] buffer, int bytesRead)
		{
			int idx = 0;
			while (idx < bytesRead)
			{

				if (payloadLength == 0)
				{
					// Collect new channel number (header - byte)
					if (headerLength == 0 && channel < 0)
					{
						channel = buffer[idx++];
					}

					switch (channel)
					{
						// ping back channel
						case 0:
							// A ping has no length field. The reply is a single 0 byte, and
							// parsing continues with the next byte.
							writePingBack();
							channel = -1;
							continue;
						// Data (unison) channel here: collect the payload length
						case 1:
							break;
						default:
							Log.debug("Unknown channel !!! Exit.");
							// Any channel other than 0 or 1 dumps the raw read to a file and ends
							// the process.
							FileStream file = File.Create(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + "DorneVio" + Path.DirectorySeparatorChar + "Logs" + Path.DirectorySeparatorChar + "unknown_channel.log");
							file.Write(buffer, 0, bytesRead);
							file.Close();
							Environment.Exit(1);
							continue;
					}

					// Coolect payload length nubmer (header - int)
					while (idx < bytesRead && headerLength < 4)
					{
						// This may stop short at the end of the read; headerLength keeps the count
						// for the next call.
						header[headerLength++] = buffer[idx++];
					}

					// If the header is collected succesfully, update the payloadlength from the header int value.
					if (headerLength == 4)
					{
						// Least significant byte first: 2C 01 00 00 gives 0x012C = 300.
						payloadLength = header[0];
						payloadLength += (header[1] << 8);
						payloadLength += (header[2] << 16);
						payloadLength += (header[3] << 24);
						headerLength = 0;
					}
				}
				else if (payloadLength > bytesRead - idx)
				{ // this means we have more data to the current payload
					// Send current buffer to client
					writeClientToUnison(buffer, idx, bytesRead - idx);
					// With 300 bytes expected and 120 left in this read, 180 remain for later
					// reads.
					payloadLength = payloadLength - (bytesRead - idx);
					idx += bytesRead - idx;
				}
				else
				{
					// The current payload is complete
					writeClientToUnison(buffer, idx, payloadLength);
					idx += payloadLength;
					payloadLength = 0;
					// The next byte is then read as a channel.
					channel = -1;
				}
			}
		}

		private void writePingBack()
		{
			lock (objSyncBlock)
			{
				ClientToNetworkStream.WriteByte(0);
			}
		}

		private int readUnisonToClient(byte[] buffer)
		{
			try
			{
				int bytesRead = UnisonToClientStream.Read(buffer, 0, buffer.Length);
				if (_blnLogging)
				{
					// With Logging on, each read goes to its own numbered file in the current
					// directory.
					FileStream file = File.Create(++_intLogCounterUnisonToClient + "_unison-to-client.log");
					file.Write(buffer, 0, bytesRead);
					file.Close();
				}
				return bytesRead;
			}
			catch (IOException e)
			{
				Log.debug(e.Message);
				Environment.Exit(1);
			}
			// Every path must return a value, but Exit does not return.
			return 0;
		}

		private void writeClientToNetwork(byte[] tempArray, int idx, int length)
		{
			try
			{
				ClientToNetworkStream.Write(tempArray, idx, length);
				if (_blnLogging)
				{
					FileStream file = File.Create(++_intLogCounterClientToNetwork + "_client-to-network.log");
					file.Write(tempArray, idx, length);
					file.Close();
				}
			}
			catch (IOException e)
			{
				Log.debug(e.Message);
				Environment.Exit(1);
			}
		}

		private int readNetworkToClient(byte[] buffer)
		{
			try
			{
				int bytesRead = NetworkToClientStream.Read(buffer, 0, buffer.Length);
				if (_blnLogging)
				{
					FileStream file = File.Create(++_intLogCounterNetworkToClient + "_network-to-client.log");
					file.Write(buffer, 0, bytesRead);
					file.Close();
				}
				return bytesRead;
			}
			catch (IOException e)
			{
				// An IOException with this cancellation text is not logged, but the process exits
				// either way.
				if (!e.Message.Contains("A blocking operation was interrupted by a call to WSACancelBlockingCall"))
				{
					Log.debug(e.Message);
				}
				Environment.Exit(1);
			}
			return 0;
		}

		private void writeClientToUnison(byte[] buffer, int idx, int length)
		{
			try
			{
				ClientToUnisonStream.Write(buffer, idx, length);
				if (_blnLogging)
				{
					FileStream file = File.Create(++_intLogCounterClientToUnison + "_client-to-unison.log");
					file.Write(buffer, idx, length);
					file.Close();
				}
			}
			catch (IOException e)
			{
				Log.debug(e.Message);
				Environment.Exit(1);
			}
		}
	}
}
