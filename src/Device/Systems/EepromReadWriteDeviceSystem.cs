/*
 * Device system identified by id 4 for EEPROM access.
 */
using OptoProductModuleApi.Device;

namespace ZalvaNex.Device.Systems
{
	public class EepromReadWriteDeviceSystem : IDeviceSystem
	{
		public long Id => 4L;
	}
}
