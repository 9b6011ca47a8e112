/*
 * Exposes the base Gardasoft driver's locked send methods through the general driver interface,
 * using explicit implementations that forward to the base. It also sends exceptions that the base
 * reports to this class's log4net logger at error level.
 */
using System;
using GeneralModuleCore.Device.Gardasoft;
using log4net;
using OptoProductModuleApi.Device;

namespace ZalvaNex.Device
{
	public class GardasoftDeviceDriver : AbstractGardasoftGeneralDriver, IGardasoftDeviceDriver
	{
		protected static readonly ILog Logger = LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		string IGardasoftGeneralDeviceDriver.SendCommandWithResponseLocked(string command)
		{
			return base.SendCommandWithResponseLocked(command);
		}

		void IGardasoftGeneralDeviceDriver.SendCommandWithNoResponseLocked(string command)
		{
			base.SendCommandWithNoResponseLocked(command);
		}

		protected override void LogException(Exception exception)
		{
			Logger.Error(exception);
		}
	}
}
