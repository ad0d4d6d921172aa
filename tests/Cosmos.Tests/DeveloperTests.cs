/*
 * Attaches a simulated HID device set to image 2 with a given external flash JEDEC ID and checks
 * that the manager builds a LunaDevice for it. It then runs the "External Flash Verification"
 * diagnostic twice. The first run must name the chip, and the second run, with an unknown ID, must
 * throw.
 */
using System.IO;
using System.Linq;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class DeveloperTests
    {
        [Fact]
        public void RunsExternalFlashTestOnLunaInUeBridgeMode()
        {
            // Image 2 is the Luna's ueBridge (developer) image.
            var hid = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6012#9&5e&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0005.Hub_#0001") { Mode = 2, ExternalFlashJedec = 0xC22016 };
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            try
            {
                Assert.Equal("LunaDevice", device.GetType().Name);
                IDeveloperDiagnostics diagnostics = device.Developer.GetDiagnostics;
                Assert.NotNull(diagnostics);
                IDiagnosticsTest test = diagnostics.Tests.Single(t => t.Name == "External Flash Verification");
                var output = new StringWriter();
                test.Run(null, null, output);
                Assert.Contains("MX25L3233F", output.ToString());

                // An unknown chip fails the test.
                hid.ExternalFlashJedec = 0x123456;
                // The same test object runs again, so the changed ID reaches it only through the
                // simulated device.
                Assert.ThrowsAny<System.Exception>(() => test.Run(null, null, new StringWriter()));
            }
            finally
            {
                CosmosBus.Detach(device, hid);
            }
        }
    }
}
