/*
 * Checks that a HID device on interface mi_00 under Luna's product id resolves to the Saga
 * plug-in. Its accelerometer diagnostics test passes with the default status and throws
 * IOException once the status is 0.
 */
using System.IO;
using System.Linq;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class SagaDeveloperTests
    {
        [Fact]
        public void RunsAccelerometerTestOnSaga()
        {
            // Saga shares Luna's PID; its first interface (&mi_00) is what sets it apart.
            var hid = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6012&mi_00#9&5f&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0006.Hub_#0001");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            try
            {
                Assert.Equal("SagaDevice", device.GetType().Name);
                IDiagnosticsTest test = device.Developer.GetDiagnostics.Tests.Single(t => t.Name == "Accelerometer Verification");
                test.Run(null, null, new StringWriter());

                // Only this field changes between the two runs, so a status of 0 alone makes the
                // diagnostics test fail.
                hid.AccelerometerStatus = 0;
                Assert.Throws<IOException>(() => test.Run(null, null, new StringWriter()));
            }
            finally
            {
                CosmosBus.Detach(device, hid);
            }
        }
    }
}
