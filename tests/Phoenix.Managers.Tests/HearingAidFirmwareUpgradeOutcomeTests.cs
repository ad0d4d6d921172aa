using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Managers.Tests;

/// <summary>How a hearing aid's firmware upgrade ends when its registration fails, and how long it is estimated to take.</summary>
public partial class HearingAidFirmwareUpgradeTests
{
    /// <summary>
    /// The update service answers the registration of the started update with 404 (the wired upgrade: the package is not
    /// found): the upgrade is not applied and ends with an error whose message the upgrade screen's message builder (174)
    /// builds.
    /// </summary>
    [Fact]
    public async Task AnUpgradeWhoseRegistrationIsNotFoundEndsWithItsErrorMessage()
    {
        using var installation = await InstallAsync();
        var (host, server, instrument) = (installation.Host, installation.Server, installation.Instrument);
        server.NotFound["updatestarted"] = true;
        var upgrade = host.Get<IHiUpgradeSessionInformationProvider>().SessionId;
        var support = host.Get<IInstrumentFirmwareUpgradeSupport>();
        await host.Get<IHiFirmwareUpgradeManager>().StartUpgradeSessionForDetected(DetectConnectTests.SessionId, upgrade, "detect-1", UpgradeScope.FirmwareUpgrade, false, UpdateMode.Online, new Sideable<string> { Left = instrument.Serial }, false, CancellationToken.None);
        support.StartByDetecting(UpgradeCommunicationMedium.HiproUsb);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => host.Get<IHiUpgradeSessionStorage>().GetHiUpgradeSessionForRead(upgrade).Instruments.Left?.IsDetectionCompleted == true);

        var broker = (Phoenix.FineTuning.Tests.RecordingEventBroker)host.Get<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>();
        support.Upgrade(new[] { StrictSide.Left });
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => !broker.Upgrades.IsEmpty);

        var (side, error) = Assert.Single(broker.Upgrades.ToArray());
        Assert.Equal((StrictSide.Left, "PackageNotFound"), (side, error));
        // The screen reads the error by its name, as the event carries it; the error has no message of its own: the
        // unknown error's.
        var message = UserInterface().Get<IStatusMessagesBuilder>().CreateStatusMessage(Enum.Parse<UpgradeError>(error), side);
        Assert.Equal("Private.Path.FirmwareUpgrade.Failed", message.GraphicKey);
        Assert.Equal(new[] { "package", "updatestarted" }, server.Requests.Select(r => r.Request));
    }

    /// <summary>
    /// The estimated upgrade time through a HiPro on its COM port and through an ExpressLink (the media the upgrade reads
    /// from their connection strings), for a generation-5 instrument with wireless upgrade: the tables' row for a medium
    /// they do not name.
    /// </summary>
    [Fact]
    public void TheEstimatedUpgradeTimeThroughAHiProComPortAndAnExpressLink()
    {
        Phoenix.Application.Tests.StartComposition.UseProgramSettings(("CommonApplicationData", Directory.CreateTempSubdirectory("hifwu").FullName));
        var manager = DetectConnectTests.Compose().Get<IFirmwareUpgradeManager>();
        Assert.All(new[] { UpgradeCommunicationMedium.Hipro, UpgradeCommunicationMedium.ExpressLink }, medium =>
            Assert.Equal(TimeSpan.FromSeconds(390), manager.GetEstimatedFirmwareUpdateDuration(medium, new Version(5, 0), "HIPC.Style.RIE", true, false)));
    }

    /// <summary>
    /// The firmware updater's estimated time when the selected programmer is the wireless one the detect manager finds
    /// ("BLE": WirelessReconnect): the wireless medium's time for the fitting session's instrument.
    /// </summary>
    [Fact]
    public async Task TheFirmwareUpdatersEstimatedTimeForAWirelessProgrammer()
    {
        var devices = new SelectedDevice { SelectedCommunicationDevice = new CommunicationMediumData { Medium = CommunicationMedium.WirelessReconnect, SupportsWirelessConnection = true, IsWireless = true } };
        // The instrument selection reads the battery's life time (days) of the instrument's product.
        var host = DetectConnectTests.Compose(services => services.AddSingleton<ICommunicationDevicesProvider>(devices), constants: new Dictionary<string, object> { ["CACP.BatteryLifeTime"] = 7 });
        await DetectConnectTests.FitAsync(host);
        var instrument = await DetectConnectTests.DetectAsync(host);
        Assert.True(host.Get<ISessionStorage>().TryGetSessionForWrite(DetectConnectTests.SessionId, out var select));
        using (select)
        {
            select.Session.InstrumentSelection.Assign(StrictSide.Left, new InstrumentSelectionData { SerialNumber = instrument.Serial, InstrumentKey = instrument.HipcConfiguration, InstrumentGeneration = "1.0" });
            select.Commit();
        }

        host.Get<Galmeria.Phoenix.Application.BusinessTierFacade.IFittingContextController>().SetNewContext(new Galmeria.Phoenix.Application.BusinessTierFacade.FittingContext(new Galmeria.Phoenix.BusinessLogic.Office.OfficeConnectionKey { ConnectionData = "standalone" }, null, DetectConnectTests.SessionId));

        // The old-generation table's wireless time (the instrument has no wireless upgrade).
        Assert.Equal(TimeSpan.FromSeconds(75), host.Get<IFirmwareUpgradeSupport>().GetEstimatedUpgradeTime());
    }

    /// <summary>
    /// The application's user interface (its messages subscribe to the event aggregator on its thread): the aggregator is
    /// made on a thread with a synchronization context, as the program's start makes it on its dispatcher.
    /// </summary>
    private static DeviceLayer.Managers.Tests.Host UserInterface()
    {
        var previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            var host = DetectConnectTests.Compose();
            host.Get<Prism.Events.IEventAggregator>();
            return host;
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }

    /// <summary>The programming devices the user picked from (179's provider, WPF only): only the selected one is read.</summary>
    private sealed class SelectedDevice : ICommunicationDevicesProvider
    {
        public CommunicationMediumData SelectedCommunicationDevice { get; set; }
        public CommunicationMediumData LastCommunicationDevice { get; set; }
        public IEnumerable<CommunicationMediumData> SelectableCommunicationDevices => [SelectedCommunicationDevice];
        public string GetMediumLabelString(string mediumName, bool isWireless, string userDefinedName, string serialNumber = null) => mediumName;
    }
}
