using System.Configuration;
using System.Net;
using System.Net.Sockets;
using CcsCapabilityService.StandIn;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Managers.Tests;

/// <remarks>Serves the capability service stand-in on its fixed loopback address: one test of the collection at a time.</remarks>
[Collection("Capability service")]
public class HearingAidFirmwareUpgradeTests
{
    /// <summary>
    /// The job: the hearing aid detected on the wired serial programmer (211, over 227 and the device layer on the
    /// instrument stand-in) is taken into a firmware-upgrade session (225, composed as 565 loads the business logic): the
    /// fitting session's medium moves to the upgrade session as the wired programmer; detected again in the upgrade session
    /// on that programmer (225's default scan through 227 and the device layer), the instrument's update time is estimated
    /// for it and the update service (810's client, its address from the capability service; a stand-in on loopback) is
    /// asked for the instrument's package, which 225 reads as an available update (its revision shown to the user). The
    /// calls go through the manager as the application calls it (IHiFirmwareUpgradeManager, queued on the upgrade session), the
    /// detection and the upgrade through the application's upgrade support (174), whose upgrade hands 225 the program's decision
    /// maker: the instrument's bonding list is backed up, the update registered, the image written on the wired programmer, the
    /// upgrade reported finished to the application and the ended update registered at the service.
    /// </summary>
    [Fact]
    public async Task TheDetectedHearingAidsUpgradeSessionAsksTheUpdateServiceForItsPackage()
    {
        // The installation's data the upgrader reads from the application's settings: the manufacturer info (brand), the
        // common data folder the packages are kept in, the capability service's loopback environment.
        var folder = Path.Combine(Path.GetTempPath(), "hifwu" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var manufacturerInfo = Path.Combine(folder, "ManufacturerInfo.xml");
        File.WriteAllText(manufacturerInfo, "<ManufacturerInfo><MarketName>Global</MarketName><Brand>Belmerex</Brand></ManufacturerInfo>");
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        foreach (var (key, value) in new[] { ("CcsEnvironment", "Local"), ("ManufacturerInfoLocation", manufacturerInfo), ("CommonApplicationData", folder) })
        {
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
        }

        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The instrument's package: its identification data (the software revision shown to the user) and the images (the
        // firmware image, the write driver and its place in RAM).
        byte[] image = [.. Enumerable.Range(1, 64).Select(i => (byte)i)];
        var identification = "<UpdatePackageIdentificationData><ContentSetup Link=\"Wireless\"><Variables><Variable Link=\"software_revision_string\" PrimValue=\"2.0\" /></Variables></ContentSetup></UpdatePackageIdentificationData>";
        using var server = new Phoenix.RemoteAssistance.Tests.UpgradeServer($"http://127.0.0.1:{port}/dfu/", "hi-package-1", "2.0.0", new Dictionary<string, byte[]>
        {
            ["UpdatePackageIdentificationData.xml"] = System.Text.Encoding.UTF8.GetBytes(identification),
            ["ConfigurationImage.bin"] = image,
            ["ReadWriteImageDriverRoute.bin"] = [5, 6],
            ["ReadWriteImageDriverFile.bin"] = [7, 8],
        });
        // Not connected: the connected sides 174's upgrade support reads (179 ConnectionModule, WPF only, not built here; the user
        // interface's language is the program's, 172's UiLocaleManager). The hardware platform's battery level below which no
        // instrument is updated (%).
        var host = DetectConnectTests.Compose(services =>
        {
            services.AddSingleton(DetectConnectTests.WpfOnly<Galmeria.Phoenix.CommonUI.Support.IKnowConnectedSides>.Create());
        }, constants: new Dictionary<string, object> { ["HWIP.BatteryLevelFittingThreshold"] = 10 });
        // The instrument in the left socket of the wired programmer (its ports "0" and "1").
        host.Medium.Port = "0";
        using var ccs = new CapabilityServer(host.Get<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value);
        ccs.Publish("esoftwareupdateservice", new Version(1, 0), new { baseUrl = $"http://127.0.0.1:{port}/dfu" });
        await DetectConnectTests.FitAsync(host);
        var instrument = await DetectConnectTests.DetectAsync(host);

        // The application's upgrade session (174's session information) and its upgrade support, as the upgrade view drives them.
        var upgrade = host.Get<IHiUpgradeSessionInformationProvider>().SessionId;
        var support = host.Get<IInstrumentFirmwareUpgradeSupport>();
        var manager = host.Get<IHiFirmwareUpgradeManager>();
        await manager.StartUpgradeSessionForDetected(DetectConnectTests.SessionId, upgrade, "detect-1", UpgradeScope.FirmwareUpgrade, false, default, new Sideable<string> { Left = instrument.Serial }, false, CancellationToken.None);
        support.StartByDetecting(UpgradeCommunicationMedium.Serial);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);
        var sessions = host.Get<IHiUpgradeSessionStorage>();
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => !server.Requests.IsEmpty && sessions.GetHiUpgradeSessionForRead(upgrade).Instruments.Left?.IsDetectionCompleted == true);

        Assert.Equal(("package", instrument.Serial), Assert.Single(server.Requests));
        var session = sessions.GetHiUpgradeSessionForRead(upgrade);
        Assert.Equal(UpgradeCommunicationMedium.USB, session.Medium);
        // The old-generation time of the wired USB programmer (an instrument without wireless upgrade).
        Assert.Equal(795, session.Instruments.Left.DetectedInstrument.EstimatedTimeMonaural);
        Assert.True(session.Instruments.Left.DetectedInstrument.UpdateAvailable);
        Assert.Equal("2.0", session.Instruments.Left.DetectedInstrument.FirmwareNewestVersionForUser);

        // The user starts the upgrade (the application's upgrade support with the program's upgrade-flow decision maker, 174's
        // "BondingListBackupHelper"): 225 connects the instrument for the upgrade and backs up its bonding list through the HAL
        // (the instrument keeps none: nothing to restore, no decision to ask), detects it again, registers the update as started
        // at the update service and has the HAL write the package's image on the wired programmer (118: the instrument checked by
        // its resident serial number, the update id and the write driver, the image body, its checksum, the image start, the
        // power reset and the application info); detected again, the upgraded instrument has no bonding list to restore: the
        // business logic registers the ended update at the service and reports the new version to the application.
        var broker = (Phoenix.FineTuning.Tests.RecordingEventBroker)host.Get<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>();
        support.Upgrade(new[] { StrictSide.Left });
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => !broker.Upgrades.IsEmpty && server.Requests.Count == 3);
        Assert.Empty(broker.BondingListBackupFailures);
        Assert.Equal((StrictSide.Left, "2.0.0 NoBondingList"), Assert.Single(broker.Upgrades));
        Assert.Equal(new[] { ("package", instrument.Serial), ("updatestarted", instrument.Serial), ("updateended", instrument.Serial) }, server.Requests);
        // The image in the instrument's flash (its raw NVRAM).
        Assert.Equal(image[18..], host.Device.ReadNvramFile(0, 18, image.Length - 18));
    }
}
