using System.Linq;
using System.Threading;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    /// <summary>
    /// Enlil's Aurora and OBLE master parts as the Enlil device loads them from the plug-in folder;
    /// image 1 is the developer (WS pad) image, 2 the service image.
    /// </summary>
    [Collection("DeviceBus")]
    public class EnlilPluginTests
    {
        private static NautilusHidDevice Enlil(string instance, byte mode) =>
            new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_ffff#8&" + instance + @"&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#00" + instance + ".Hub_#0002") { Mode = mode };

        [Fact]
        public void ReadsAuroraChipIdInServiceMode()
        {
            var hid = Enlil("81", 2);
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            try
            {
                Assert.Equal("EnlilDevice", device.GetType().Name);
                Assert.True(device.Aurora.GetAuroraSpi.SpiGetId(out byte[] id));
                Assert.Equal(hid.AuroraChipId, id.Take(4));
            }
            finally
            {
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void NewBroadcastKeyClearsBleBondingsWhenBackInTheDeveloperImage()
        {
            // The accessory first in its service image, then back at the same port in its developer
            // image under another device path: the manager hands back the same device object.
            var service = Enlil("82", 2);
            ICosmosDevice first = CosmosBus.Attach(service, 0x1A17);
            CosmosBus.Detach(first, service);
            var developer = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_ffff#8&83&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", service.Location) { Mode = 1 };
            developer.BleBondings.Add("00025B00A1B2");
            ICosmosDevice device = CosmosBus.Attach(developer, 0x1A17);
            try
            {
                Assert.Same(first, device);
                Assert.True(device.OBLEMaster.GenerateNewRandomBroadcastKey());
                // The request is sent without waiting for the device's answer.
                Assert.True(SpinWait.SpinUntil(() => developer.BleBondings.Count == 0, 5000));
            }
            finally
            {
                CosmosBus.Detach(device, developer);
            }
        }
    }
}
