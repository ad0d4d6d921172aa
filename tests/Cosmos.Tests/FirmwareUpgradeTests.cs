/*
 * Checks a complete Enlil firmware upgrade against a simulated HID device. A synthetic MCU image
 * and a package.xml naming it are written to a fresh temporary folder. The package is validated
 * and then programmed on a separate thread. The test waits for the success or failure event, then
 * checks the final progress, a device restart and that flash holds the image byte for byte.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    [Collection("DeviceBus")]
    public class FirmwareUpgradeTests
    {
        /// <summary>
        /// Builds a 64-byte header followed by the body: total length at offset 0, CRC at 4, load
        /// address at 8, name at 20, and the board name at 36, which must fit in the 28 bytes
        /// before the body.
        /// </summary>
        private static byte[] McuImage(string board, uint address, int bodyLength)
        {
            byte[] image = new byte[64 + bodyLength];
            BitConverter.GetBytes((uint)image.Length).CopyTo(image, 0);
            BitConverter.GetBytes(address).CopyTo(image, 8);
            image[16] = 1; // application
            image[17] = 2;
            image[18] = 3;
            Encoding.ASCII.GetBytes("ENLIL").CopyTo(image, 20);
            Encoding.ASCII.GetBytes(board).CopyTo(image, 36);
            for (int i = 64; i < image.Length; i++)
                image[i] = (byte)(i * 7);
            // The CRC covers everything from offset 8, so not the length or the CRC itself. With
            // bodyLength 1500 the image is 1564 bytes and the CRC covers 1556 of them. It is
            // written last, after every covered field is set.
            uint crc = new Crc32().Crc32_CheckSum(image[8..], (uint)(image.Length - 8));
            BitConverter.GetBytes(crc).CopyTo(image, 4);
            return image;
        }

        [Fact]
        public void UpgradesEnlilFirmwareFromPackage()
        {
            var hid = new NautilusHidDevice(@"\\?\hid#vid_1a17&pid_ffff#8&4d&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", "Port_#0004.Hub_#0001") { Board = "ENLIL-B2" };
            ICosmosDevice device = CosmosBus.Attach(hid, 0x1A17);
            string dir = Path.Combine(Path.GetTempPath(), "pkg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            byte[] image = McuImage("ENLIL-B2", 0x2000, 1500);
            // The package names its files relative to its folder.
            string imageFile = Path.Combine(dir, "app.bin");
            try
            {
                File.WriteAllBytes(imageFile, image);
                // The hardware and address attributes must match the device's Board and the
                // image's load address for validation to pass.
                File.WriteAllText(Path.Combine(dir, "package.xml"), @"<NEBULA>
  <PACKAGE name=""Enlil 1.2.3"" device=""Enlil"" vendor=""V"" version=""1.2.3"">
    <FIRMWARE hardware=""ENLIL-B2"">
      <IMAGE target=""MCU"" type=""APPLICATION"" version=""1.2.3"" file=""app.bin"" address=""0x2000"" />
    </FIRMWARE>
  </PACKAGE>
</NEBULA>");
                IFirmwareUpgrade upgrade = device.FirmwareUpgrade;
                Assert.NotNull(upgrade);
                Assert.True(upgrade.ValidateFirmware(Path.Combine(dir, "package.xml")), upgrade.ErrorMessage());

                var done = new ManualResetEventSlim();
                bool succeeded = false;
                upgrade.UploadSucceeded += (_, __) => { succeeded = true; done.Set(); };
                // Both outcomes release the wait, but only success sets succeeded.
                upgrade.UploadFailed += (_, __) => done.Set();
                // Starts at -1 so a run that reports no progress cannot pass the 100 check.
                int progress = -1;
                upgrade.ProgressChanged += (_, e) => progress = e.Percentage;
                // The upgrade runs on a BackgroundWorker: started on its own thread, off the test's
                // synchronization context.
                var starter = new Thread(() => upgrade.ProgramFirmware(Path.Combine(dir, "package.xml")));
                starter.Start();
                starter.Join();

                Assert.True(done.Wait(30000), "no outcome: " + upgrade.ErrorMessage());
                Assert.True(succeeded, upgrade.ErrorMessage());
                Assert.Equal(100, progress);
                Assert.True(hid.Restarts >= 1);
                // The simulator reads flash by 1 KiB block, so 0x2000 (8192) becomes block 8.
                Assert.Equal(image, hid.ReadFlashBytes(0x2000 / 1024, image.Length));
            }
            finally
            {
                File.Delete(imageFile);
                // Recursive delete also removes package.xml.
                Directory.Delete(dir, true);
                CosmosBus.Detach(device, hid);
            }
        }
    }
}
