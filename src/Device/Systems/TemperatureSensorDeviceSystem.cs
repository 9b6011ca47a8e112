/*
 * Device system identified by id 3 for temperature sensing.
 */
using OptoProductModuleApi.Device;

namespace ZalvaNex.Device.Systems
{
	public class TemperatureSensorDeviceSystem : IDeviceSystem
	{
		public long Id => 3L;
	}
}
