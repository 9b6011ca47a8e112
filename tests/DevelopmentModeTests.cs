/*
 * Builds controllers in development mode and checks that a dummy serial connection yields a single
 * lens with serial number LENS1234 and a focal power range of 10 to 20. It also checks that an
 * Ethernet connection is reported as connected.
 */
using GeneralModuleCore.Services;
using OptoProductModuleApi.Dtos;
using Xunit;
using ZalvaNex.Device;
using ZalvaNex.Services;
using ZalvaNex.Utils;

// The development flag is global, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvaNex.Tests
{
	public class DevelopmentModeTests
	{
		private static GardasoftDriverDeviceController CreateDevelopmentController()
		{
			// The flag is on only while the constructor runs, and the finally block turns it off
			// even if the constructor throws, so no other test sees it left on.
			TalvedexDriverSdkConstants.IsDevelopment = true;
			try
			{
				return new GardasoftDriverDeviceController(new ElectronicProperties(new ElectronicType("Lens controller"), "SNAB1234"), true);
			}
			finally
			{
				TalvedexDriverSdkConstants.IsDevelopment = false;
			}
		}

		[Fact]
		public void ConnectsAssignsTheDummyLensAndReadsItsRange()
		{
			GardasoftDriverDeviceController controller = CreateDevelopmentController();

			Assert.True(controller.Connect(new OptoProductModuleApi.Device.DevicePort("dummy")));
			controller.AssignProducts();

			ProductProperties product = Assert.Single(controller.ProductTypesList);
			Assert.Equal("LENS1234", product.SerialNumber);
			// The expected type comes from the same categorization service applied to LENS1234, so
			// the test does not hard-code a lens category.
			Assert.Equal(((ILensCategorizationService)new GardasoftLensCategorizationService()).CategorizeLens("LENS1234"), product.Type.Type);
			Assert.Equal(10, controller.ReadMinimumFocalPower());
			Assert.Equal(20, controller.ReadMaximumFocalPower());
		}

		[Fact]
		public void EthernetConnectIsReportedAsConnected()
		{
			GardasoftDriverDeviceController controller = CreateDevelopmentController();

			// This controller was built with Ethernet selected, so it is given an IP address and
			// port pair rather than a DevicePort.
			Assert.True(controller.Connect(new OptoProductModuleApi.Device.IpAddressPortPair("127.0.0.1", TalvedexDriverSdkConstants.EthernetConstants.EthernetPort)));
			Assert.True(controller.IsConnected());
		}
	}
}
