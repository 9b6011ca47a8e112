/*
 * Controls one lens driver by passing nearly every device call to a transporter chosen at
 * construction: the real transporter, or the fixed-value dummy when the development flag is set.
 * Product discovery reads the lens serial number, checks the transporter's status for a disconnect
 * error, and names the lens through the Gardasoft categorization service, then stores the result
 * in ProductTypesList. That list stays empty until AssignProducts runs, so callers must invoke it
 * after connecting and before reading products. Electronic properties combine the type and serial
 * given at construction with a firmware version read live from the device.
 */
using System;
using ZalvaNex.Device.Errors;
using ZalvaNex.Device.Properties;
using ZalvaNex.Services;
using ZalvaNex.Utils;
using GeneralModuleCore.Device.Properties;
using GeneralModuleCore.Services;
using OptoProductModuleApi.Device;
using OptoProductModuleApi.Dtos;

namespace ZalvaNex.Device
{
	public class GardasoftDriverDeviceController : ITalvedexDriverDeviceController
	{
		/// <summary>
		/// This is fixed for the controller's lifetime, so changing the development flag later does
		/// not swap an existing controller's transporter.
		/// </summary>
		private readonly ITalvedexDriverDeviceTransporter _transporter;
		private readonly ILensCategorizationService _lensCategorizationService;

		public GardasoftDriverDeviceController(ElectronicProperties electronicsType, bool isEthernetConnection)
		{
			// The Ethernet choice reaches only the real transporter; the dummy takes no arguments.
			_transporter = !TalvedexDriverSdkConstants.IsDevelopment ? (ITalvedexDriverDeviceTransporter) new TalvedexDeviceTransporter(isEthernetConnection) : new DummyGardasoftDriverDeviceTransporter();
			_lensCategorizationService = new GardasoftLensCategorizationService();
			ElectronicsType = electronicsType;
			// Starting with an empty array means callers never see null before AssignProducts
			// runs.
			ProductTypesList = new ProductProperties[0];
		}

		public void AssignProducts()
		{
			// The serial is read before the disconnect check, so the transporter is queried even
			// when its status then reports the device gone.
			string lensSerialNumber = GetLensSerialNumber();

			// Either a missing serial or a disconnect error resets the list to empty rather than
			// keeping an earlier product.
			if (lensSerialNumber == null || IsDeviceDisconnected())
			{
				ProductTypesList = new ProductProperties[0];
			}
			else
			{
				// The categorizer maps the serial to a part number; with the dummy transporter
				// LENS1234 goes in, and whatever the service returns becomes the product type.
				string lensPartNumber = _lensCategorizationService.CategorizeLens(lensSerialNumber);

				ProductTypesList = new ProductProperties[] { new ProductProperties(new ProductType(lensPartNumber), lensSerialNumber) };
			}
		}

		/// <summary>
		/// Returns true at the first DeviceIsDisconnected entry; an empty status array, which the
		/// dummy returns, gives false.
		/// </summary>
		private bool IsDeviceDisconnected()
		{
			foreach (IDeviceErrorState errorOrWarning in GetDeviceErrorsAndWarnings())
			{
				if (errorOrWarning is DeviceIsDisconnected)
				{
					return true;
				}
			}

			return false;
		}

		public bool Connect(IIpAddressPortPair ipPair)
		{
			return _transporter.Connect(ipPair);
		}

		public ElectronicProperties ElectronicsType { get; }

		public bool Connect(IDevicePort port)
		{
			return _transporter.Connect(port);
		}

		public void Disconnect()
		{
			_transporter.Disconnect();
		}

		public bool IsConnected()
		{
			return _transporter.IsConnected();
		}

		public bool Reconnect()
		{
			return _transporter.Reconnect();
		}

		public ProductProperties[] ProductTypesList { get; private set; }

		public IProperty[] GetElectronicProperties()
		{
			// Each call sends a firmware query to the device, while the type and serial come from
			// the constructor argument with no I/O.
			return new IProperty[] { new ElectronicTypeProperty(ElectronicsType.Type.Type), new ElectronicSerialNumberProperty(ElectronicsType.SerialNumber),  new FirmwareVersionProperty(GetFirmwareVersion()) };
		}

		public string GetLensModel()
		{
			return _transporter.GetLensModel();
		}

		public string GetFirmwareVersion()
		{
			return _transporter.GetFirmwareVersion();
		}

		public float ReadActualFocalPower()
		{
			return _transporter.ReadActualFocalPower();
		}

		public float ReadMinimumFocalPower()
		{
			return _transporter.ReadMinimumFocalPower();
		}

		public float ReadMaximumFocalPower()
		{
			return _transporter.ReadMaximumFocalPower();
		}

		public void WriteFocalPowerContinuousMode(float focalPower)
		{
			_transporter.WriteFocalPowerContinuousMode(focalPower);
		}

		public void WriteFocalPowerNoResponseContinuousMode(float focalPower)
		{
			_transporter.WriteFocalPowerNoResponseContinuousMode(focalPower);
		}

		public void WriteActiveIdleFocalPowerSwitchedMode(float activeFocalPower, float idleFocalPower)
		{
			_transporter.WriteActiveIdleFocalPowerSwitchedMode(activeFocalPower, idleFocalPower);
		}

		public void WriteTriggerSenseFlag(bool activeFlag)
		{
			_transporter.WriteTriggerSenseFlag(activeFlag);
		}

		public bool ReadTriggerSenseFlag()
		{
			return _transporter.ReadTriggerSenseFlag();
		}

		public float ReadActiveFocalPower()
		{
			return _transporter.ReadActiveFocalPower();
		}

		public float ReadIdleFocalPower()
		{
			return _transporter.ReadIdleFocalPower();
		}

		public void SaveConfigurationToMemory()
		{
			_transporter.SaveConfigurationToMemory();
		}

		public void ClearConfiguration()
		{
			_transporter.ClearConfiguration();
		}

		public string[] ReadConfiguration()
		{
			return _transporter.ReadConfiguration();
		}

		public ETalvedexDriverMode ReaDriverMode()
		{
			return _transporter.ReaDriverMode();
		}

		public void SetNoEepromConfiguration(float minimumCurrentValue, float maximumCurrentValue, float minimumFocalPower, float maximumFocalPower)
		{
			_transporter.SetNoEepromConfiguration(minimumCurrentValue, maximumCurrentValue, minimumFocalPower, maximumFocalPower);
		}

		public float ReadTemperature()
		{
			return _transporter.ReadTemperature();
		}

		public void WriteWaveformRange(float rangeMaxValue, float rangeMinValue)
		{
			_transporter.WriteWaveformRange(rangeMaxValue, rangeMinValue);
		}

		public void WriteWaveformParameters(ETalvedexDriverMode waveform, int period, int staircase = 0)
		{
			_transporter.WriteWaveformParameters(waveform, period, staircase);
		}

		public void SetProgrammableStepCount(int stepPointsCount)
		{
			_transporter.SetProgrammableStepCount(stepPointsCount);
		}

		public void SetProgrammableStep(int index, float focalPower, float time)
		{
			_transporter.SetProgrammableStep(index, focalPower, time);
		}

		public void TurnOffNonLinearAnalogTransition()
		{
			_transporter.TurnOffNonLinearAnalogTransition();
		}

		public void SetAnalogMode()
		{
			_transporter.SetAnalogMode();
		}

		public void SetAnalogNumberOfPoints(int pointsCount)
		{
			_transporter.SetAnalogNumberOfPoints(pointsCount);
		}

		public void SetAnalogPoint(int index, float voltage, float focalPower)
		{
			_transporter.SetAnalogPoint(index, voltage, focalPower);
		}

		public float ReadActualAnalogInputVoltage()
		{
			return _transporter.ReadActualAnalogInputVoltage();
		}

		public byte[] GetEepromBytes(int index, int length)
		{
			return _transporter.GetEepromBytes(index, length);
		}

		public void SetEepromBytes(int index, byte[] bytes)
		{
			_transporter.SetEepromBytes(index, bytes);
		}

		public IProperty[] GetProductProperties(ProductProperties product)
		{
			// Builds properties from the given product only and never touches the device, so it
			// works for any entry in ProductTypesList.
			return new IProperty[] { new ProductTypeProperty(product.Type.Type), new ProductSerialNumberProperty(product.SerialNumber) };
		}

		public IDeviceErrorState[] GetDeviceErrorsAndWarnings()
		{
			// Feeds IsDeviceDisconnected, so AssignProducts depends on the transporter reporting
			// disconnects as DeviceIsDisconnected entries.
			return _transporter.GetDeviceStatus();
		}

		public void ResetErrorFlags()
		{
		}

		public void CleanUpDevice()
		{
		}

		public string GetLensSerialNumber()
		{
			return _transporter.GetLensSerialNumber();
		}
	}
}
