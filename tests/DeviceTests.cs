/*
 * Runs GardasoftDriverDeviceController against LensControllerDevice listening on loopback, and
 * checks each call by what the device's state or replies then show. DeviceFixture starts one
 * device that xUnit shares across the tests of DeviceTests. Each test gets a new DeviceTests
 * instance, whose constructor connects a fresh controller by IP address and clears the
 * configuration, and whose Dispose disconnects it. Because the device object is shared, tests that
 * change its SerialNumber or LensConnected put them back in finally blocks. One test reaches the
 * same device through a pseudo-terminal that socat bridges to the TCP port, so the serial path
 * runs too.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GardasoftDevice;
using OptoProductModuleApi.Device;
using OptoProductModuleApi.Dtos;
using Xunit;
using ZalvaNex.Device;
using ZalvaNex.Device.Errors;

namespace ZalvaNex.Tests
{
	/// <summary>
	/// One device stand-in on its fixed port for all the tests.
	/// </summary>
	public sealed class DeviceFixture : IDisposable
	{
		/// <summary>
		/// Starts with BT, the code AbstractEl1640Tc matches; the tests expect this serial to be
		/// categorized as Lens.
		/// </summary>
		public const string SerialNumber = "BT160001";
		public LensControllerDevice Device { get; } = new LensControllerDevice(SerialNumber);

		/// <summary>
		/// Start binds the fixed port on loopback, so the class needs this single shared fixture
		/// rather than a device per test.
		/// </summary>
		public DeviceFixture()
		{
			Device.Start();
		}

		public void Dispose()
		{
			Device.Stop();
		}
	}

	/// <summary>
	/// Each test gets a controller connected over Ethernet to a device with a cleared configuration.
	/// </summary>
	public sealed class DeviceTests : IClassFixture<DeviceFixture>, IDisposable
	{
		/// <summary>
		/// The product type AssignProducts is expected to give for a BT serial number.
		/// </summary>
		private const string Lens = "EL-16-40-TC (Gardasoft)";
		/// <summary>
		/// The first two electronic properties are expected to be these two strings, in this order.
		/// </summary>
		private static readonly ElectronicProperties Electronics = new ElectronicProperties(new ElectronicType("Lens controller"), "SNAB1234");
		private readonly LensControllerDevice _device;
		/// <summary>
		/// A new controller per test, because xUnit builds a new class instance for each test. The
		/// second argument is true for controllers connected by IP address and false for the one on
		/// the serial port.
		/// </summary>
		private readonly GardasoftDriverDeviceController _controller = new GardasoftDriverDeviceController(Electronics, true);

		/// <summary>
		/// Clearing here matters because the device outlives each test: a test that wrote MN -1
		/// would otherwise leave it for the next. After the clear the device holds its defaults,
		/// for example MN -2 and MX 3.
		/// </summary>
		public DeviceTests(DeviceFixture fixture)
		{
			_device = fixture.Device;
			Assert.True(_controller.Connect(new IpAddressPortPair("127.0.0.1", LensControllerDevice.Port)));
			_controller.ClearConfiguration();
		}

		/// <summary>
		/// Closing here lets the device's server task see the socket end and lower OpenConnections.
		/// </summary>
		public void Dispose()
		{
			_controller.Disconnect();
		}

		[Fact]
		public void EthernetConnectsReconnectsAndDisconnects()
		{
			// A controller that was never connected must report false.
			Assert.False(new GardasoftDriverDeviceController(Electronics, true).IsConnected());
			Assert.True(_controller.IsConnected());
			int openConnections = _device.OpenConnections;
			Assert.True(_controller.Reconnect());
			Assert.True(_controller.IsConnected());
			// The device lowers its count only after its read returns 0 on the old socket, so this
			// waits up to 50 × 20 ms = 1 s. The assert then requires the count to be no higher
			// than before, which shows Reconnect released the old connection instead of leaking
			// it.
			for (int i = 0; i < 50 && _device.OpenConnections > openConnections; i++)
			{
				Thread.Sleep(20);
			}
			Assert.InRange(_device.OpenConnections, 0, openConnections);
			_controller.Disconnect();
			Assert.False(_controller.IsConnected());
		}

		[Fact]
		public void EthernetReadAfterADroppedConnectionReconnectsAndAnswers()
		{
			// The read after this disconnect is expected to reconnect on its own and still return
			// the device's 31.5.
			_controller.Disconnect();
			Assert.Equal(_device.Temperature, _controller.ReadTemperature());
			Assert.True(_controller.IsConnected());
		}

		[Fact]
		public void SerialPortThroughPseudoTerminalAssignsTheLens()
		{
			string link = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ttyGS0");
			using Process socat = Process.Start("socat", $"pty,raw,echo=0,link={link} tcp:127.0.0.1:{LensControllerDevice.Port}");
			try
			{
				// Waits up to 50 × 100 ms = 5 s for socat to create the link before the port is
				// opened.
				for (int i = 0; i < 50 && !File.Exists(link); i++)
				{
					Thread.Sleep(100);
				}
				GardasoftDriverDeviceController serial = new GardasoftDriverDeviceController(Electronics, false);
				Assert.True(serial.Connect(new DevicePort(link)));
				serial.AssignProducts();
				serial.Disconnect();

				// ProductTypesList is read after Disconnect, so the assigned product must outlive
				// the connection.
				ProductProperties product = Assert.Single(serial.ProductTypesList);
				Assert.Equal((Lens, DeviceFixture.SerialNumber), (product.Type.Type, product.SerialNumber));
			}
			finally
			{
				socat.Kill();
			}
		}

		[Fact]
		public void AssignsTheCategorizedLensAndLabelsUnknownAndShortSerialNumbers()
		{
			_controller.AssignProducts();
			ProductProperties product = Assert.Single(_controller.ProductTypesList);
			Assert.Equal((Lens, DeviceFixture.SerialNumber), (product.Type.Type, product.SerialNumber));
			// Product properties come back as the type, then the serial number.
			Assert.Equal(new[] { Lens, DeviceFixture.SerialNumber }, _controller.GetProductProperties(product).Select(property => property.Property));

			try
			{
				// ZZ matches no lens code, so the type falls back to the unknown label.
				_device.SerialNumber = "ZZ000001";
				_controller.AssignProducts();
				Assert.Equal("Unknown lens (Gardasoft)", Assert.Single(_controller.ProductTypesList).Type.Type);
				// A four-character serial number is expected to be reported as INVALIDSN.
				_device.SerialNumber = "BT16";
				Assert.Equal("INVALIDSN", _controller.GetLensSerialNumber());
			}
			finally
			{
				_device.SerialNumber = DeviceFixture.SerialNumber;
			}
		}

		[Fact]
		public void LensModelIsTheModelNotTheSerialNumber()
		{
			string model = _controller.GetLensModel();
			Assert.Contains(_device.Model, model);
			// Guards against the model read returning the LNSER answer instead of LNMDL.
			Assert.DoesNotContain(DeviceFixture.SerialNumber, model);
		}

		[Fact]
		public void ElectronicPropertiesComeFromTheConstructorAndTheFirmwareFromTheDevice()
		{
			IProperty[] properties = _controller.GetElectronicProperties();
			Assert.Equal(new[] { "Lens controller", "SNAB1234", _device.FirmwareVersion }, properties.Select(property => property.Property));
			// The firmware version from VR is the third property, under id 13.
			Assert.Equal(13, properties[2].Id);
		}

		[Fact]
		public void FocalPowerRangeAndWrittenValuesAreRead()
		{
			// -2 and 3 are the device's values after the constructor's clear.
			Assert.Equal(-2, _controller.ReadMinimumFocalPower());
			Assert.Equal(3, _controller.ReadMaximumFocalPower());
			_controller.WriteFocalPowerContinuousMode(1.25f);
			Assert.Equal(1.25f, _controller.ReadActualFocalPower());
			_controller.WriteFocalPowerNoResponseContinuousMode(-0.5f);
			Assert.Equal(-0.5f, _controller.ReadActualFocalPower());

			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				// The device splits commands at commas. A value written as "1,5" under this
				// culture would therefore arrive as two fields and read back as something other
				// than 1.5.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				_controller.WriteFocalPowerContinuousMode(1.5f);
				Assert.Equal(1.5f, _controller.ReadActualFocalPower());
			}
			finally
			{
				// CurrentCulture belongs to the thread, and xUnit reuses threads, so it is
				// restored.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void SwitchedModeFocalPowersAndTriggerSenseFlagAreRead()
		{
			_controller.WriteActiveIdleFocalPowerSwitchedMode(2.5f, -1);
			Assert.Equal(2.5f, _controller.ReadActiveFocalPower());
			Assert.Equal(-1, _controller.ReadIdleFocalPower());
			// Both values are written in turn, so a flag stuck at either one fails.
			_controller.WriteTriggerSenseFlag(false);
			Assert.False(_controller.ReadTriggerSenseFlag());
			_controller.WriteTriggerSenseFlag(true);
			Assert.True(_controller.ReadTriggerSenseFlag());
		}

		[Fact]
		public void ConfigurationIsReadSavedAndCleared()
		{
			_controller.WriteWaveformParameters(ETalvedexDriverMode.SineWaveContinuous, 200);
			Assert.Equal(ETalvedexDriverMode.SineWaveContinuous, _controller.ReaDriverMode());
			// The arguments appear in the status line as CN0, CX200, MN-1 and MX2. PD200 in the
			// next line comes from the waveform call above, and SC0 from its missing step count.
			_controller.SetNoEepromConfiguration(0, 200, -1, 2);
			Assert.Equal((-1f, 2f), (_controller.ReadMinimumFocalPower(), _controller.ReadMaximumFocalPower()));
			Assert.Equal(new[] { "MD12,AF0,IF0,FL0", "LP0,MN-1,MX2,CN0,CX200", "PD200,SC0", "PS0", "AP0" }, _controller.ReadConfiguration());

			// AW copies the live settings to the saved copy, and CL resets only the live ones, so
			// MX reads 3. Restart copies the saved MX 2 back. The saved copy stays on the shared
			// device after this test.
			_controller.SaveConfigurationToMemory();
			_controller.ClearConfiguration();
			Assert.Equal(ETalvedexDriverMode.ContinuousMode, _controller.ReaDriverMode());
			Assert.Equal(3, _controller.ReadMaximumFocalPower());
			_device.Restart();
			Assert.Equal(2, _controller.ReadMaximumFocalPower());
		}

		[Fact]
		public void TemperatureIsRead()
		{
			Assert.Equal(_device.Temperature, _controller.ReadTemperature());
		}

		[Fact]
		public void WaveformsAndProgrammableStepsAreWrittenWithinTheirRanges()
		{
			_controller.WriteWaveformRange(2, -1);
			Assert.Equal((2f, -1f), (_controller.ReadActiveFocalPower(), _controller.ReadIdleFocalPower()));
			_controller.WriteWaveformParameters(ETalvedexDriverMode.StaircaseWaveContinuous, 500, 5);
			_controller.SetProgrammableStepCount(2);
			_controller.SetProgrammableStep(0, 1.5f, 10);
			_controller.SetProgrammableStep(1, -0.5f, 20);
			string[] configuration = _controller.ReadConfiguration();
			// Steps are stored as focal power/second value in the order given, after the count.
			Assert.Equal(("PD500,SC5", "PS2,S0:1.5/10,S1:-0.5/20"), (configuration[2], configuration[3]));

			Assert.Throws<ArgumentOutOfRangeException>(() => _controller.WriteWaveformParameters(ETalvedexDriverMode.AnalogMode, 500));
			Assert.Throws<ArgumentOutOfRangeException>(() => _controller.WriteWaveformParameters(ETalvedexDriverMode.Unknown, 500));
			Assert.Throws<ArgumentOutOfRangeException>(() => _controller.WriteWaveformParameters(ETalvedexDriverMode.StaircaseWaveOncePerTrigger, 500));
			// Only 21 and -1 are checked as out of range and 2 as in range. The exact bounds are
			// not pinned down.
			Assert.Throws<ArgumentOutOfRangeException>(() => _controller.SetProgrammableStepCount(21));
			Assert.Throws<ArgumentOutOfRangeException>(() => _controller.SetProgrammableStepCount(-1));
		}

		[Fact]
		public void AnalogModePointsAndInputVoltage()
		{
			_controller.SetAnalogMode();
			Assert.Equal(ETalvedexDriverMode.AnalogMode, _controller.ReaDriverMode());
			_controller.SetAnalogNumberOfPoints(2);
			_controller.SetAnalogPoint(0, 0.5f, -1);
			_controller.SetAnalogPoint(1, 4.5f, 2);
			// The device keeps a point as voltage/focal power, so P0:0.5/-1 passes only if 0.5
			// goes out as the voltage and -1 as the focal power.
			Assert.Equal("AP2,P0:0.5/-1,P1:4.5/2", _controller.ReadConfiguration()[4]);
			_controller.TurnOffNonLinearAnalogTransition();
			// With the count at 0 the status line lists no points.
			Assert.Equal("AP0", _controller.ReadConfiguration()[4]);
			Assert.Equal(_device.AnalogInputVoltage, _controller.ReadActualAnalogInputVoltage());

			// Only 1 and 11 are checked as rejected, and 2 as accepted.
			Assert.Throws<ArgumentOutOfRangeException>(() => _controller.SetAnalogNumberOfPoints(1));
			Assert.Throws<ArgumentOutOfRangeException>(() => _controller.SetAnalogNumberOfPoints(11));
		}

		[Fact]
		public void LensEepromBytesAreWrittenAndLongReadsAreChunked()
		{
			_controller.SetEepromBytes(200, new byte[] { 7, 8, 9 });
			Assert.Equal(new byte[] { 7, 8, 9 }, _controller.GetEepromBytes(200, 3));
			// The device's EEPROM starts with byte i holding i, and the write at 200 leaves bytes
			// 0 to 99 alone, so this read must return 0 to 99 in order.
			Assert.Equal(_device.Eeprom.Take(100), _controller.GetEepromBytes(0, 100));
		}

		[Fact]
		public void DisconnectedLensIsReportedAndGivesNoProduct()
		{
			Assert.Empty(_controller.GetDeviceErrorsAndWarnings());
			try
			{
				// The device then answers LNCON with 0. A single DeviceIsDisconnected and an empty
				// product list are expected.
				_device.LensConnected = false;
				Assert.IsType<DeviceIsDisconnected>(Assert.Single(_controller.GetDeviceErrorsAndWarnings()));
				_controller.AssignProducts();
				Assert.Empty(_controller.ProductTypesList);
			}
			finally
			{
				_device.LensConnected = true;
			}
		}
	}
}
