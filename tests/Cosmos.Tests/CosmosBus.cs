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
        internal static ICosmosDevice Attach(NautilusHidDevice device, ushort vendor)
        {
            var manager = CosmosDeviceManager.Instance;
            manager.SetDeviceAcceptanceFilter(new ushort[] { vendor }, CompanyKey, null, null);
            // The manager's message pump is a BackgroundWorker; started on its own thread it stays
            // off the test's synchronization context.
            var starter = new Thread(manager.StartDetecting);
            starter.Start();
            starter.Join();
            DeviceBus.Plug(device);
            ICosmosDevice found = null;
            for (int i = 0; i < 100 && found == null; i++)
            {
                found = manager.GetAttachedDevices().ToList().FirstOrDefault(d => d.GetDevicePath(out string p) && p == device.DevicePath);
                if (found == null)
                    Thread.Sleep(50);
            }
            Assert.NotNull(found);
            found.Open();
            return found;
        }

        internal static void Detach(ICosmosDevice cosmosDevice, NautilusHidDevice device)
        {
            cosmosDevice.Close();
            DeviceBus.Unplug(device);
        }
    }
}
