// Stand-in for the host program's API (OptoProductModuleApi.Dtos): the values a device plug-in
// hands the host, with only the members the library calls.
namespace OptoProductModuleApi.Dtos
{
	public enum EDeviceErrorType
	{
		Error, Warning
	}

	public interface IDeviceErrorState
	{
		EDeviceErrorType ErrorType { get; }
		int Code { get; }
	}

	public interface IProperty
	{
		int Id { get; }
		string Property { get; }
	}

	public class ProductType
	{
		public ProductType(string type)
		{
			Type = type;
		}

		public string Type { get; }
	}

	public class ProductProperties
	{
		public ProductProperties(ProductType type, string serialNumber)
		{
			Type = type;
			SerialNumber = serialNumber;
		}

		public ProductType Type { get; }
		public string SerialNumber { get; }
	}

	public class ElectronicType
	{
		public ElectronicType(string type)
		{
			Type = type;
		}

		public string Type { get; }
	}

	public class ElectronicProperties
	{
		public ElectronicProperties(ElectronicType type, string serialNumber)
		{
			Type = type;
			SerialNumber = serialNumber;
		}

		public ElectronicType Type { get; }
		public string SerialNumber { get; }
	}
}
