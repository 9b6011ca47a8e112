/*
 * Answers the transporter interface without any hardware: each connect or reconnect sets a private
 * flag that IsConnected reports and Disconnect clears, reads return fixed values, and the write,
 * save, clear and setup methods do nothing. The flag is the only state, and no other member checks
 * it, so reads succeed whether or not a connect ran first.
 */
using ZalvaNex.Device.Errors;
using OptoProductModuleApi.Device;
using OptoProductModuleApi.Dtos;

namespace ZalvaNex.Device
{
	public class DummyGardasoftDriverDeviceTransporter : ITalvedexDriverDeviceTransporter
	{
		/// <summary>
		/// Only the connect, reconnect and disconnect methods change this flag; it starts false, so
		/// IsConnected reports false until one of the connect methods runs.
		/// </summary>
		private bool _connected;
		public bool Connect(IDevicePort port)
		{
			return _connected = true;
		}

		public void Disconnect()
		{
			_connected = false;
		}

		public bool IsConnected()
		{
			return _connected;
		}

		public bool Reconnect()
		{
			return _connected = true;
		}

		public string GetElectronicSerialNumber()
		{
			return "SNAB1234";
		}

		public string GetLensSerialNumber()
		{
			return "LENS1234";
		}

		public string GetFirmwareVersion()
		{
			return "CL190 (HW01) V001";
		}

		/// <summary>
		/// The fixed focal powers agree with each other: 15 lies inside the 10 to 20 range that the
		/// minimum and maximum reads give, and the active 12 and idle 10 values fall inside it too.
		/// </summary>
		public float ReadActualFocalPower()
		{
			return 15;
		}

		public float ReadMinimumFocalPower()
		{
			return 10;
		}

		public float ReadMaximumFocalPower()
		{
			return 20;
		}

		public void WriteFocalPowerContinuousMode(float focalPower)
		{
		}

		public void WriteActiveIdleFocalPowerSwitchedMode(float activeFocalPower, float idleFocalPower)
		{
		}

		public void WriteTriggerSenseFlag(bool activeFlag)
		{
		}

		public bool ReadTriggerSenseFlag()
		{
			return true;
		}

		public float ReadActiveFocalPower()
		{
			return 12;
		}

		public float ReadIdleFocalPower()
		{
			return 10;
		}

		public void SaveConfigurationToMemory()
		{
		}

		public void ClearConfiguration()
		{
		}

		public string[] ReadConfiguration()
		{
			return new string[0];
		}

		public ETalvedexDriverMode ReaDriverMode()
		{
			return ETalvedexDriverMode.ContinuousMode;
		}

		public void SetNoEepromConfiguration(float minimumCurrentValue, float maximumCurrentValue, float minimumFocalPower, float maximumFocalPower)
		{
		}

		public float ReadTemperature()
		{
			return 20;
		}

		public void WriteWaveformRange(float rangeMaxValue, float rangeMinValue)
		{
		}

		public void WriteWaveformParameters(ETalvedexDriverMode waveform, int period, int staircase = 0)
		{
		}

		public void SetProgrammableStepCount(int stepPointsCount)
		{
		}

		public void SetProgrammableStep(int index, float focalPower, float time)
		{
		}

		public void TurnOffNonLinearAnalogTransition()
		{
		}

		public void SetAnalogMode()
		{
		}

		public void SetAnalogNumberOfPoints(int pointsCount)
		{
		}

		public void SetAnalogPoint(int index, float voltage, float focalPower)
		{
		}

		/// <summary>
		/// Like the port overload, this one sets the connected flag.
		/// </summary>
		public bool Connect(IIpAddressPortPair ipPair)
		{
			return _connected = true;
		}

		public string GetLensModel()
		{
			return "EL-16-40-TC";
		}

		public float ReadActualAnalogInputVoltage()
		{
			return 0;
		}

		public byte[] GetEepromBytes(int index, int length)
		{
			return new byte[0];
		}

		public void SetEepromBytes(int index, byte[] bytes)
		{
		}

		/// <summary>
		/// An empty status array means the controller's disconnect scan finds nothing, so
		/// AssignProducts builds a product from LENS1234.
		/// </summary>
		public IDeviceErrorState[] GetDeviceStatus()
		{
			return new IDeviceErrorState[0];
		}

		public void WriteFocalPowerNoResponseContinuousMode(float focalPower)
		{
		}
	}
}
