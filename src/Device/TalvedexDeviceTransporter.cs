/*
 * Turns each lens operation into one text command sent through the driver chosen at construction,
 * then parses the text reply. Simple reads strip the command's response identifier and parse the
 * rest as an invariant-culture number. Reads of the active power, idle power, trigger flag and
 * mode all send the same configuration command and pick a two-letter field from its reply. Writes
 * build the command text from a description, a send identifier with arguments appended, and a
 * response identifier. EEPROM reads over Ethernet are split into chunks no larger than the
 * Ethernet byte limit. EEPROM writes send one command per byte.
 */
using ZalvaNex.Utils;
using GeneralModuleCore.Device.Talvedex;
using GeneralModuleCore.Dtos;
using OptoProductModuleApi.Device;
using OptoProductModuleApi.Dtos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZalvaNex.Device
{
	/// <summary>
	/// Wraps a Talvedex driver and turns each lens operation into a command string, parsing the
	/// text reply. Read methods return a fallback value when the driver returns null instead of
	/// throwing.
	/// </summary>
	public class TalvedexDeviceTransporter : AbstractTalvedexGeneralTransporter<ITalvedexDeviceDriver>, ITalvedexDriverDeviceTransporter
	{
		public TalvedexDeviceTransporter(bool isEthernetDevice)
		{
			// Ethernet devices use the socket driver; any other device uses the Gardasoft driver.
			// The cast gives both branches of the conditional a common type.
			Driver = isEthernetDevice ? (ITalvedexDeviceDriver)new TalvedexEthernetDeviceDriver() : new GardasoftDeviceDriver();
		}

		public string GetLensSerialNumber()
		{
			string response = SendCommand(TalvedexDriverSdkConstants.Commands.GetLensSerialNumber);
			if (response == null)
			{
				return null;
			}
			// A reply of 12 or more characters yields the eight characters starting at index 3,
			// which is indexes 3 through 10. A shorter, non-null reply yields the marker
			// "INVALIDSN" rather than null.
			if(response.Length >= 12)
			{
				return response.Substring(3, 8);
			}

			return "INVALIDSN";
		}
		
		public string GetLensModel()
		{
			// Returns the raw reply unparsed.
			return SendCommand(TalvedexDriverSdkConstants.Commands.GetLensModel);
		}

		public float ReadActualFocalPower()
		{
			string response = SendCommand(
				TalvedexDriverSdkConstants.Commands.GetLensActualFocalPower);
			if (response == null)
			{
				// -1 signals a missing reply, while the minimum and maximum reads return 0 in that
				// case.
				return -1;
			}
			// The reply is the response identifier followed by the number, with a decimal point
			// whatever the current culture.
			return Convert.ToSingle(response.Substring(TalvedexDriverSdkConstants.Commands.GetLensActualFocalPower.ResponseCommandIdentifier.Length), CultureInfo.InvariantCulture);
		}

		public float ReadActualAnalogInputVoltage()
		{
			string response = SendCommand(
				TalvedexDriverSdkConstants.Commands.GetAnalogVoltageValue);
			if (response == null)
			{
				// Unlike the focal-power and temperature reads, a missing reply here gives 0.
				return 0;
			}
			return Convert.ToSingle(response.Substring(TalvedexDriverSdkConstants.Commands.GetAnalogVoltageValue.ResponseCommandIdentifier.Length), CultureInfo.InvariantCulture);
		}

		public byte[] GetEepromBytes(int index, int length)
		{
			// Only oversized reads on the Ethernet driver are chunked. Each chunk length is at
			// most MaxBytes, so the call back into this method from GetEthernetEepromBytes always
			// takes the single-command path.
			if (Driver is TalvedexEthernetDeviceDriver && length > TalvedexDriverSdkConstants.EthernetConstants.MaxBytes)
			{
				return GetEthernetEepromBytes(index, length);
			}
			// The start index and byte count follow the send identifier, separated by a comma.
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.GetLensEeprom.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.GetLensEeprom.SendCommandIdentifier + index + "," + length,
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.GetLensEeprom.ResponseCommandIdentifier);

			string response = SendCommand(command);
			if(response == null)
			{
				return new byte[]{};
			}
			// The text after the identifier is trimmed of commas and line breaks, split on commas,
			// and each piece is parsed as an int and cast to byte. For example, the identifier
			// followed by "12,255,0\r\n" gives {12, 255, 0}.
			return  Array.ConvertAll(response
				.Substring(TalvedexDriverSdkConstants.Commands.GetLensEeprom.ResponseCommandIdentifier.Length)
				.Trim(',','\n','\r').Split(','), value => (byte)int.Parse(value));
		}

		private byte[] GetEthernetEepromBytes(int index, int length)
		{
			byte[] bytes = new byte[length];
			// Chunks start at 0, M, 2M and so on, where M is MaxBytes. For a length of 2.5M the
			// chunks are M, M and 0.5M bytes, each read from index + i.
			for (int i = 0; i < length; i += TalvedexDriverSdkConstants.EthernetConstants.MaxBytes)
			{
				int chunkLength = Math.Min(length - i, TalvedexDriverSdkConstants.EthernetConstants.MaxBytes);
				// If a chunk read fails it returns an empty array, and Array.Copy then throws
				// because fewer than chunkLength bytes are available.
				Array.Copy(GetEepromBytes(index + i,chunkLength),0,bytes,i,chunkLength);
			}
			return bytes;
		}

		/// <summary>
		/// Sends one set command per byte, at address index + i, with the decimal byte value. An
		/// empty array sends nothing. Each byte waits for its own reply.
		/// </summary>
		public void SetEepromBytes(int index, byte[] bytes)
		{
			for (int i = 0; i < bytes.Length; i++)
			{
				int nextPosition = index + i; 
				CommandType command = new CommandType(
					commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetLensEeprom.CommandDescription,
					sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensEeprom.SendCommandIdentifier + nextPosition + "," + bytes[i],
					responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensEeprom.ResponseCommandIdentifier);

				SendCommand(command);
			}
		}

		public IDeviceErrorState[] GetDeviceStatus()
		{
			string response = SendCommand(TalvedexDriverSdkConstants.Commands.GetLensConnected);
			// A null reply, or a '0' in the third character, is treated as disconnected; any other
			// reply reports no errors.
			if (response == null || response.Length >= 3 && response[2] == '0')
			{
				return new IDeviceErrorState[] { new Errors.DeviceIsDisconnected() };
			}
			return new IDeviceErrorState[] { };
		}

		/// <summary>
		/// Sends the same command text as WriteFocalPowerContinuousMode but does not wait for a
		/// reply, so nothing confirms that the device accepted it.
		/// </summary>
		public void WriteFocalPowerNoResponseContinuousMode(float focalPower)
		{
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetLensContinuousModeFocalPower.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensContinuousModeFocalPower.SendCommandIdentifier + focalPower.ToString(CultureInfo.InvariantCulture),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensContinuousModeFocalPower.ResponseCommandIdentifier);

			SendNoResponseCommand(command);
		}

		public float ReadMinimumFocalPower()
		{
			// A missing reply gives 0, so a failed read cannot be told apart from a real minimum
			// of 0.
			string response = SendCommand(TalvedexDriverSdkConstants.Commands.GetLensMinimumFocalPower);
			if (response == null)
			{
				return 0;
			}
			return Convert.ToSingle(response.Substring(TalvedexDriverSdkConstants.Commands.GetLensMinimumFocalPower.ResponseCommandIdentifier.Length), CultureInfo.InvariantCulture);
		}

		public float ReadMaximumFocalPower()
		{
			string response = SendCommand(TalvedexDriverSdkConstants.Commands.GetLensMaximumFocalPower);
			if (response == null)
			{
				return 0;
			}
			return Convert.ToSingle(response.Substring(TalvedexDriverSdkConstants.Commands.GetLensMaximumFocalPower.ResponseCommandIdentifier.Length), CultureInfo.InvariantCulture);
		}

		public void WriteFocalPowerContinuousMode(float focalPower)
		{
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetLensContinuousModeFocalPower.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensContinuousModeFocalPower.SendCommandIdentifier + focalPower.ToString(CultureInfo.InvariantCulture),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensContinuousModeFocalPower.ResponseCommandIdentifier);

			SendCommand(command);
		}

		/// <summary>
		/// The active power is sent first and the idle power second, comma-separated, each with a
		/// decimal point.
		/// </summary>
		public void WriteActiveIdleFocalPowerSwitchedMode(float activeFocalPower, float idleFocalPower)
		{
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetLensSwitchedModeFocalPower.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensSwitchedModeFocalPower.SendCommandIdentifier
										+ activeFocalPower.ToString(CultureInfo.InvariantCulture) + "," + idleFocalPower.ToString(CultureInfo.InvariantCulture),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensSwitchedModeFocalPower.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public void WriteTriggerSenseFlag(bool activeFlag)
		{
			// true sends 0 and false sends 4. ReadTriggerSenseFlag reports true exactly when the
			// "FL" field is "0", so a true that was written reads back as true.
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetLensTriggerSenseFlag.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensTriggerSenseFlag.SendCommandIdentifier
													+ (activeFlag ? 0 : 4),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetLensTriggerSenseFlag.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public bool ReadTriggerSenseFlag()
		{
			string response = SendCommand(TalvedexDriverSdkConstants.Commands.GetLensConfiguration);
			if (response == null)
			{
				// With no reply the flag is reported as true.
				return true;
			}
			// The field runs from "FL" to the next comma or newline. For example,
			// "...FL4,AF1.5..." gives "FL4", then "4", and so the result is false. If "FL" is
			// absent, IndexOf returns -1 and Substring throws. If no comma or newline follows the
			// field, the second Substring throws.
			string triggerFlag = response.Substring(response.IndexOf("FL", StringComparison.Ordinal));
			triggerFlag = triggerFlag.Substring(0, triggerFlag.IndexOfAny(new []{',','\n'}));
			triggerFlag = triggerFlag.Substring(2);
			return triggerFlag == "0";
		}

		public float ReadActiveFocalPower()
		{

			string response = SendCommand(
				TalvedexDriverSdkConstants.Commands.GetLensConfiguration);
			if (response == null)
			{
				return -1;
			}
			// The field is parsed the same way as the trigger flag. For example, "AF1.5,IF-2\n"
			// gives "AF1.5", and the value is 1.5.
			string activeFocalPower = response.Substring(response.IndexOf("AF", StringComparison.Ordinal));
			activeFocalPower = activeFocalPower.Substring(0, activeFocalPower.IndexOfAny(new[] { ',', '\n' }));
			activeFocalPower = activeFocalPower.Substring(2);
			return Convert.ToSingle(activeFocalPower, CultureInfo.InvariantCulture);
		}

		public float ReadIdleFocalPower()
		{
			string response = SendCommand(
				TalvedexDriverSdkConstants.Commands.GetLensConfiguration);
			if (response == null)
			{
				return -1;
			}
			// For example, "AF1.5,IF-2\n" gives "IF-2", and the value is -2.
			string idleFocalPower = response.Substring(response.IndexOf("IF", StringComparison.Ordinal));
			idleFocalPower = idleFocalPower.Substring(0, idleFocalPower.IndexOfAny(new[] { ',', '\n' }));
			idleFocalPower = idleFocalPower.Substring(2);
			return Convert.ToSingle(idleFocalPower, CultureInfo.InvariantCulture);
		}

		public void SaveConfigurationToMemory()
		{
			SendCommand(TalvedexDriverSdkConstants.Commands.SaveConfigurationToMemory);
		}

		public void ClearConfiguration()
		{
			SendCommand(TalvedexDriverSdkConstants.Commands.ClearConfiguration);
		}

		public string[] ReadConfiguration()
		{
			string response = SendCommand(TalvedexDriverSdkConstants.Commands.GetLensConfiguration);
			if (response == null)
			{
				return new string[]{};
			}
			// Each "\n\r" pair becomes a single "\r" before the split on '\r'. For example,
			// "A\n\rB\r" becomes "A\rB\r", which splits into "A", "B" and "", and the empty entry
			// is then removed.
			List<string> configuration = response.Replace("\n\r", "\r").Split('\r').ToList();
			configuration.RemoveAll(conf => conf.Equals(""));
			return configuration.ToArray();
		}

		public ETalvedexDriverMode ReaDriverMode()
		{
			string response = SendCommand(TalvedexDriverSdkConstants.Commands.GetLensConfiguration);
			if (response == null)
			{
				return ETalvedexDriverMode.Unknown;
			}
			// The field is extracted as in the other configuration reads, so an "MD" field with no
			// comma or newline after it throws.
			string mode = response.Substring(response.IndexOf("MD", StringComparison.Ordinal));
			mode = mode.Substring(0, mode.IndexOfAny(new[] { ',', '\n' }));
			mode = mode.Substring(2);
			// The numeric "MD" field maps directly onto the ETalvedexDriverMode ordinal, so the
			// enum order must match the device's codes.
			return (ETalvedexDriverMode) Convert.ToInt32(mode);
		}

		public void SetNoEepromConfiguration(float minimumCurrentValue, float maximumCurrentValue, float minimumFocalPower, float maximumFocalPower)
		{
			// The focal powers are sent before the current values, which is not the parameter
			// order. The order on the wire is minimum focal, maximum focal, minimum current and
			// maximum current.
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetNoEepromLensConfiguration.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetNoEepromLensConfiguration.SendCommandIdentifier
										+ minimumFocalPower.ToString(CultureInfo.InvariantCulture) + "," + maximumFocalPower.ToString(CultureInfo.InvariantCulture) + "," + minimumCurrentValue.ToString(CultureInfo.InvariantCulture) + "," + maximumCurrentValue.ToString(CultureInfo.InvariantCulture),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetNoEepromLensConfiguration.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public float ReadTemperature()
		{
			string response = SendCommand(
				TalvedexDriverSdkConstants.Commands.GetLensTemperature);
			if (response == null)
			{
				// -1 signals a missing reply.
				return -1;
			}
			return Convert.ToSingle(response.Substring(TalvedexDriverSdkConstants.Commands.GetLensTemperature.ResponseCommandIdentifier.Length), CultureInfo.InvariantCulture);
		}

		public void WriteWaveformRange(float rangeMaxValue, float rangeMinValue)
		{
			// The maximum is sent before the minimum.
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetWaveformRange.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetWaveformRange.SendCommandIdentifier
										+ rangeMaxValue.ToString(CultureInfo.InvariantCulture) + "," + rangeMinValue.ToString(CultureInfo.InvariantCulture),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetWaveformRange.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public void WriteWaveformParameters(ETalvedexDriverMode waveform, int period, int staircase = 0)
		{
			// Only modes 3 (SingleShotStepPoints) through 14 (StaircaseWaveContinuous) are
			// accepted. Continuous, switched, analog and Unknown are rejected.
			if (waveform < ETalvedexDriverMode.SingleShotStepPoints || waveform > ETalvedexDriverMode.StaircaseWaveContinuous)
			{
				throw new ArgumentOutOfRangeException(nameof(waveform), (int)waveform, "Waveform argument out of range from 3 to 14");
			}
			string staircasePart = "";
			// The step count is appended only for the two staircase modes and is ignored for all
			// others. For example, SineWaveContinuous with period 100 sends "12,100", and
			// StaircaseWaveOncePerTrigger with period 100 and 5 steps sends "13,100,5".
			if (waveform == ETalvedexDriverMode.StaircaseWaveContinuous || waveform == ETalvedexDriverMode.StaircaseWaveOncePerTrigger)
			{
				if (staircase < 3 || staircase > 50)
				{
					throw new ArgumentOutOfRangeException(nameof(staircase), staircase, "Number of steps for staircase wave is out of range from 3 to 50 or not specified");
				}
				staircasePart = "," + staircase;
			}
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetWaveformParameters.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetWaveformParameters.SendCommandIdentifier
										+ (int)waveform + "," + period + staircasePart,
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetWaveformParameters.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public void SetProgrammableStepCount(int stepPointsCount)
		{
			// Counts from 0 to 20 inclusive are accepted.
			if (stepPointsCount > 20 || stepPointsCount < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(stepPointsCount), stepPointsCount, "Number of steps argument out of range from 0 to 20");
			}
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetProgrammableStepCount.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetProgrammableStepCount.SendCommandIdentifier
										+ stepPointsCount,
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetProgrammableStepCount.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public void SetProgrammableStep(int index, float focalPower, float time)
		{
			// The step index is sent without any range check; the focal power and time follow with
			// decimal points.
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetProgrammableStepValue.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetProgrammableStepValue.SendCommandIdentifier
										+ index + "," + focalPower.ToString(CultureInfo.InvariantCulture) + "," + time.ToString(CultureInfo.InvariantCulture),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetProgrammableStepValue.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public void TurnOffNonLinearAnalogTransition()
		{
			SendCommand(
				TalvedexDriverSdkConstants.Commands.TurnOffNonLinearAnalogTransition);
		}

		public void SetAnalogMode()
		{
			SendCommand(
				TalvedexDriverSdkConstants.Commands.SetAnalogMode);
		}

		public void SetAnalogNumberOfPoints(int pointsCount)
		{
			// Counts from 2 to 10 inclusive are accepted.
			if (pointsCount > 10 || pointsCount < 2)
			{
				throw new ArgumentOutOfRangeException(nameof(pointsCount), pointsCount, "Number of points argument out of range from 2 to 10");
			}
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetAnalogNumberOfPoints.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetAnalogNumberOfPoints.SendCommandIdentifier
										+ pointsCount,
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetAnalogNumberOfPoints.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public void SetAnalogPoint(int index, float voltage, float focalPower)
		{
			// The focal power is sent before the voltage, which is the reverse of the parameter
			// order.
			CommandType command = new CommandType(
				commandDescriptionText: TalvedexDriverSdkConstants.Commands.SetAnalogPointValue.CommandDescription,
				sendCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetAnalogPointValue.SendCommandIdentifier
										+ index + "," + focalPower.ToString(CultureInfo.InvariantCulture) + "," + voltage.ToString(CultureInfo.InvariantCulture),
				responseCommandIdentifier: TalvedexDriverSdkConstants.Commands.SetAnalogPointValue.ResponseCommandIdentifier);

			SendCommand(command);
		}

		public bool Connect(IIpAddressPortPair ipPair)
		{ 
			// Only the IP address from the pair is passed to the driver's locked connect.
			return Driver.ConnectLocked(ipPair.IpAddress);
		}
		/// <summary>
		/// Satisfies the interface member by forwarding to the base transporter's implementation.
		/// </summary>
		string ITalvedexDriverDeviceTransporter.GetFirmwareVersion()
		{
			return base.GetFirmwareVersion();
		}
	}
}
