/*
 * Device system identified by id 2 for configuration operations.
 */
using OptoProductModuleApi.Device;

namespace ZalvaNex.Device.Systems
{
	public class ConfigurationDeviceSystem : IDeviceSystem
	{
		public long Id => 2L;
	}
}
