/*
 * Exercises the Luna plug-in on a simulated HID device. It clears BLE bondings through the Aurora
 * connection, identifies the CPLD, checks a firmware package against board and bootloader version,
 * and writes a setting. The mode byte given to the helper sets the image the device reports, 1 or
 * the service image 2, before it is attached.
 */
using System.IO;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    /// <summary>
    /// The shared Olympus parts (Aurora, CPLD, firmware upgrade, settings) as a Luna loads them from
    /// the plug-in folder; image 2 is the service image the firmware upgrade runs the Aurora in.
    /// </summary>
    [Collection("DeviceBus")]
    public class OlympusPluginTests
    {
        /// <summary>
        /// Product and Board are fixed to Luna and LUNA-B3; the package test's hardware attribute
        /// must match that board string.
        /// </summary>
        private static NautilusHidDevice Luna(string instance, byte mode) =>
            new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6012#9&" + instance + @"&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#00" + instance + ".Hub_#0002") { Mode = mode, Product = "Luna", Board = "LUNA-B3" };

        [Fact]
        public void ClearsBleBondingsInServiceMode()
        {
            var hid = Luna("71", 2);
            hid.BleBondings.Add("00025B00A1B2");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            try
            {
                Assert.Equal("LunaDevice", device.GetType().Name);
                // Bondings are cleared through the Aurora connection rather than device.Bluetooth,
                // and the assert checks the simulated device's own BleBondings list.
                Assert.True(device.Aurora.GetAuroraConnection.ClearPairings());
                Assert.Empty(hid.BleBondings);
            }
            finally
            {
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void IdentifiesCpld()
        {
            var hid = Luna("72", 1);
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            try
            {
                ((CosmosDevice)device).Cpld.Identify(out byte[] id, out byte address);
                Assert.Equal(hid.CpldIdCode, id);
                Assert.Equal(hid.CpldAddress, address);
            }
            finally
            {
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void ValidatesFirmwarePackageAgainstBoardAndBootloader()
        {
            var hid = Luna("73", 1);
            hid.BootloaderVersion = (1, 4, 0);
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            string package = Path.GetTempFileName();
            try
            {
                File.WriteAllText(package, @"<NEBULA>
  <PACKAGE name=""Luna 2.0"" device=""Luna"" vendor=""V"" version=""2.0.0"">
    <FIRMWARE hardware=""LUNA-B3"">
      <REQUIREMENT type=""VERSION_LOADER"">1.5.0</REQUIREMENT>
    </FIRMWARE>
  </PACKAGE>
</NEBULA>");
                IFirmwareUpgrade upgrade = device.FirmwareUpgrade;
                // The requirement is a minimum loader version. 1.4.0 fails with a message quoting
                // both versions, and the same package passes at exactly 1.5.0, so an equal version
                // is enough.
                Assert.False(upgrade.ValidateFirmware(package));
                Assert.Contains("1.4.0 < 1.5.0", upgrade.ErrorMessage());

                // The version is changed after attach and the next ValidateFirmware picks it up,
                // so the bootloader version is not taken from a value read before the first
                // validation.
                hid.BootloaderVersion = (1, 5, 0);
                Assert.True(upgrade.ValidateFirmware(package), upgrade.ErrorMessage());
            }
            finally
            {
                File.Delete(package);
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void WritesAndReadsSettingInMaintenanceMode()
        {
            var hid = Luna("74", 2);
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            string file = Path.GetTempFileName();
            try
            {
                // Mode 2 is the image this test calls maintenance mode. The definition's keys 0, 2
                // and 5 are the indices hid.ReadSetting checks, and 31 lies within 0 to 40.
                File.WriteAllText(file, @"<NEBULA>
  <SETTINGSDEFS device=""Luna"" version=""2.0"">
    <TARGET id=""FILE"" key=""0"">
      <COLLECTION id=""AUDIO"" key=""2"">
        <SETTING id=""GAIN"" key=""5"" type=""uint8"" min=""0"" max=""40"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>");
                ISettings settings = device.Settings;
                Assert.True(settings.LoadDefinition(file, "Luna"), settings.GetLastError());
                Assert.True(settings.WriteSetting("FILE.AUDIO.GAIN", "31"), settings.GetLastError());
                Assert.Equal(31, hid.ReadSetting(0, 2, 5));
            }
            finally
            {
                File.Delete(file);
                CosmosBus.Detach(device, hid);
            }
        }
    }
}
