using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CcsCapabilityService.StandIn;
using CosmosDevices;
using DryIoc;
using Galmeria.Cosmos;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Phoenix.RemoteAssistance.Tests;

/// <summary>
/// The firmware upgrade of a Cosmos accessory through the business logic as the start's composition joins it (565's
/// [Export]s, 292's registrations): 225's device firmware upgrade manager detects the accessory through 293's Cosmos
/// devices manager (324/004 on the virtual device bus, the accessory stand-in of tests/Cosmos.Tests), asks the firmware
/// update service (810's client, the address from the capability service; a stand-in on loopback) for the device's
/// package, downloads it and programs it into the accessory.
/// </summary>
/// <remarks>Shares the program-wide service locator, the app settings and the capability service's address with the other test: one at a time.</remarks>
[Collection("Start")]
public class CosmosFirmwareUpgradeTests
{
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
        {
            image[i] = (byte)(i * 7);
        }

        uint crc = new Crc32().Crc32_CheckSum(image[8..], (uint)(image.Length - 8));
        BitConverter.GetBytes(crc).CopyTo(image, 4);
        return image;
    }

    /// <summary>What one upgrade run gave: the detected device, the upload's end, the service's requests, the accessory.</summary>
    private sealed record Run(StreamingDevice Device, DeviceUpgradeStatus? Status, string[] Requests, NautilusHidDevice Accessory, byte[] Image);

    /// <summary>
    /// Detects the accessory, uploads its package (when the service offered one) and stops detecting; the service answers
    /// the requests named by <paramref name="notFound"/> with Not Found.
    /// </summary>
    private static Run Upgrade(string location, params string[] notFound)
    {
        // The program's settings and the installation's data it ships (the manufacturer info: brand); the common data folder
        // the packages are kept in is the test's own.
        var folder = Path.Combine(Path.GetTempPath(), "fwu" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        StartComposition.UseProgramSettings(("CommonApplicationData", folder));

        var container = StartComposition.Compose();
        var address = container.Resolve<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var image = McuImage("ENLIL-B2", 0x2000, 1500);
        var package = Encoding.UTF8.GetBytes(@"<NEBULA>
  <PACKAGE name=""Enlil 1.2.3"" device=""Enlil"" vendor=""V"" version=""1.2.3"">
    <FIRMWARE hardware=""ENLIL-B2"">
      <IMAGE target=""MCU"" type=""APPLICATION"" version=""1.2.3"" file=""app.bin"" address=""0x2000"" />
    </FIRMWARE>
  </PACKAGE>
</NEBULA>");
        using var ccs = new CapabilityServer(address);
        using var server = new UpgradeServer($"http://127.0.0.1:{port}/dfu/", "pkg-123", "1.2.3",
            new Dictionary<string, byte[]> { ["Package.xml"] = package, ["app.bin"] = image });
        ccs.Publish("esoftwareupdateservice", new Version(1, 0), new { baseUrl = $"http://127.0.0.1:{port}/dfu" });
        notFound.ToList().ForEach(request => server.NotFound[request] = true);
        var hid = new NautilusHidDevice($@"\\?\hid#vid_1a17&pid_ffff#8&{location}&0&0000#{{4d1e55b2-f16f-11cf-88cb-001111000030}}", $"Port_#00{location}.Hub_#0001")
        {
            Board = "ENLIL-B2",
            Product = "Enlil",
        };
        // The accessory's factory settings: serial number and OEM id (1: the brand's accessories).
        hid.StoreSetting(0, 0, 0, 4711);
        hid.StoreSetting(0, 0, 1, 1);
        try
        {
            container.Resolve<IEnumerable<IPhoenixModule>>().OfType<BusinessTierFacadeModule>().Single().Initialize();
            var events = container.Resolve<IEventAggregator>();
            var detected = new ConcurrentQueue<DeviceDetectedEvent>();
            var finished = new ConcurrentQueue<DeviceUpgradeFinishedEvent>();
            events.Subscribe<DeviceDetectedEvent>(detected.Enqueue, EventThread.Publisher);
            events.Subscribe<DeviceUpgradeFinishedEvent>(finished.Enqueue, EventThread.Publisher);
            var manager = container.Resolve<IDeviceFirmwareUpgradeManager>();
            // 293 sets the device layer's company filter with a key the source holds only as a placeholder (an unknown key:
            // the filter is refused and no accessory is accepted); the filter is set as tests/Cosmos.Tests set it.
            Assert.True(CosmosDeviceManager.Instance.SetDeviceAcceptanceFilter(new ushort[] { 6679, 11910 }, "189b532efb4a", null, null));
            var session = Guid.NewGuid().ToString();

            // The manager's detection runs on the device manager's message pump: started off the test's context.
            var starter = new Thread(() => manager.StartDetecting(session));
            starter.Start();
            starter.Join();
            Win32Api.DeviceBus.Plug(hid);
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (detected.IsEmpty && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }

            var device = Assert.Single(detected).Device;
            if (device.Error == ErrorCode.Ok)
            {
                manager.UploadCosmosDeviceFirmware(session, device.SerialNumber);
            }

            while (device.Error == ErrorCode.Ok && finished.IsEmpty && DateTime.UtcNow < deadline.AddSeconds(30))
            {
                Thread.Sleep(50);
            }

            manager.StopDetecting(session);
            return new Run(device, finished.SingleOrDefault()?.Status, server.Requests.Select(r => r.Request).ToArray(), hid, image);
        }
        finally
        {
            Win32Api.DeviceBus.Unplug(hid);
            ServiceLocator.SetLocatorProvider(null);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void TheUpgradeManagerDownloadsTheAccessorysPackageAndProgramsIt()
    {
        var run = Upgrade("4e");

        Assert.Equal(new Version(1, 2, 3), run.Device.AvailableFirmwareVersion);
        Assert.Equal(ErrorCode.Ok, run.Device.Error);
        Assert.Equal(DeviceUpgradeStatus.Ok, run.Status);
        Assert.Equal(run.Image, run.Accessory.ReadFlashBytes(0x2000 / 1024, run.Image.Length));
        Assert.Equal(new[] { "packageinfo", "package", "updatestarted", "updateended" }, run.Requests);
    }

    /// <summary>
    /// The service holds no package for the accessory (Not Found, which 810's client reports as such): the accessory is
    /// still detected, with the service's failure and no firmware offered, and nothing is uploaded.
    /// </summary>
    [Fact]
    public void AnAccessoryTheServiceHasNoPackageForIsDetectedWithTheFailure()
    {
        var run = Upgrade("4f", "packageinfo");

        Assert.Equal(ErrorCode.Failed, run.Device.Error);
        Assert.Null(run.Device.AvailableFirmwareVersion);
        Assert.Null(run.Status);
        Assert.Equal(new[] { "packageinfo" }, run.Requests);
    }
}
