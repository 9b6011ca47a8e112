/*
 * Lists the command-level lens operations a transporter must carry out, plus connecting by address
 * and reporting device status.
 */
using OptoProductModuleApi.Device;
using OptoProductModuleApi.Dtos;

namespace ZalvaNex.Device
{
	public interface ITalvedexDriverDeviceTransporter : IDeviceTransporter
	{
		string GetLensSerialNumber();
		string GetFirmwareVersion();
		float ReadActualFocalPower();
		float ReadMinimumFocalPower();
		float ReadMaximumFocalPower();
		void WriteFocalPowerContinuousMode(float focalPower);
		void WriteActiveIdleFocalPowerSwitchedMode(float activeFocalPower, float idleFocalPower);
		void WriteTriggerSenseFlag(bool activeFlag);
		bool ReadTriggerSenseFlag();
		float ReadActiveFocalPower();
		float ReadIdleFocalPower();
		void SaveConfigurationToMemory();
		void ClearConfiguration();
		string[] ReadConfiguration();
		ETalvedexDriverMode ReaDriverMode();
		void SetNoEepromConfiguration(float minimumCurrentValue, float maximumCurrentValue, float minimumFocalPower, float maximumFocalPower);
		float ReadTemperature();
		void WriteWaveformRange(float rangeMaxValue, float rangeMinValue);
		void WriteWaveformParameters(ETalvedexDriverMode waveform, int period, int staircase = 0);
		void SetProgrammableStepCount(int stepPointsCount);
		void SetProgrammableStep(int index, float focalPower, float time);
		void TurnOffNonLinearAnalogTransition();
		void SetAnalogMode();
		void SetAnalogNumberOfPoints(int pointsCount);
		void SetAnalogPoint(int index, float voltage, float focalPower);
		/// <summary>
		/// Returns whether the connection came up; the address and port come together in one pair.
		/// </summary>
		bool Connect(IIpAddressPortPair ipPair);
		string GetLensModel();
		float ReadActualAnalogInputVoltage();
		byte[] GetEepromBytes(int index, int length);
		void SetEepromBytes(int index, byte[] bytes);

		/// <summary>
		/// An empty array means no error was found; a disconnected lens gives a single
		/// DeviceIsDisconnected entry.
		/// </summary>
		IDeviceErrorState[] GetDeviceStatus();
		void WriteFocalPowerNoResponseContinuousMode(float focalPower);   
	}
}
