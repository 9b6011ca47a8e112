/*
 * Talks to a lens over TCP, where each command is written as ASCII and the reply is read back
 * after a short wait. The last address is kept so that a failed exchange can reconnect and resend
 * the command. This retry is capped by a count of consecutive failures. The base lock driver
 * reaches this class through its Connect, Disconnect, IsConnected, Reconnect and send overrides.
 */
using GeneralModuleCore.Device.Talvedex;
using OptoProductModuleApi.Device;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZalvaNex.Utils;

namespace ZalvaNex.Device
{
	public class TalvedexEthernetDeviceDriver : AbstractTalvedexLockDriver, ITalvedexDeviceDriver
	{
		protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private TcpClient _client;
		private NetworkStream _stream;
		
		private string _ipAddress;
		private int _failures;
		private int _reconnectAttempts;

		protected override bool Connect(string ipAddress)
		{
			// The address is stored first, so that later reconnects use it.
			_ipAddress = ipAddress;
			try
			{
				// Closes the previous connection, or the connect that timed out, before a new one.
				Disconnect();
				_client = new TcpClient { ReceiveTimeout = TalvedexDriverSdkConstants.EthernetConstants.EthernetReadTimeout };
				_client.ConnectAsync(ipAddress, TalvedexDriverSdkConstants.EthernetConstants.EthernetPort).Wait(TalvedexDriverSdkConstants.EthernetConstants.ConnectionTimeout);
				// If the timed wait ends unconnected, the method calls itself until
				// ReconnectAttempts extra tries are used. After that, GetStream on the unconnected
				// client throws, and the catch reports false.
				if (!_client.Connected && _reconnectAttempts < TalvedexDriverSdkConstants.EthernetConstants.ReconnectAttempts)
				{
					_reconnectAttempts++;
					return Connect(ipAddress);
				}
				_stream = _client.GetStream();
				_reconnectAttempts = 0;
				return _client.Connected;
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
				// The attempt counter is reset on every outcome, so each outside call gets the
				// full number of tries.
				_reconnectAttempts = 0;
				return _client.Connected;
			}
		}

		protected override string SendCommandWithResponse(string command)
		{
			byte[] data = Encoding.ASCII.GetBytes(command);
			// A single read takes at most 2048 bytes and only what has arrived by then, so a
			// longer or slower reply comes back cut short.
			byte[] responseBuffer = new byte[2048];
			int bytesRead = 0;
			try
			{
				// Discards stale bytes from earlier replies before writing, so this read only sees
				// the reply to this command.
				FlushStream();
				_stream.Write(data, 0, data.Length);
				Thread.Sleep(ResponseSleepInterval);
				bytesRead = _stream.Read(responseBuffer, 0, responseBuffer.Length);
				// Any successful exchange clears the consecutive-failure count.
				_failures = 0;
				return Encoding.ASCII.GetString(responseBuffer, 0, bytesRead);
			}
			catch
			{
				// If the retry also gives null, any bytes read before the failure are returned
				// instead. Null is returned only when nothing at all was read.
				return ReconnectAndRetry(command) ?? (bytesRead == 0 ? null : Encoding.ASCII.GetString(responseBuffer, 0, bytesRead));
			}
		}

		private void FlushStream()
		{
			byte[] responseBuffer = new byte[_client.ReceiveBufferSize];
			int originalReadTimeout = _stream.ReadTimeout;
			try
			{
				// The short 50 ms timeout keeps the flush from blocking when there is nothing to
				// discard. The timeout exception is swallowed, and the original timeout is put
				// back afterwards.
				_stream.ReadTimeout = 50;
				_stream.Read(responseBuffer, 0, responseBuffer.Length);
			}
			catch{}
			_stream.ReadTimeout = originalReadTimeout;
		}

		protected override void SendCommandWithNoResponse(string command)
		{
			byte[] data = Encoding.ASCII.GetBytes(command);

			try
			{
				// Write failures are only logged; nothing is retried and the caller is not told.
				_stream.Write(data, 0, data.Length);
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}
		}

		private string ReconnectAndRetry(string command)
		{
			Connect(_ipAddress);
			// The count grows with each failed exchange and is cleared by a success. With
			// NumberOfRetries set to N, the Nth failure in a row returns null instead of
			// resending.
			_failures++;
			if (_failures >= TalvedexDriverSdkConstants.EthernetConstants.NumberOfRetries)
			{
				return null;
			}
			return SendCommandWithResponse(command);
		}

		protected override void Disconnect()
		{
			// Null checks let this run before the first connection exists.
			_client?.Close();
			_stream?.Close();
		}

		protected override bool IsConnected()
		{
			if (_client?.Connected != true)
			{
				return false;
			}
			try
			{
				// A socket that polls readable while having no bytes available has been closed by
				// the peer, so that case counts as disconnected.
				return !(_client.Client.Poll(1, SelectMode.SelectRead) && _client.Client.Available == 0);
			}
			catch (SocketException)
			{
				return false;
			}
		}

		protected override bool Reconnect()
		{
			// Reconnects to the last address passed to Connect.
			return Connect(_ipAddress);
		}
	}

}
