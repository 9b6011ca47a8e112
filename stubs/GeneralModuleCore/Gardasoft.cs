// Stand-in for the maker's shared driver library (GeneralModuleCore.Device.Gardasoft): the serial
// port driver of the lens controller, over System.IO.Ports.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using GeneralModuleCore.Device.Talvedex;

namespace GeneralModuleCore.Device.Gardasoft
{
	public interface IGardasoftGeneralDeviceDriver
	{
		string SendCommandWithResponseLocked(string command);
		void SendCommandWithNoResponseLocked(string command);
	}

	public interface IGardasoftDeviceDriver : IGardasoftGeneralDeviceDriver, ITalvedexDeviceDriver
	{
	}

	/// <summary>
	/// Talks to the controller over a serial port at 115200 baud, 8N1. Failures go to LogException
	/// and give false or a null reply.
	/// </summary>
	public abstract class AbstractGardasoftGeneralDriver : AbstractTalvedexLockDriver
	{
		private SerialPort _port;
		private string _portName;

		protected abstract void LogException(Exception exception);

		protected override bool Connect(string portName)
		{
			_portName = portName;
			try
			{
				_port = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One) { ReadTimeout = 2000, WriteTimeout = 2000 };
				_port.Open();
				return true;
			}
			catch (Exception exception)
			{
				LogException(exception);
				return false;
			}
		}

		protected override string SendCommandWithResponse(string command)
		{
			try
			{
				// Drops what is left of replies to commands sent without waiting.
				Thread.Sleep(ResponseSleepInterval);
				_port.DiscardInBuffer();
				_port.Write(command);
				// Waits up to the read time-out for the first byte, then takes the rest as it comes.
				StringBuilder response = new StringBuilder().Append((char)_port.ReadByte());
				do
				{
					Thread.Sleep(ResponseSleepInterval);
					response.Append(_port.ReadExisting());
				}
				while (_port.BytesToRead > 0);
				return response.ToString();
			}
			catch (Exception exception)
			{
				LogException(exception);
				return null;
			}
		}

		protected override void SendCommandWithNoResponse(string command)
		{
			try
			{
				_port.Write(command);
			}
			catch (Exception exception)
			{
				LogException(exception);
			}
		}

		protected override void Disconnect()
		{
			_port?.Close();
		}

		protected override bool IsConnected()
		{
			return _port != null && _port.IsOpen;
		}

		protected override bool Reconnect()
		{
			Disconnect();
			return Connect(_portName);
		}
	}
}
