// Stand-in for the maker's shared driver library (GeneralModuleCore.Device.Properties): the
// properties a controller reports to the host, each a string under an id of its own.
using OptoProductModuleApi.Dtos;

namespace GeneralModuleCore.Device.Properties
{
	public abstract class AbstractStringProperty : IProperty
	{
		protected AbstractStringProperty(string property)
		{
			Property = property;
		}

		public abstract int Id { get; }
		public string Property { get; }
	}

	public class ProductTypeProperty : AbstractStringProperty
	{
		public ProductTypeProperty(string property) : base(property)
		{
		}

		public override int Id => 1;
	}

	public class ProductSerialNumberProperty : AbstractStringProperty
	{
		public ProductSerialNumberProperty(string property) : base(property)
		{
		}

		public override int Id => 2;
	}

	public class ElectronicTypeProperty : AbstractStringProperty
	{
		public ElectronicTypeProperty(string property) : base(property)
		{
		}

		public override int Id => 10;
	}

	public class ElectronicSerialNumberProperty : AbstractStringProperty
	{
		public ElectronicSerialNumberProperty(string property) : base(property)
		{
		}

		public override int Id => 11;
	}
}
