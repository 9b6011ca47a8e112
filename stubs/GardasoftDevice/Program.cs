// Stand-in for the lens controller hardware: starts it on 127.0.0.1:30313 until stopped.
// Usage: GardasoftDevice [--serial LENSSERIAL]
using System;
using System.Threading;

namespace GardasoftDevice
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int serialOption = Array.IndexOf(args, "--serial");
			LensControllerDevice device = new LensControllerDevice(serialOption >= 0 && serialOption + 1 < args.Length ? args[serialOption + 1] : "BT160001");
			device.Start();
			Console.WriteLine($"Lens controller stand-in on 127.0.0.1:{LensControllerDevice.Port}, lens serial number {device.SerialNumber}. Ctrl+C stops it.");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
