/*
 * Checks the plug-in for a simulated WinUSB device: its resolved type, application mode and
 * firmware version, and how its integrity report follows the running image.
 */
using System;
using CosmosDevices;
using Galmeria.Cosmos;

namespace Cosmos.Tests
{
    /// <summary>
    /// The streamer is a WinUSB device on the Cosmos device interface under the maker's vendor id.
    /// </summary>
    [Collection("DeviceBus")]
    public class Streamer1PluginTests
    {
        /// <summary>
        /// The instance string is also the port number; Version is what GetFirmwareVersion is
        /// expected to return as 2.4.1.
        /// </summary>
        private static NautilusWinUsbDevice Streamer(string instance) =>
            new NautilusWinUsbDevice(@"\\?\usb#vid_1a17&pid_6108&mi_00#c&" + instance + @"&0&0000#{228eaa66-a7d3-492f-a1e6-8c39f4d8ecf4}", "Port_#00" + instance + ".Hub_#0002") { Version = (2, 4, 1) };

        [Fact]
        public void ReadsStreamerApplicationVersion()
        {
            var usb = Streamer("31");
            ICosmosDevice device = CosmosBus.Attach(usb, 0x1A17);
            try
            {
                Assert.Equal("Streamer1Device", device.GetType().Name);
                Assert.True(device.GetDeviceMode(out EDeviceMode mode));
                Assert.Equal(EDeviceMode.Application, mode);
                Assert.True(device.GetFirmwareVersion(out Version version));
                Assert.Equal(new Version(2, 4, 1), version);
            }
            finally
            {
                CosmosBus.Detach(device, usb);
            }
        }

        [Fact]
        public void ReportsIntegrityByTheRunningImage()
        {
            var usb = Streamer("32");
            ICosmosDevice device = CosmosBus.Attach(usb, 0x1A17);
            try
            {
                IFirmwareUpgrade upgrade = device.FirmwareUpgrade;
                // Starting from Bad means the first assert passes only if the event actually
                // reports Good.
                DeviceIntegrity reported = DeviceIntegrity.Bad;
                upgrade.ReportDeviceIntegrity += (_, e) => reported = e.Item;
                upgrade.QueryDeviceIntegrity();
                Assert.Equal(DeviceIntegrity.Good, reported);

                // With Product set to Bootloader, the same query must now report Bad and overwrite
                // the earlier Good, so the product is checked again on each query.
                usb.Product = "Bootloader";
                upgrade.QueryDeviceIntegrity();
                Assert.Equal(DeviceIntegrity.Bad, reported);
            }
            finally
            {
                CosmosBus.Detach(device, usb);
            }
        }
    }
}
