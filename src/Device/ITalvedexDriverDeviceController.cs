/*
 * Declares the full set of lens operations a device controller offers, together with the
 * driver-mode enum that the transporter both sends and parses as plain numbers. The members match
 * the transporter interface one for one, so a controller can forward each call straight to a
 * transporter.
 */
using OptoProductModuleApi.Device;

namespace ZalvaNex.Device
{
	/// <summary>
	/// The member order sets each mode's number: ContinuousMode is 0 and StaircaseWaveContinuous is
	/// 14. Unknown is 15 and is the transporter's fallback when a read gets no reply. The device's
	/// mode codes are cast directly onto these values.
	/// </summary>
	public enum ETalvedexDriverMode
	{
		ContinuousMode, SwitchedMode, AnalogMode, SingleShotStepPoints, StepSequenceContinuous,
		SquareWaveOncePerTrigger, SquareWaveContinuous, TriangleWaveOncePerTrigger, TriangleWaveContinuous,
		SawtoothWaveOncePerTrigger, SawtoothWaveContinuous, SineWaveOncePerTrigger, SineWaveContinuous,
		StaircaseWaveOncePerTrigger, StaircaseWaveContinuous, Unknown
	}

	public interface ITalvedexDriverDeviceController : ISpecificDeviceController
	{
		string GetLensSerialNumber();
		string GetLensModel();
		string GetFirmwareVersion();
		float ReadActualFocalPower();
		float ReadMinimumFocalPower();
		float ReadMaximumFocalPower();
		void WriteFocalPowerContinuousMode(float focalPower);
		void WriteFocalPowerNoResponseContinuousMode(float focalPower);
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
		/// <summary>
		/// The default staircase of 0 only suits non-staircase waveforms; the transporter rejects
		/// staircase modes unless a step count from 3 to 50 is given.
		/// </summary>
		void WriteWaveformParameters(ETalvedexDriverMode waveform, int period, int staircase = 0);
		void SetProgrammableStepCount(int stepPointsCount);
		void SetProgrammableStep(int index, float focalPower, float time);
		void TurnOffNonLinearAnalogTransition();
		void SetAnalogMode();
		void SetAnalogNumberOfPoints(int pointsCount);
		void SetAnalogPoint(int index, float voltage, float focalPower);
		float ReadActualAnalogInputVoltage();
		byte[] GetEepromBytes(int index, int length);
		void SetEepromBytes(int index, byte[] bytes);
	}
}
