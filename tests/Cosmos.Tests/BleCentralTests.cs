/*
 * Attaches a simulated BLE dongle through CosmosBus and drives the device's BLE master against it.
 * One test scans until an advertisement arrives, connects to the advertiser, then reads and writes
 * the single characteristic and checks that the dongle holds the written bytes. The other test
 * checks that scanning still reports advertisements after a pause and resume. Both detach in
 * finally so the shared bus is empty for the next test.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class BleCentralTests
    {
        [Fact]
        public async Task ScansConnectsAndReadsAndWritesACharacteristic()
        {
            var dongle = new CsrBleDongle(@"\\?\hid#vid_1a17&pid_6005#9&60&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0007.Hub_#0001");
            ICosmosDevice device = CosmosBus.Attach(dongle, 0x1A17);
            try
            {
                IBLEMaster2 master = device.BLEMaster2;
                // TrySetResult rather than SetResult, because advertisements keep arriving and
                // only the first is kept.
                var seen = new TaskCompletionSource<AdvertiseEventArgs>();
                master.AdvertiseInd += (_, e) => seen.TrySetResult(e);
                await master.StartScanningAsync(new ScanningParams { OwnAddress = BdAddrType.Public, ScanInterval = 16, ScanWindow = 16 });
                // WhenAny returns whichever task ends first, so a missing advertisement fails
                // after 5000 ms instead of hanging.
                Assert.Same(seen.Task, await Task.WhenAny(seen.Task, Task.Delay(5000)));
                await master.StopScanningAsync();

                IBLEConnection link = master.GetConnection(seen.Task.Result.currentAddress);
                await link.ConnectAsync(new ConnectionParams { ScanInterval = 16, ScanWindow = 16, ConnIntervalMin = 24, ConnIntervalMax = 40, SupervisionTimeout = 400, ConnectionAttemptTimeout = 20 });
                Assert.True(link.IsConnected);

                // Single fails unless there is exactly one primary service, and that service has
                // exactly one characteristic.
                IGattService service = (await link.Gatt.GetPrimaryServicesAsync()).Single();
                IGattCharacteristic characteristic = (await service.GetCharacteristicsAsync()).Single();
                Assert.Equal("Model", Encoding.ASCII.GetString(await characteristic.ReadAsync()));
                await characteristic.WriteAsync(Encoding.ASCII.GetBytes("Fit"));
                Assert.Equal("Fit", Encoding.ASCII.GetString(dongle.Value));
            }
            finally
            {
                CosmosBus.Detach(device, dongle);
            }
        }

        [Fact]
        public async Task ResumesScanningAfterPause()
        {
            var dongle = new CsrBleDongle(@"\\?\hid#vid_1a17&pid_6005#9&62&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0016.Hub_#0001");
            ICosmosDevice device = CosmosBus.Attach(dongle, 0x1A17);
            try
            {
                IBLEMaster2 master = device.BLEMaster2;
                await master.StartScanningAsync(new ScanningParams { OwnAddress = BdAddrType.Public, ScanInterval = 16, ScanWindow = 16 });
                await master.PauseScanning();
                await master.ResumeScanning();

                // Subscribing only after the resume means the wait passes only on an advertisement
                // delivered after the pause.
                var seen = new TaskCompletionSource<AdvertiseEventArgs>();
                master.AdvertiseInd += (_, e) => seen.TrySetResult(e);
                Assert.Same(seen.Task, await Task.WhenAny(seen.Task, Task.Delay(5000)));
                await master.StopScanningAsync();
            }
            finally
            {
                CosmosBus.Detach(device, dongle);
            }
        }
    }
}
