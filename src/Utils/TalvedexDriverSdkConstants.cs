/*
 * Holds process-wide settings for the driver SDK: a development switch, the device command table
 * and the Ethernet connection limits. Each command entry pairs a readable description with the
 * command text and a third string. That string is "VL" for every RL query and empty for all other
 * commands. All entries are static readonly and are built once per process.
 */
using GeneralModuleCore.Dtos;

namespace ZalvaNex.Utils
{
	public static class TalvedexDriverSdkConstants
	{
		/// <summary>
		/// This is a plain mutable static field, not a constant. GardasoftDriverDeviceController
		/// reads it in its constructor, so it must be set before controllers are created for it to
		/// take effect.
		/// </summary>
		public static bool IsDevelopment = false;

		public static class Commands
		{
			public static readonly CommandType GetLensSerialNumber = new CommandType ("Get Lens Serial Number",
				"RL\"CH1_LNSER\"", "VL");

			public static readonly CommandType GetLensModel = new CommandType ("Get Lens model", "RL\"CH1_LNMDL\"",
				"VL");

			public static readonly CommandType GetLensConnected = new CommandType ("Get Lens Serial Number",
				"RL\"CH1_LNCON\"", "VL");

			public static readonly CommandType GetLensActualFocalPower = new CommandType ("Get Lens actual focal power",
				"RL\"CH1_LNOUT\"", "VL");

			public static readonly CommandType GetLensMinimumFocalPower = new CommandType ("Get Lens minimal focal power",
				"RL\"CH1_LNMIN\"", "VL");

			public static readonly CommandType GetLensMaximumFocalPower = new CommandType (
				"Get Lens maximum focal power", "RL\"CH1_LNMAX\"", "VL");

			public static readonly CommandType SetLensContinuousModeFocalPower = new CommandType (
				"Set Lens continuous mode focal power", "RS1,", "");

			public static readonly CommandType SetLensSwitchedModeFocalPower = new CommandType (
				"Set Lens switched mode active and idle focal power", "RU1,", "");

			public static readonly CommandType SetLensTriggerSenseFlag = new CommandType ("Set Lens trigger sense flag",
				"RE1,", "");

			public static readonly CommandType GetLensConfiguration = new CommandType ("Get Lens configuration", "ST",
				"");

			public static readonly CommandType SaveConfigurationToMemory = new CommandType (
				"Save configuration to memory", "AW", "");

			public static readonly CommandType ClearConfiguration = new CommandType ("Clear configuration", "CL", "");

			public static readonly CommandType SetNoEepromLensConfiguration = new CommandType (
				"No EEPROM lens configuration", "RM1,", "");

			public static readonly CommandType GetLensTemperature = new CommandType ("Get Lens minimal focal power",
				"RL\"CH1_LNTMP\"", "VL");

			public static readonly CommandType SetWaveformRange = new CommandType ("Set the range of the waveform",
				"RU1,", "");

			public static readonly CommandType SetWaveformParameters = new CommandType ("Set the parameters of the waveform", "RN1,", "");

			/// <summary>
			/// The step count and step value commands differ only in the digit after RX1, so mixing
			/// them up changes which setting is written.
			/// </summary>
			public static readonly CommandType SetProgrammableStepCount = new CommandType ("Set number of programmable steps", "RX1,0,", "");

			public static readonly CommandType SetProgrammableStepValue = new CommandType ("Set value of programmable step", "RX1,1,", "");

			/// <summary>
			/// SetAnalogMode, TurnOffNonLinearAnalogTransition and SetAnalogNumberOfPoints share
			/// the RA1 prefix. The transition text is the number-of-points text with a 0 appended,
			/// so an edit to one should be checked against the other.
			/// </summary>
			public static readonly CommandType SetAnalogMode = new CommandType ("Set analog mode", "RA1,0", "");

			public static readonly CommandType TurnOffNonLinearAnalogTransition =
				new CommandType ("Turn off non linear analog transition", "RA1,1,0", "");

			public static readonly CommandType SetAnalogNumberOfPoints = new CommandType ("Set analog number of points",
				"RA1,1,", "");

			public static readonly CommandType SetAnalogPointValue = new CommandType (
				"Set analog relation value voltage to focal power", "RA1,2,", "");

			public static readonly CommandType GetAnalogVoltageValue = new CommandType (
				"Set analog relation value voltage to focal power", "RL\"CH1_MADV\"", "VL");

			/// <summary>
			/// The EEPROM read and write entries share the DT26 prefix and differ only in their
			/// second number, so the two must not be swapped.
			/// </summary>
			public static readonly CommandType GetLensEeprom = new CommandType (
				"Read bytes from lens EEPROM with parameters index and length", "DT26,52,", "");

			public static readonly CommandType SetLensEeprom = new CommandType (
				"Set bytes to lens EEPROM with parameters index and length", "DT26,54,", "");
		}
		/// <summary>
		/// These are bare integer limits for the Ethernet connection; the code that reads them sets
		/// their units, not this class.
		/// </summary>
		public static class EthernetConstants
		{
			public const int EthernetPort = 30313;
			public const int ConnectionTimeout = 3000;
			public const int EthernetReadTimeout = 2000;
			public const int NumberOfRetries = 2;
			public const int ReconnectAttempts = 1;

			public const int MaxBytes = 40;
		}
	}
}
