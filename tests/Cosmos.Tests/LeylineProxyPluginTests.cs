using System.IO;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    /// <summary>
    /// The Leyline proxy in its service image is a CSR BlueCore in DFU mode on the CSR device
    /// interface; its settings are persistent-store keys written over BCCMD (336).
    /// </summary>
    [Collection("DeviceBus")]
    public class LeylineProxyPluginTests
    {
        [Fact]
        public void WritesAndReadsPersistentStoreSettingInServiceImage()
        {
            var csr = new CsrDfuDevice(@"\\?\usb#vid_1a17&pid_ffff#d&41&0&0000#{f12d3cf8-b11d-457e-8641-be2af2d6d204}", "Port_#0013.Hub_#0001");
            ICosmosDevice device = CosmosBus.Attach(csr, 0x1A17);
            string file = Path.GetTempFileName();
            try
            {
                Assert.Equal("LeylineProxyDevice", device.GetType().Name);
                Assert.True(device.GetDeviceMode(out EDeviceMode mode));
                Assert.Equal(EDeviceMode.Dfu, mode);
                File.WriteAllText(file, @"<NEBULA>
  <SETTINGSDEFS device=""LeylineProxy"" version=""1.0"">
    <TARGET id=""PS"" key=""0"">
      <COLLECTION id=""RADIO"" key=""0"">
        <SETTING id=""TXPOWER"" key=""599"" type=""uint16"" min=""0"" max=""1000"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>");
                ISettings settings = device.Settings;
                Assert.True(settings.LoadDefinition(file, "LeylineProxy"), settings.GetLastError());
                Assert.True(settings.WriteSetting("PS.RADIO.TXPOWER", "640"), settings.GetLastError());
                Assert.Equal(new ushort[] { 640 }, csr.PersistentStore[599]);

                csr.PersistentStore[599] = new ushort[] { 12 };
                Assert.True(settings.ReadSetting("PS.RADIO.TXPOWER", out string value), settings.GetLastError());
                Assert.Equal("12", value);
            }
            finally
            {
                File.Delete(file);
                CosmosBus.Detach(device, csr);
            }
        }
    }
}
