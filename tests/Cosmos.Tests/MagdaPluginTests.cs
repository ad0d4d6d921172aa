/*
 * Tests the plug-in chosen for a simulated HID device under vendor id 0x2E86 with product id
 * 0x1190. It checks the type the device resolves to, its run mode and firmware version, and a
 * setting written and read through a definition file. Each test attaches a fresh simulated device
 * and detaches it in finally.
 */
using System;
using System.IO;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    /// <summary>
    /// Magda speaks under the hearing-instrument maker's vendor id with a smart product id
    /// (version 1, product 3, company 1): 0x1190.
    /// </summary>
    [Collection("DeviceBus")]
    public class MagdaPluginTests
    {
        /// <summary>
        /// The instance string doubles as the port number, so "11" gives Port_#0011 and each test
        /// gets its own device path. Version is the firmware version the first test expects back as
        /// 3.2.1.
        /// </summary>
        private static NautilusHidDevice Magda(string instance) =>
            new NautilusHidDevice(@"\\?\hid#vid_2e86&pid_1190#a&" + instance + @"&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#00" + instance + ".Hub_#0002") { Version = (3, 2, 1) };

        [Fact]
        public void DetectsMagdaInRunImage()
        {
            var hid = Magda("11");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x2E86);
            try
            {
                Assert.Equal("MagdaDevice", device.GetType().Name);
                Assert.True(device.GetDeviceMode(out EDeviceMode mode));
                Assert.Equal(EDeviceMode.Run, mode);
                Assert.True(device.GetFirmwareVersion(out Version version));
                Assert.Equal(new Version(3, 2, 1), version);
            }
            finally
            {
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void WritesAndReadsMagdaSetting()
        {
            var hid = Magda("12");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x2E86);
            string file = Path.GetTempFileName();
            try
            {
                // The target, collection and setting keys 1, 4 and 2 are the three indices that
                // hid.ReadSetting and StoreSetting use below; 11 and 6 both lie within 0 to 15.
                File.WriteAllText(file, @"<NEBULA>
  <SETTINGSDEFS device=""Magda"" version=""1.0"">
    <TARGET id=""FILE"" key=""1"">
      <COLLECTION id=""VOLUME"" key=""4"">
        <SETTING id=""LEVEL"" key=""2"" type=""uint8"" min=""0"" max=""15"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>");
                ISettings settings = device.Settings;
                Assert.True(settings.LoadDefinition(file, "Magda"), settings.GetLastError());
                Assert.True(settings.WriteSetting("FILE.VOLUME.LEVEL", "11"), settings.GetLastError());
                Assert.Equal(11, hid.ReadSetting(1, 4, 2));
                hid.StoreSetting(1, 4, 2, 6);
                Assert.True(settings.ReadSetting("FILE.VOLUME.LEVEL", out string value), settings.GetLastError());
                Assert.Equal("6", value);
            }
            finally
            {
                File.Delete(file);
                CosmosBus.Detach(device, hid);
            }
        }
    }
}
