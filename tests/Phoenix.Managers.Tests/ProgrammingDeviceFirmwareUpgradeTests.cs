using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.MediumService;

namespace Phoenix.Managers.Tests;

/// <summary>The programming device's own firmware upgrade, from the detect manager (211) through 227 and the device layer's medium detection manager (085).</summary>
public class ProgrammingDeviceFirmwareUpgradeTests
{
    /// <summary>
    /// A NoahLink Wireless loads its firmware and reports it as its medium upgrade does (146: Loading with the progress,
    /// Loaded at the end): the application is told the upgrade's progress and its successful end.
    /// </summary>
    [Fact]
    public async Task TheNoahLinkWirelessFirmwareUpgradeReportsItsProgressAndEnd()
    {
        var host = DetectConnectTests.Compose(services => services.AddSingleton<IMediumDetection>(new NoahLinkWirelessFirmwareLoad()));
        var broker = (Phoenix.FineTuning.Tests.RecordingEventBroker)host.Get<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>();
        var manager = DryIoc.Resolver.Resolve<ICommunicationMediumDetectionManager>((DryIoc.IResolver)host.Services, "Implementation");

        manager.UpgradeFirmware(DetectConnectTests.SessionId, new ProgrammingMediumDevice { MediumName = "NoahLinkWireless", CommunicationMediumDescription = new CommunicationMediumDescription { Medium = CommunicationMedium.WirelessReconnect } });

        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => broker.MediumUpgrades.Count == 2);
        Assert.Equal(new[] { "Progress 50", "Completed True" }, broker.MediumUpgrades);
    }

    /// <summary>The serial programmer's detection (the instrument stand-in's), whose medium loads its firmware as a NoahLink Wireless does.</summary>
    private sealed class NoahLinkWirelessFirmwareLoad : IMediumDetection
    {
        private readonly HearingInstrument.StandIn.WiredMediumDetection wired = new("Serial", "name=Serial;serialNo=0;");

        public Task DetectMediumsAsync(IMediumDetectionCallbackHandler handler, ScanMethod scanMethod, CancellationTokenSource cancellation, params string[] mediums) =>
            wired.DetectMediumsAsync(handler, scanMethod, cancellation, mediums);

        public void StartMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler handler) => wired.StartMonitoringAvailableMediums(handler);

        public void StopMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler handler) => wired.StopMonitoringAvailableMediums(handler);

        public Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler handler, string mediumConnectionString)
        {
            handler.UpgradeStatusChanged(UpgradeStatus.Loading, 50);
            handler.UpgradeStatusChanged(UpgradeStatus.Loaded, 100);
            return Task.CompletedTask;
        }

        public void Dispose() => wired.Dispose();
    }
}
