/*
 * Checks the plug-in built for a simulated HID device whose product is Orbis. It covers the
 * resolved type, a setting written through a definition file, and firmware package validation
 * against the board string.
 */
using System.IO;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class OrbisPluginTests
    {
        /// <summary>
        /// Unlike the Luna helper, this one sets no Mode, and the tests treat the result as the
        /// application image.
        /// </summary>
        private static NautilusHidDevice Orbis(string instance) =>
            new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_6120#b&" + instance + @"&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#00" + instance + ".Hub_#0002") { Product = "Orbis", Board = "ORBIS-C2" };

        [Fact]
        public void WritesOrbisSettingInApplicationImage()
        {
            var hid = Orbis("21");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            string file = Path.GetTempFileName();
            try
            {
                Assert.Equal("OrbisDevice", device.GetType().Name);
                // Target key 0, collection key 6 and setting key 1 are the indices hid.ReadSetting
                // checks; 17 lies within 0 to 30.
                File.WriteAllText(file, @"<NEBULA>
  <SETTINGSDEFS device=""Orbis"" version=""1.0"">
    <TARGET id=""FILE"" key=""0"">
      <COLLECTION id=""STREAM"" key=""6"">
        <SETTING id=""VOLUME"" key=""1"" type=""uint8"" min=""0"" max=""30"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>");
                ISettings settings = device.Settings;
                Assert.True(settings.LoadDefinition(file, "Orbis"), settings.GetLastError());
                Assert.True(settings.WriteSetting("FILE.STREAM.VOLUME", "17"), settings.GetLastError());
                Assert.Equal(17, hid.ReadSetting(0, 6, 1));
            }
            finally
            {
                File.Delete(file);
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void ValidatesFirmwarePackageAgainstTheBoard()
        {
            var hid = Orbis("22");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            string package = Path.GetTempFileName();
            try
            {
                File.WriteAllText(package, @"<NEBULA>
  <PACKAGE name=""Orbis 4.1"" device=""Orbis"" vendor=""V"" version=""4.1.0"">
    <FIRMWARE hardware=""ORBIS-C2"" />
  </PACKAGE>
</NEBULA>");
                IFirmwareUpgrade upgrade = device.FirmwareUpgrade;
                Assert.True(upgrade.ValidateFirmware(package), upgrade.ErrorMessage());

                // The package lists no REQUIREMENT, so the board is the only thing that changes
                // between the two calls. ORBIS-D1 no longer matches the package's ORBIS-C2, and
                // validation fails.
                hid.Board = "ORBIS-D1";
                Assert.False(upgrade.ValidateFirmware(package));
            }
            finally
            {
                File.Delete(package);
                CosmosBus.Detach(device, hid);
            }
        }
    }
}
