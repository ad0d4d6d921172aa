using System.Linq;
using System.Threading;
using CosmosDevices;
using Galmeria.Cosmos;
using Galmeria.Nebula.Programmer;
using Win32Api;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class ProgrammerTests
    {
        [Fact]
        public void DetectsProgrammerAndConnectsToIt()
        {
            // The USB programmer keeps its serial number in setting 0/0/0.
            var hid = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6004#7&7a&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0007.Hub_#0001") { Product = "Nebula", ProtocolVersion = (1, 2, 11) };
            hid.StoreSetting(0, 0, 0, 4711);
            WirelessProgrammerManager manager = null;
            // The manager starts device detection (a BackgroundWorker): on its own thread it stays
            // off the test's synchronization context.
            var starter = new Thread(() => manager = WirelessProgrammerManager.Instance);
            starter.Start();
            starter.Join();
            Assert.True(manager.SetDeviceAcceptanceFilter(new ushort[] { 0x1A17 }, CosmosBus.CompanyKey, null, null));
            // Handlers run in subscription order: this one runs once the programmer manager has
            // looked at the arrived device (opened it, read its serial number and closed it).
            var examined = new ManualResetEventSlim();
            System.EventHandler<EventArgs<ICosmosDevice>> arrived = (_, e) => { if (e.Item.GetDevicePath(out string p) && p == hid.DevicePath) examined.Set(); };
            CosmosDeviceManager.Instance.DeviceArrived += arrived;
            DeviceBus.Plug(hid);
            try
            {
                Assert.True(examined.Wait(10000));
                IWirelessProgrammerDevice programmer = Assert.Single(manager.DetectConnectedDevices());
                programmer.Connect();
                Assert.True(hid.HostConnected);
                Assert.Equal("USB", programmer.GetTransportName());
                Assert.Equal("Nebula", programmer.ReadProductName());
                programmer.Disconnect();
                Assert.False(hid.HostConnected);
            }
            finally
            {
                CosmosDeviceManager.Instance.DeviceArrived -= arrived;
                DeviceBus.Unplug(hid);
            }
        }

        [Fact]
        public void ConnectWithoutAProgrammerReportsNoDeviceDetected()
        {
            // No device on the bus carries this serial, so the programmer is built without one.
            WirelessProgrammerDevice programmer = null;
            var starter = new Thread(() => programmer = new WirelessProgrammerDevice(8191));
            starter.Start();
            starter.Join();

            var e = Assert.Throws<ALRETRALinkException>(() => programmer.Connect());
            Assert.Equal(LinkExceptionCause.DeviceConnection, e.Cause);
            Assert.Equal("No device detected", e.Message);
        }
    }
}
