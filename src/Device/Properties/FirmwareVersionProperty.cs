/*
 * Property with fixed id 13 that carries an optional firmware-version string.
 */
using OptoProductModuleApi.Dtos;

namespace ZalvaNex.Device.Properties
{
	public class FirmwareVersionProperty : IProperty
	{
		public FirmwareVersionProperty(string property = null)
		{
			Property = property;
		}

		public int Id => 13;
		public string Property { get; }
	}
}
