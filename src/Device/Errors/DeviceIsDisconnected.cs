/*
 * Error state reported when the lens does not answer as connected.
 */
using OptoProductModuleApi.Dtos;

namespace ZalvaNex.Device.Errors
{
	public class DeviceIsDisconnected : IDeviceErrorState
	{
		public EDeviceErrorType ErrorType => EDeviceErrorType.Error;
		public int Code => 1;
	}
}
