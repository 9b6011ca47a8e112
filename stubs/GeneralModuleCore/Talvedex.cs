// Stand-in for the maker's shared driver library (GeneralModuleCore.Device.Talvedex): the locked
// driver contract and the transporter base that turns commands into driver calls.
using GeneralModuleCore.Dtos;
using OptoProductModuleApi.Device;

namespace GeneralModuleCore.Device.Talvedex
{
	public interface ITalvedexDeviceDriver
	{
		bool ConnectLocked(string address);
		string SendCommandWithResponseLocked(string command);
		void SendCommandWithNoResponseLocked(string command);
		void DisconnectLocked();
		bool IsConnectedLocked();
		bool ReconnectLocked();
	}

	/// <summary>
	/// Runs every call of a driver under one lock, so callers on several threads do not interleave
	/// a command with another's reply.
	/// </summary>
	public abstract class AbstractTalvedexLockDriver
	{
		private readonly object _lock = new object();

		/// <summary>
		/// Milliseconds to wait for the device to answer before the reply is read.
		/// </summary>
		protected int ResponseSleepInterval { get; set; } = 20;

		public bool ConnectLocked(string address)
		{
			lock (_lock)
			{
				return Connect(address);
			}
		}

		public string SendCommandWithResponseLocked(string command)
		{
			lock (_lock)
			{
				return SendCommandWithResponse(command);
			}
		}

		public void SendCommandWithNoResponseLocked(string command)
		{
			lock (_lock)
			{
				SendCommandWithNoResponse(command);
			}
		}

		public void DisconnectLocked()
		{
			lock (_lock)
			{
				Disconnect();
			}
		}

		public bool IsConnectedLocked()
		{
			lock (_lock)
			{
				return IsConnected();
			}
		}

		public bool ReconnectLocked()
		{
			lock (_lock)
			{
				return Reconnect();
			}
		}

		protected abstract bool Connect(string address);
		protected abstract string SendCommandWithResponse(string command);
		protected abstract void SendCommandWithNoResponse(string command);
		protected abstract void Disconnect();
		protected abstract bool IsConnected();
		protected abstract bool Reconnect();
	}

	/// <summary>
	/// Sends commands through the driver that the subclass sets, each ended by a carriage return.
	/// </summary>
	public abstract class AbstractTalvedexGeneralTransporter<TDriver> : IDeviceTransporter where TDriver : ITalvedexDeviceDriver
	{
		private const string LineTerminator = "\r";
		private static readonly CommandType GetFirmwareVersionCommand = new CommandType("Get firmware version", "VR", "");

		protected TDriver Driver { get; set; }

		/// <summary>
		/// Returns the reply as the device sent it, or null when there is none.
		/// </summary>
		protected string SendCommand(CommandType command)
		{
			string response = Driver.SendCommandWithResponseLocked(command.SendCommandIdentifier + LineTerminator);
			return string.IsNullOrEmpty(response) ? null : response;
		}

		protected void SendNoResponseCommand(CommandType command)
		{
			Driver.SendCommandWithNoResponseLocked(command.SendCommandIdentifier + LineTerminator);
		}

		public string GetFirmwareVersion()
		{
			return SendCommand(GetFirmwareVersionCommand)?.Trim();
		}

		public bool Connect(IDevicePort port)
		{
			return Driver.ConnectLocked(port.PortName);
		}

		public void Disconnect()
		{
			Driver.DisconnectLocked();
		}

		public bool IsConnected()
		{
			return Driver.IsConnectedLocked();
		}

		public bool Reconnect()
		{
			return Driver.ReconnectLocked();
		}
	}
}
