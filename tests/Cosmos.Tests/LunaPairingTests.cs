/*
 * Checks the Bluetooth pairing list of a simulated HID device in mode 1 through the plug-in's
 * IBluetooth. It lists the pairings, deletes one entry and clears all, and verifies each step
 * against the simulated device's PairedDevices list.
 */
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class LunaPairingTests
    {
        [Fact]
        public void ListsDeletesAndClearsLunaPairings()
        {
            var hid = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6012#9&6f&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0006.Hub_#0001") { Mode = 1 };
            hid.PairedDevices.AddRange(new[] { "00025B00A1B2", "00025B00C3D4" });
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            try
            {
                IBluetooth bluetooth = device.Bluetooth;
                Assert.NotNull(bluetooth);

                Assert.True(bluetooth.GetPairedDevices(out string devices));
                // The check is StartsWith, not Equal: the reply begins with PDL and the addresses
                // in stored order, joined by commas, and may carry more after them.
                Assert.StartsWith("PDL 00025B00A1B2,00025B00C3D4", devices);

                Assert.True(bluetooth.DeletePairedDevice("00025B00A1B2"));
                Assert.Equal(new[] { "00025B00C3D4" }, hid.PairedDevices);

                Assert.True(bluetooth.ClearPairings());
                Assert.Empty(hid.PairedDevices);
            }
            finally
            {
                CosmosBus.Detach(device, hid);
            }
        }
    }
}
