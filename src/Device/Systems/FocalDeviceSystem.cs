/*
 * Device system identified by id 1 for focal control.
 */
using OptoProductModuleApi.Device;

namespace ZalvaNex.Device.Systems
{
	public class FocalDeviceSystem : IDeviceSystem
	{
		public long Id => 1L;
	}
}
