using System.Linq;
using System.Threading;
using CosmosDevices;
using Galmeria.Cosmos;
using Win32Api;

namespace Cosmos.Tests
{
    /// <summary>
    /// The device manager is a process-wide singleton on one virtual bus, so the tests that use
    /// it run one after the other.
    /// </summary>
    [CollectionDefinition("DeviceBus")]
    public class DeviceBusCollection
    {
    }

    internal static class CosmosBus
    {
        // The company filter key the device layer is given for the maker's own devices.
        internal const string CompanyKey = "189b532efb4a";

        /// <summary>
        /// Plugs the device, makes sure detection runs and returns the manager's device object
        /// for it, opened.
        /// </summary>
        internal static ICosmosDevice Attach(Win32Api.VirtualDevice device, ushort vendor)
        {
            var manager = CosmosDeviceManager.Instance;
            manager.SetDeviceAcceptanceFilter(new ushort[] { vendor }, CompanyKey, null, null);
            // The manager's message pump is a BackgroundWorker; started on its own thread it stays
            // off the test's synchronization context.
            var starter = new Thread(manager.StartDetecting);
            starter.Start();
            starter.Join();
            // Handlers run in subscription order, so this one runs after every listener that was
            // there before (such as the programmer manager, which opens and closes new devices).
            ICosmosDevice found = null;
            var arrived = new ManualResetEventSlim();
            System.EventHandler<EventArgs<ICosmosDevice>> handler = (_, e) =>
            {
                if (e.Item.GetDevicePath(out string p) && p == device.DevicePath)
                {
                    found = e.Item;
                    arrived.Set();
                }
            };
            manager.DeviceArrived += handler;
            try
            {
                DeviceBus.Plug(device);
                Assert.True(arrived.Wait(10000));
            }
            finally
            {
                manager.DeviceArrived -= handler;
            }
            found.Open();
            return found;
        }

        internal static void Detach(ICosmosDevice cosmosDevice, Win32Api.VirtualDevice device)
        {
            cosmosDevice.Close();
            DeviceBus.Unplug(device);
        }
    }
}
