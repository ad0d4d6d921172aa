using System.Net;
using System.Net.Sockets;
using CcsCapabilityService.StandIn;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Managers.Tests;

/// <remarks>Serves the capability service stand-in on its fixed loopback address: one test of the collection at a time.</remarks>
[Collection("Capability service")]
public partial class HearingAidFirmwareUpgradeTests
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
        using var installation = await InstallAsync();
        var (host, server, instrument) = (installation.Host, installation.Server, installation.Instrument);

        // The application's upgrade session (174's session information) and its upgrade support, as the upgrade view drives them.
        var upgrade = host.Get<IHiUpgradeSessionInformationProvider>().SessionId;
        var support = host.Get<IInstrumentFirmwareUpgradeSupport>();
        var manager = host.Get<IHiFirmwareUpgradeManager>();
        await manager.StartUpgradeSessionForDetected(DetectConnectTests.SessionId, upgrade, "detect-1", UpgradeScope.FirmwareUpgrade, false, default, new Sideable<string> { Left = instrument.Serial }, false, CancellationToken.None);
        support.StartByDetecting(UpgradeCommunicationMedium.HiproUsb);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);
        var sessions = host.Get<IHiUpgradeSessionStorage>();
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => !server.Requests.IsEmpty && sessions.GetHiUpgradeSessionForRead(upgrade).Instruments.Left?.IsDetectionCompleted == true);

        Assert.Equal(("package", instrument.Serial), Assert.Single(server.Requests));
        var session = sessions.GetHiUpgradeSessionForRead(upgrade);
        Assert.Equal(UpgradeCommunicationMedium.HiproUsb, session.Medium);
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
        // The upgrade session records the side's own restore status.
        Assert.Equal("NoBondingList", sessions.GetHiUpgradeSessionForRead(upgrade).Instruments.Left.IdentificationData.BondingListRestoreStatus);
        Assert.Equal(new[] { ("package", instrument.Serial), ("updatestarted", instrument.Serial), ("updateended", instrument.Serial) }, server.Requests);
        // The image in the instrument's flash (its raw NVRAM).
        Assert.Equal(Image[18..], host.Device.ReadNvramFile(0, 18, Image.Length - 18));
    }

    /// <summary>
    /// The upgrade session closed by the user (the fitting session takes its programmer back; the session keeps only its id and
    /// packages) and its hearing aid detected in it again on the wired programmer: the session has no programmer of its own
    /// to release, so the detection opens one for it.
    /// </summary>
    [Fact]
    public async Task AClosedUpgradeSessionDetectsItsHearingAidAgain()
    {
        using var installation = await InstallAsync();
        var (host, server, instrument) = (installation.Host, installation.Server, installation.Instrument);
        var upgrade = host.Get<IHiUpgradeSessionInformationProvider>().SessionId;
        var support = host.Get<IInstrumentFirmwareUpgradeSupport>();
        await host.Get<IHiFirmwareUpgradeManager>().StartUpgradeSessionForDetected(DetectConnectTests.SessionId, upgrade, "detect-1", UpgradeScope.FirmwareUpgrade, false, default, new Sideable<string> { Left = instrument.Serial }, false, CancellationToken.None);
        support.StartByDetecting(UpgradeCommunicationMedium.HiproUsb);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);
        var sessions = host.Get<IHiUpgradeSessionStorage>();
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => !server.Requests.IsEmpty && sessions.GetHiUpgradeSessionForRead(upgrade).Instruments.Left?.IsDetectionCompleted == true);

        support.CloseUpgradeSession();
        Assert.Null(sessions.GetHiUpgradeSessionForRead(upgrade).MediumSessionId);
        support.StartByDetecting(UpgradeCommunicationMedium.HiproUsb);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);

        Assert.NotNull(sessions.GetHiUpgradeSessionForRead(upgrade).MediumSessionId);
    }

    /// <summary>
    /// A wireless-capable instrument (its platform has a primary and a maintenance application) taken into an online upgrade
    /// session of its same firmware: the session asks for its package through the online data engine (810's client of the
    /// update service) and reads it as an available update. The offline engine answers from the packages kept in the
    /// installation's package folder: a development package only when development packages are allowed, for the instrument's
    /// serial number.
    /// </summary>
    [Fact]
    public async Task TheWirelessHearingAidsOnlineSessionAsksTheUpdateServiceAndTheOfflineEngineAnswersFromItsPackages()
    {
        using var installation = await InstallAsync();
        var (host, server, instrument) = (installation.Host, installation.Server, installation.Instrument);
        var (_, session) = await StartWirelessSessionAsync(installation);
        Assert.Equal(("package", instrument.Serial), Assert.Single(server.Requests));
        Assert.True(session.Instruments.Left.DetectedInstrument.UpdateAvailable);
        Assert.Equal("2.0", session.Instruments.Left.DetectedInstrument.FirmwareNewestVersionForUser);

        var identification = session.Instruments.Left.IdentificationData;
        var development = Directory.CreateDirectory(Path.Combine(installation.Folder, "FirmwareUpdater", "FirmwarePackages", "Development")).FullName;
        File.WriteAllText(Path.Combine(development, "offline-1.json"), Newtonsoft.Json.JsonConvert.SerializeObject(new FirmwareUpdatePackage
        {
            UpdatePackageIdentificationData = new Galmeria.Phoenix.BusinessLogic.UpgradeSession.UpdatePackageIdentificationData { UpdatePackageUid = "offline-1", InternalInstrumentBrand = identification.InternalInstrumentBrand, InternalInstrumentModel = identification.InternalInstrumentModel },
            ZipData = [1, 2, 3],
        }));
        var offline = host.Get<IUpgradeServiceSelector>().GetFirmwareUpgradeDataEngine(UpdateMode.Offline);
        Assert.Equal(CloudResponseStatus.FwNotAvailable, (await offline.RequestAvailableUpdatePackage(identification, null, false, CancellationToken.None)).ResponseStatus);
        var answer = await offline.RequestAvailableUpdatePackage(identification, null, true, CancellationToken.None);
        Assert.Equal(CloudResponseStatus.Success, answer.ResponseStatus);
        Assert.Equal(("offline-1", instrument.Serial), (answer.Result.UpdatePackageIdentificationData.UpdatePackageUid, answer.Result.UpdatePackageIdentificationData.SerialNumber));
        Assert.Single(server.Requests);
    }

    /// <summary>
    /// The instrument, wireless-upgradable, taken into an online upgrade session of its same firmware (the session and its id).
    /// What the detection flow gives for such a platform (209): the stand-in's PIF2 instrument serves no app state (UTL detect info), which the
    /// flow reads for one, so the wired instrument's detection is given the platform's applications here.
    /// </summary>
    private static async Task<(string Upgrade, HiUpgradeSession Session)> StartWirelessSessionAsync(Installation installation)
    {
        var host = installation.Host;
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForWrite(DetectConnectTests.SessionId, out var medium));
        using (medium)
        {
            var detected = medium.Session.DetectedInstruments.OfType<Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument>().Single();
            (detected.SupportsWirelessUpgrade, detected.PrimaryAppFirmwareVersion, detected.MaintenanceAppFirmwareVersion) = (true, new Version(1, 0, 0), new Version(1, 0, 0));
            medium.Commit();
        }

        var upgrade = host.Get<IHiUpgradeSessionInformationProvider>().SessionId;
        await host.Get<IHiFirmwareUpgradeManager>().StartUpgradeSessionForDetected(DetectConnectTests.SessionId, upgrade, "detect-1", UpgradeScope.SameFirmware, false, UpdateMode.Online, new Sideable<string> { Left = installation.Instrument.Serial }, false, CancellationToken.None);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);
        return (upgrade, host.Get<IHiUpgradeSessionStorage>().GetHiUpgradeSessionForRead(upgrade));
    }

    /// <summary>
    /// The instrument's package: its identification data (the software revision shown to the user), the images of a wired
    /// upgrade (the firmware image, the write driver and its place in RAM) and the applications of a wireless one.
    /// </summary>
    private static readonly byte[] Image = [.. Enumerable.Range(1, 64).Select(i => (byte)i)];

    private static readonly Dictionary<string, byte[]> PackageFiles = new()
    {
        ["UpdatePackageIdentificationData.xml"] = System.Text.Encoding.UTF8.GetBytes("<UpdatePackageIdentificationData><ContentSetup Link=\"Wireless\"><Variables><Variable Link=\"software_revision_string\" PrimValue=\"2.0\" /></Variables></ContentSetup></UpdatePackageIdentificationData>"),
        ["ConfigurationImage.bin"] = Image,
        ["ReadWriteImageDriverRoute.bin"] = [5, 6],
        ["ReadWriteImageDriverFile.bin"] = [7, 8],
        ["Primary/app.duffy.json"] = "{}"u8.ToArray(),
        ["Maintenance/app.duffy.json"] = "{}"u8.ToArray(),
    };

    /// <summary>The installation, the update service and the business logic on the instrument stand-in with its instrument.</summary>
    private sealed record Installation(DeviceLayer.Managers.Tests.Host Host, Phoenix.RemoteAssistance.Tests.UpgradeServer Server, CapabilityServer Ccs, string Folder,
        Galmeria.Phoenix.BusinessLogic.DetectedInstruments.PhoenixCompleteInstrument Instrument) : IDisposable
    {
        public void Dispose()
        {
            Server.Dispose();
            Ccs.Dispose();
        }
    }

    /// <summary>
    /// The program's settings (the installation's data folder, where the packages are kept, is the test's own), the update
    /// service with the instrument's package and the capability service that publishes it; the instrument, in the left socket
    /// of the wired programmer, fitted and detected in the fitting session.
    /// </summary>
    private static async Task<Installation> InstallAsync()
    {
        var folder = Directory.CreateTempSubdirectory("hifwu").FullName;
        Phoenix.Application.Tests.StartComposition.UseProgramSettings(("CommonApplicationData", folder));
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new Phoenix.RemoteAssistance.Tests.UpgradeServer($"http://127.0.0.1:{port}/dfu/", "hi-package-1", "2.0.0", PackageFiles);
        // Not connected: the connected sides 174's upgrade support reads (179 ConnectionModule, WPF only, not built here; the user
        // interface's language is the program's, 172's UiLocaleManager). The hardware platform's battery level below which no
        // instrument is updated (%).
        var host = DetectConnectTests.Compose(services =>
        {
            services.AddSingleton(DetectConnectTests.WpfOnly<Galmeria.Phoenix.CommonUI.Support.IKnowConnectedSides>.Create());
        }, constants: new Dictionary<string, object> { ["HWIP.BatteryLevelFittingThreshold"] = 10 });
        host.Medium.Port = "0";
        var ccs = new CapabilityServer(host.Get<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value);
        ccs.Publish("esoftwareupdateservice", new Version(1, 0), new { baseUrl = $"http://127.0.0.1:{port}/dfu" });
        await DetectConnectTests.FitAsync(host);
        return new Installation(host, server, ccs, folder, await DetectConnectTests.DetectAsync(host));
    }
}
