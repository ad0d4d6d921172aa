using System;
using System.Linq;
using System.Threading;
using CosmosDevices;
using Galmeria.Cosmos;
using Win32Api;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class DeviceManagerTests
    {
        // The company filter key the device layer is given for the maker's own devices.
        private const string CompanyKey = "189b532efb4a";

        [Fact]
        public void DetectsLeylineDeviceAndLoadsItsPlugins()
        {
            var first = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6004#7&1a&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0001.Hub_#0001");
            var manager = CosmosDeviceManager.Instance;
            var arrived = new ManualResetEventSlim();
            var removed = new ManualResetEventSlim();
            manager.DeviceArrived += (_, e) => { if (e.Item != null) arrived.Set(); };
            manager.DeviceRemoved += (_, e) => removed.Set();
            try
            {
                Assert.True(manager.SetDeviceAcceptanceFilter(new ushort[] { 0x1A17 }, CompanyKey, null, null));
                // Attach waits until every earlier arrival listener (another test's programmer
                // manager opens and closes new devices) is done. Listing the attached devices
                // raises their arrival again, so the device is opened after that.
                ICosmosDevice device = CosmosBus.Attach(first, 0x1A17);
                Assert.Same(device, Assert.Single(manager.GetAttachedDevices()));
                device.Open();
                Assert.Equal("LeylineDevice", device.GetType().Name);
                Assert.NotNull(device.Fitting);
                Assert.NotNull(device.FirmwareUpgrade);
                Assert.True(device.GetDeviceMode(out EDeviceMode mode));
                Assert.Equal(EDeviceMode.Application, mode);

                arrived.Reset();
                var second = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6004#7&2b&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0002.Hub_#0001");
                DeviceBus.Plug(second);
                Assert.True(arrived.Wait(10000));
                Assert.Equal(2, manager.GetAttachedDevices().Count());

                DeviceBus.Unplug(second);
                Assert.True(removed.Wait(10000));
            }
            finally
            {
                manager.StopDetecting();
                manager.GetAttachedDevices().ToList().ForEach(d => d.Close());
                DeviceBus.Unplug(first);
            }
        }
    }
}
