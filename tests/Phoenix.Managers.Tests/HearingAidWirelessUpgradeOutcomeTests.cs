using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Managers.Tests;

/// <summary>How a wireless hearing aid's firmware upgrade ends.</summary>
public partial class HearingAidFirmwareUpgradeTests
{
    /// <summary>
    /// A wireless upgrade's update session, as the update wrapper (225's HalHermetizationWrapper) hands the device layer's
    /// steps on to the callbacks the executor composes for the upgrade session (begun, update in progress, applied, ended):
    /// the upgrade is reported to the application as succeeded, the ended update is registered at the update service and
    /// the session keeps the upgrade as succeeded. The stand-in's PIF2 instrument cannot open the UTL update session and its UTL face does no transfer, so
    /// the callbacks are given the statuses the wrapper hands on.
    /// </summary>
    [Fact]
    public async Task AWirelessUpgradesEndedUpdateSessionReportsTheUpgradeSucceeded()
    {
        using var installation = await InstallAsync();
        var (host, server, instrument) = (installation.Host, installation.Server, installation.Instrument);
        var (upgrade, session) = await StartWirelessSessionAsync(installation);

        var factory = (Delegate)host.Services.GetRequiredService(typeof(UpgradeStatus).Assembly.GetType("Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks.WirelessUpgradeCallbacks+Factory", true));
        var callbacks = (IDeviceUpdateCallbacks)factory.DynamicInvoke(upgrade, "detect-1");
        foreach (var status in new[] { DeviceUpdateStatus.BeginSucceeded, DeviceUpdateStatus.UpdateInProgress, DeviceUpdateStatus.ApplyUpdateSucceeded, DeviceUpdateStatus.EndSucceeded })
        {
            callbacks.UpdateStatusChanged(session.MediumSessionId, session.Instruments.Left.HalDetectedInstrument.Port, status);
        }
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);

        var broker = (Phoenix.FineTuning.Tests.RecordingEventBroker)host.Get<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>();
        Assert.Equal((StrictSide.Left, "2.0.0 NotStarted"), Assert.Single(broker.Upgrades));
        Assert.Equal(new[] { ("package", instrument.Serial), ("updateended", instrument.Serial) }, server.Requests);
        Assert.True(host.Get<IHiUpgradeSessionStorage>().GetHiUpgradeSessionForRead(upgrade).Instruments.Left.IsUpgradeSuccess);
    }
}
