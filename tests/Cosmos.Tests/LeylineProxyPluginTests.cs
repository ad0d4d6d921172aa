/*
 * Exercises the plug-in that a simulated CSR DFU device is attached as under vendor id 0x1A17. It
 * covers the plug-in's type and mode, persistent-store settings written and read through a
 * definition file, its integrity report, and a full firmware upgrade. Each test builds a
 * CsrDfuDevice, sometimes seeds its PersistentStore first, attaches it through CosmosBus, and then
 * inspects the simulated device's fields to see what the plug-in actually sent. Temporary files
 * are removed and the devices detached or unplugged in finally blocks. The two upgrade tests share
 * one helper and differ only in the DFU attributes their device reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CosmosDevices;
using Win32Api;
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
                // The test holds only an ICosmosDevice, so the type name is how it checks which
                // plug-in Attach built.
                Assert.Equal("LeylineProxyDevice", device.GetType().Name);
                Assert.True(device.GetDeviceMode(out EDeviceMode mode));
                Assert.Equal(EDeviceMode.Dfu, mode);
                // The SETTING key 599 is the persistent-store key the asserts below index, and the
                // 640 written later lies inside the declared range 0 to 1000.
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
                // A uint16 setting lands in the store as a one-word array, so the expected value
                // is { 640 } rather than a scalar.
                Assert.Equal(new ushort[] { 640 }, csr.PersistentStore[599]);

                // The store is changed directly on the simulated device and then read again, so
                // ReadSetting must fetch from the device rather than return the 640 just written.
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
        [Fact]
        public void WritesFirmwareDependentSettingsOnlyToKeysTheDeviceHas()
        {
            var csr = new CsrDfuDevice(@"\\?\usb#vid_1a17&pid_ffff#d&45&0&0000#{f12d3cf8-b11d-457e-8641-be2af2d6d204}", "Port_#0017.Hub_#0001");
            // Key 599 exists before Attach and key 600 never does; the FwDependant condition is
            // tested against that difference.
            csr.PersistentStore[599] = new ushort[] { 12 };
            ICosmosDevice device = CosmosBus.Attach(csr, 0x1A17);
            string definition = Path.GetTempFileName(), file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(definition, @"<NEBULA>
  <SETTINGSDEFS device=""LeylineProxy"" version=""1.0"">
    <TARGET id=""PS"" key=""0"">
      <COLLECTION id=""RADIO"" key=""0"">
        <SETTING id=""TXPOWER"" key=""599"" type=""uint16"" min=""0"" max=""1000"" />
        <SETTING id=""RXGAIN"" key=""600"" type=""uint16"" min=""0"" max=""1000"" />
      </COLLECTION>
    </TARGET>
  </SETTINGSDEFS>
</NEBULA>");
                // Both settings carry condition FwDependant: the asserts expect TXPOWER to be
                // written because key 599 exists, and RXGAIN to be skipped, without failing the
                // whole file, because key 600 does not.
                File.WriteAllText(file, @"<NEBULA>
  <SETTINGS device=""LeylineProxy"" version=""1.0"">
    <TARGET id=""PS"">
      <COLLECTION id=""RADIO"">
        <SETTING id=""TXPOWER"" condition=""FwDependant"">640</SETTING>
        <SETTING id=""RXGAIN"" condition=""FwDependant"">7</SETTING>
      </COLLECTION>
    </TARGET>
  </SETTINGS>
</NEBULA>");
                ISettings settings = device.Settings;
                Assert.True(settings.LoadDefinition(definition, "LeylineProxy"), settings.GetLastError());
                Assert.True(settings.WriteSettingsFile(file), settings.GetLastError());
                Assert.Equal(new ushort[] { 640 }, csr.PersistentStore[599]);
                Assert.False(csr.PersistentStore.ContainsKey(600));
            }
            finally
            {
                File.Delete(definition);
                File.Delete(file);
                CosmosBus.Detach(device, csr);
            }
        }
        [Fact]
        public void ReportsTheServiceImageAsUnsafeToUpdate()
        {
            var csr = new CsrDfuDevice(@"\\?\usb#vid_1a17&pid_ffff#d&44&0&0000#{f12d3cf8-b11d-457e-8641-be2af2d6d204}", "Port_#0015.Hub_#0001");
            ICosmosDevice device = CosmosBus.Attach(csr, 0x1A17);
            try
            {
                DeviceIntegrity? integrity = null;
                // integrity is nullable, so a missing ReportDeviceIntegrity event leaves null and
                // fails the assert. Because the assert follows the call directly, the event is
                // expected during QueryDeviceIntegrity.
                device.FirmwareUpgrade.ReportDeviceIntegrity += (_, e) => integrity = e.Item;
                device.FirmwareUpgrade.QueryDeviceIntegrity();
                Assert.Equal(DeviceIntegrity.Integrety_Unsafe_To_Update, integrity);
            }
            finally
            {
                CosmosBus.Detach(device, csr);
            }
        }
        [Fact]
        public void UpgradesCsrFirmwareByDfuAndStartsTheApplicationImage()
        {
            var csr = new CsrDfuDevice(@"\\?\usb#vid_1a17&pid_ffff#d&42&0&0000#{f12d3cf8-b11d-457e-8641-be2af2d6d204}", "Port_#0014.Hub_#0001");
            // The application image uses the same location string as the DFU device; the helper
            // expects the device to be in Application mode after the upgrade.
            csr.ApplicationImage = new CsrBleDongle(@"\\?\hid#vid_1a17&pid_6005#d&43&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0014.Hub_#0001");
            UpgradesAndStartsTheApplicationImage(csr);
        }
        [Fact]
        public void UpgradesADeviceThatCanUploadButIsNotManifestationTolerant()
        {
            // Same flow as the previous test; only the DFU attributes reported by this device
            // differ.
            var csr = new UploadCapableCsrDfuDevice(@"\\?\usb#vid_1a17&pid_ffff#d&46&0&0000#{f12d3cf8-b11d-457e-8641-be2af2d6d204}", "Port_#0018.Hub_#0001");
            csr.ApplicationImage = new CsrBleDongle(@"\\?\hid#vid_1a17&pid_6005#d&47&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0018.Hub_#0001");
            UpgradesAndStartsTheApplicationImage(csr);
        }

        /// <summary>Its DFU functional descriptor also offers upload (bmAttributes 0x03).</summary>
        private class UploadCapableCsrDfuDevice : CsrDfuDevice
        {
            public UploadCapableCsrDfuDevice(string devicePath, string location) : base(devicePath, location)
            {
            }

            /// <summary>
            /// Only one reply is altered; every other control code returns the base class's reply
            /// unchanged.
            /// </summary>
            protected override byte[] OnIoControl(uint controlCode, byte[] input)
            {
                byte[] reply = base.OnIoControl(controlCode, input);
                // The code is built with the Windows CTL_CODE layout: device type 0x22 shifted
                // left by 16, function 0x801 shifted left by 2, method and access 0, giving
                // 0x222004. In DFU attribute bits, 0x03 allows download and upload and leaves the
                // manifestation-tolerant bit clear.
                if (controlCode == ((0x22u << 16) | (0x801u << 2)))
                    reply[20] = 0x03;
                return reply;
            }
        }

        /// <summary>
        /// Both upgrade tests use this helper. It seeds key 0x0001, attaches the device, writes a
        /// one-image package into a fresh temp folder and programs it. It then checks the firmware
        /// bytes, store key 0x03C9 and the final mode. Cleanup unplugs csr.ApplicationImage, which
        /// both callers set.
        /// </summary>
        private static void UpgradesAndStartsTheApplicationImage(CsrDfuDevice csr)
        {
            // The store is seeded before Attach, so it already holds key 0x0001 when the plug-in
            // first sees the device.
            csr.PersistentStore[0x0001] = new ushort[] { 0x0002, 0x5B01 };
            ICosmosDevice device = CosmosBus.Attach(csr, 0x1A17);
            // A GUID-named folder keeps runs from colliding on fw.dfu and package.xml.
            string dir = Path.Combine(Path.GetTempPath(), "dfu" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // A DFU file: the image, then the 16-byte suffix (device, product, vendor, bcdDFU,
                // "UFD", length 16, CRC over all before it).
                byte[] body = Enumerable.Range(0, 700).Select(i => (byte)(i * 13)).ToArray();
                // 716 bytes: the 700-byte image plus the 16-byte suffix.
                byte[] file = new byte[body.Length + 16];
                body.CopyTo(file, 0);
                // These twelve bytes fill the suffix in the order the comment above lists,
                // little-endian (vendor 0x1A17 as 0x17, 0x1A), and end with the length 16; the
                // last four bytes stay free for the CRC.
                new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x17, 0x1A, 0x10, 0x01, 0x55, 0x46, 0x44, 16 }.CopyTo(file, body.Length);
                // The CRC covers the first 712 bytes, everything except its own four, and is
                // stored in BitConverter's byte order.
                BitConverter.GetBytes(new Crc32().Crc32_CheckSumCsrStyle(file, (uint)file.Length - 4)).CopyTo(file, file.Length - 4);
                File.WriteAllBytes(Path.Combine(dir, "fw.dfu"), file);
                File.WriteAllText(Path.Combine(dir, "package.xml"), @"<NEBULA>
  <PACKAGE name=""LeylineProxy 2.2"" device=""LeylineProxy"" vendor=""V"" version=""2.2.0"">
    <FIRMWARE hardware="""">
      <IMAGE target=""CSR"" type=""APPLICATION"" version=""2.2.0"" file=""fw.dfu"" address=""0x0"" />
    </FIRMWARE>
  </PACKAGE>
</NEBULA>");
                IFirmwareUpgrade upgrade = device.FirmwareUpgrade;
                var done = new ManualResetEventSlim();
                bool succeeded = false;
                upgrade.UploadSucceeded += (_, __) => { succeeded = true; done.Set(); };
                // A failure also releases the wait but leaves succeeded false, so the next asserts
                // report ErrorMessage instead of timing out.
                upgrade.UploadFailed += (_, __) => done.Set();
                // ProgramFirmware runs on its own thread, which is joined. The outcome is still
                // awaited afterwards for up to 90 seconds, so the test does not rely on the
                // upgrade having finished when the call returns.
                var starter = new Thread(() => upgrade.ProgramFirmware(Path.Combine(dir, "package.xml")));
                starter.Start();
                starter.Join();

                Assert.True(done.Wait(90000), "no outcome: " + upgrade.ErrorMessage());
                Assert.True(succeeded, upgrade.ErrorMessage());
                // The stored firmware must equal the 700-byte image alone, so the DFU suffix has
                // to be stripped before download.
                Assert.Equal(body, csr.Firmware);
                Assert.Equal(new ushort[] { 1 }, csr.PersistentStore[0x03C9]);
                Assert.True(device.GetDeviceMode(out EDeviceMode mode));
                Assert.Equal(EDeviceMode.Application, mode);
            }
            finally
            {
                // Cleanup closes the plug-in device, then unplugs both simulated devices by hand
                // rather than calling CosmosBus.Detach.
                Directory.Delete(dir, true);
                device.Close();
                DeviceBus.Unplug(csr.ApplicationImage);
                DeviceBus.Unplug(csr);
            }
        }
    }
}
