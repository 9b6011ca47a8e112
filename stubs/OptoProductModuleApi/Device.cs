// Stand-in for the host program's API (OptoProductModuleApi.Device): the contracts the host
// gives a device plug-in, with only the members the library calls, and a plain port and address.
using OptoProductModuleApi.Dtos;

namespace OptoProductModuleApi.Device
{
	public interface IDeviceTransporter
	{
		bool Connect(IDevicePort port);
		void Disconnect();
		bool IsConnected();
		bool Reconnect();
	}

	/// <summary>
	/// What a device controller offers the host.
	/// </summary>
	public interface ISpecificDeviceController
	{
		bool Connect(IIpAddressPortPair ipPair);
		bool Connect(IDevicePort port);
		void Disconnect();
		bool IsConnected();
		bool Reconnect();
		ElectronicProperties ElectronicsType { get; }
		ProductProperties[] ProductTypesList { get; }
		void AssignProducts();
		IProperty[] GetElectronicProperties();
		IProperty[] GetProductProperties(ProductProperties product);
		IDeviceErrorState[] GetDeviceErrorsAndWarnings();
		void ResetErrorFlags();
		void CleanUpDevice();
	}

	public interface IDevicePort
	{
		string PortName { get; }
	}

	public interface IIpAddressPortPair
	{
		string IpAddress { get; }
		int Port { get; }
	}

	public interface IDeviceSystem
	{
		long Id { get; }
	}

	public class DevicePort : IDevicePort
	{
		public DevicePort(string portName)
		{
			PortName = portName;
		}

		public string PortName { get; }
	}

	public class IpAddressPortPair : IIpAddressPortPair
	{
		public IpAddressPortPair(string ipAddress, int port)
		{
			IpAddress = ipAddress;
			Port = port;
		}

		public string IpAddress { get; }
		public int Port { get; }
	}
}
