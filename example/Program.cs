// The host's part: connects a lens controller, reads it, sets a focal power and disconnects.
// Usage: Example ADDRESS FOCALPOWER, with ADDRESS an IP address, a serial port name, or dev.
using System;
using System.Net;
using OptoProductModuleApi.Device;
using OptoProductModuleApi.Dtos;
using ZalvaNex.Device;
using ZalvaNex.Utils;

// Takes a lens controller's address and a focal power from the command line, connects over
// Ethernet or a serial port, prints what the controller reports, writes the focal power and
// disconnects. Whether Ethernet is used depends on the address: if it parses as an IP address,
// Ethernet is used, and otherwise the address is taken as a port name. AssignProducts runs before
// ProductTypesList is read, the same order the tests use.
string address = args.Length > 0 ? args[0] : "127.0.0.1";
// float.Parse follows the current culture and throws on text that is not a number, so "1.5" may
// fail where the decimal separator is a comma.
float focalPower = args.Length > 1 ? float.Parse(args[1]) : 1.5f;
// The flag is set before the controller is built, and "dev" is not an IP address, so it takes the
// DevicePort("dev") path.
TalvedexDriverSdkConstants.IsDevelopment = address == "dev";
bool isEthernet = IPAddress.TryParse(address, out _);

GardasoftDriverDeviceController controller = new GardasoftDriverDeviceController(new ElectronicProperties(new ElectronicType("Lens controller"), "SNAB1234"), isEthernet);
bool connected = isEthernet ? controller.Connect(new IpAddressPortPair(address, TalvedexDriverSdkConstants.EthernetConstants.EthernetPort)) : controller.Connect(new DevicePort(address));
Console.WriteLine($"Connected to {address}: {connected}");
if (!connected)
{
	// A failed connection exits with 1, and a full run exits with 0.
	return 1;
}

controller.AssignProducts();
foreach (ProductProperties product in controller.ProductTypesList)
{
	Console.WriteLine($"Product: {product.Type.Type}, serial number {product.SerialNumber}");
}
foreach (IProperty property in controller.GetElectronicProperties())
{
	Console.WriteLine($"Electronic property {property.Id}: {property.Property}");
}
Console.WriteLine($"Focal power range: {controller.ReadMinimumFocalPower()} to {controller.ReadMaximumFocalPower()}");
controller.WriteFocalPowerContinuousMode(focalPower);
Console.WriteLine($"Focal power written: {focalPower}, read back: {controller.ReadActualFocalPower()}");
Console.WriteLine($"Temperature: {controller.ReadTemperature()}");
Console.WriteLine("Configuration:");
foreach (string line in controller.ReadConfiguration())
{
	Console.WriteLine("  " + line);
}
controller.Disconnect();
Console.WriteLine("Disconnected");
return 0;
