/*
 * Round-trips settings between the Settings API and a simulated HID device through definition
 * files: a plain uint8, a signed 32-bit value and a four-word CSR_STRING. A last test checks that
 * SettingsDefinitionFile keeps a setting's encoding for two selected versions. Device tests attach
 * under product id ffff and detach in finally; the last test needs no device.
 */
using System.IO;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class SettingsTests
    {
        /// <summary>
        /// Target key 0, collection key 3 and setting key 7 are the three indices hid.ReadSetting
        /// and StoreSetting take in the first test; 12 and 9 lie within 0 to 20.
        /// </summary>
        private const string Definition = @"<NEBULA>
  <SETTINGSDEFS device=""Enlil"" version=""2.0"">
    <TARGET id=""FILE"" key=""0"">
      <COLLECTION id=""AUDIO"" key=""3"">
        <SETTING id=""VOLUME"" key=""7"" type=""uint8"" min=""0"" max=""20"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>";

        [Fact]
        public void WritesAndReadsSettingThroughDefinitionFile()
        {
            var hid = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_ffff#8&3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0003.Hub_#0001");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, Definition);
                ISettings settings = device.Settings;
                Assert.NotNull(settings);
                Assert.True(settings.LoadDefinition(file, "Enlil"), settings.GetLastError());

                Assert.True(settings.WriteSetting("FILE.AUDIO.VOLUME", "12"), settings.GetLastError());
                Assert.Equal(12, hid.ReadSetting(0, 3, 7));

                // The value is written directly on the simulated device, so the following read
                // proves it comes from the device and not from the earlier write.
                hid.StoreSetting(0, 3, 7, 9);
                Assert.True(settings.ReadSetting("FILE.AUDIO.VOLUME", out string value), settings.GetLastError());
                Assert.Equal("9", value);
            }
            finally
            {
                File.Delete(file);
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void ReadsNegative32BitSettingAndWritesCsrStringSetting()
        {
            var hid = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_ffff#8&3d&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0009.Hub_#0001");
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, @"<NEBULA>
  <SETTINGSDEFS device=""Enlil"" version=""2.0"">
    <TARGET id=""FILE"" key=""0"">
      <COLLECTION id=""AUDIO"" key=""3"">
        <SETTING id=""OFFSET"" key=""8"" type=""sint32"" min=""-1000"" max=""1000"" />
        <SETTING id=""NAME"" key=""9"" type=""uint16"" min=""0"" max=""65535"" count=""4"" encoding=""CSR_STRING"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>");
                ISettings settings = device.Settings;
                Assert.True(settings.LoadDefinition(file, "Enlil"), settings.GetLastError());

                // -5 stored on the device must come back as "-5", so the sint32 type is read with
                // its sign rather than as a large unsigned number.
                hid.StoreSetting(0, 3, 8, -5);
                Assert.True(settings.ReadSetting("FILE.AUDIO.OFFSET", out string offset), settings.GetLastError());
                Assert.Equal("-5", offset);

                // "Fit" is written as text into the four uint16 words and read back equal, so the
                // CSR_STRING encoding applies in both directions.
                Assert.True(settings.WriteSetting("FILE.AUDIO.NAME", "Fit"), settings.GetLastError());
                Assert.True(settings.ReadSetting("FILE.AUDIO.NAME", out string name), settings.GetLastError());
                Assert.Equal("Fit", name);
            }
            finally
            {
                File.Delete(file);
                CosmosBus.Detach(device, hid);
            }
        }

        [Fact]
        public void KeepsEncodingForNewerOrLabelledSelectedVersion()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, @"<NEBULA>
  <SETTINGSDEFS device=""Enlil"" version=""2.0"">
    <TARGET id=""FILE"" key=""0"">
      <COLLECTION id=""AUDIO"" key=""3"">
        <SETTING id=""NAME"" key=""9"" type=""uint16"" min=""0"" max=""65535"" count=""4"" encoding=""CSR_STRING"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>");
                // 2.0 equals the file's version and 2.0-rc1 adds a label; both must keep the
                // CSR_STRING encoding.
                foreach (string version in new[] { "2.0", "2.0-rc1" })
                {
                    // Each version gets a new SettingsDefinitionFile, given its version before the
                    // file is loaded.
                    var definition = new SettingsDefinitionFile();
                    definition.SetVersion(version);
                    Assert.True(definition.LoadSettingsDefFile(file));
                    Assert.Equal("CSR_STRING", definition.GetSettingsMap().GetSetting("FILE.AUDIO.NAME").GetEncoding());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
