/*
 * Plugs a simulated CSR BLE dongle into the bus and waits for the device manager's arrival event
 * for its path. It then finds the dongle through the wireless programmer manager's BLE detection
 * and connects its fitting service to the dongle's peripheral address.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CosmosDevices;
using Galmeria.Cosmos;
using Galmeria.Nebula.Programmer;
using Win32Api;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class ProgrammerBleTests
    {
        [Fact]
        public async Task DetectsBleDongleAndConnectsFittingLink()
        {
            var dongle = new CsrBleDongle(@"\\?\hid#vid_1a17&pid_6005#9&61&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0008.Hub_#0001");
            WirelessProgrammerManager manager = null;
            // The manager singleton is created on a separate, joined thread so that its startup
            // stays off the test's synchronization context.
            var starter = new Thread(() => manager = WirelessProgrammerManager.Instance);
            starter.Start();
            starter.Join();
            Assert.True(manager.SetDeviceAcceptanceFilter(new ushort[] { 0x1A17 }, CosmosBus.CompanyKey, null, null));
            var examined = new ManualResetEventSlim();
            // The handler is subscribed before Plug so the arrival cannot be missed; the path
            // check ignores devices that other tests put on the bus.
            System.EventHandler<EventArgs<ICosmosDevice>> arrived = (_, e) => { if (e.Item.GetDevicePath(out string p) && p == dongle.DevicePath) examined.Set(); };
            CosmosDeviceManager.Instance.DeviceArrived += arrived;
            DeviceBus.Plug(dongle);
            IBLEFittingDevice fitting = null;
            try
            {
                Assert.True(examined.Wait(10000));
                fitting = Assert.Single(manager.DetectConnectedBLEDevices(), d => d.CosmosDevice.GetDevicePath(out string p) && p == dongle.DevicePath);
                fitting.Open();
                IBLEFittingService service = fitting.GetFitting(fitting.GetConnection(new BdAddr(BdAddrType.Public, dongle.PeripheralAddress)));
                Assert.Equal(FittingServiceState.Disconnected, service.State);
                await service.ConnectAsync(3000, 4000);
                Assert.True(dongle.Connected);
                Assert.Equal(FittingServiceState.Connected, service.State);
            }
            finally
            {
                // The arrival handler is removed because CosmosDeviceManager.Instance outlives
                // this test.
                CosmosDeviceManager.Instance.DeviceArrived -= arrived;
                fitting?.Close();
                DeviceBus.Unplug(dongle);
            }
        }
    }
}
