/*
 * Handles device-update status callbacks for wireless upgrades. It maps each DeviceUpdateStatus
 * onto an UpgradeStatus name and reuses the base status handling. On success it raises the UI
 * success event with a bonding restore status of NotStarted and, for upgrade-plus-price-point
 * sessions, the price-point change. It then registers the update as ended. Failures are registered
 * as failed through the same registrar. Instances are not singletons and are made per session
 * through Factory. Most lazy dependencies are resolved in the constructor, while the registrar is
 * only resolved when a result is registered.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;

[Export(new[] { typeof(WirelessUpgradeCallbacks) }, IsSingleton=false)]
internal class WirelessUpgradeCallbacks : UpgradeCallbacksBase, IDeviceUpdateCallbacks
{
    // Resolved only on the first completion or failure.
    private readonly Lazy<IUpgradeStateRegistrar> upgradeStateRegistrar;

    [ImportingConstructor]
    public WirelessUpgradeCallbacks(
        string hiUpgradeSessionId, string detectId,
        Lazy<IHiFirmwareUpgradeCallbacks> uiCallbacks,
        Lazy<IUpgradeStateRegistrar> upgradeStateRegistrar,
        Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage,
        Lazy<IActionQueue> actionQueue,
        Lazy<IQueryHipcModel> queryHipcModel,
        Lazy<IApplicationUsageLogging> usageLogging,
        [Instance(IsOptional = true)]ILogging<WirelessUpgradeCallbacks> logger = null) 
        : base(
        hiUpgradeSessionId,
        detectId,
        uiCallbacks.Value,
        hiUpgradeSessionStorage.Value,
        actionQueue.Value,
        queryHipcModel.Value,
        usageLogging.Value,
        logger)
    { 
        this.upgradeStateRegistrar = upgradeStateRegistrar;
    }

    public void UpdateProgressChanged(string mediumSessionId, string port, UpdateProgress progress)
    {
        // Do nothing!
    }

    // Statuses without a mapping keep their own name, so only those that match an UpgradeStatus
    // member go further; the rest are logged and dropped.
    public void UpdateStatusChanged(string mediumSessionId, string port, DeviceUpdateStatus status)
    {
        string message = string.Create(System.Globalization.CultureInfo.InvariantCulture,
            $"HAL callback: event->{nameof(IDeviceUpdateCallbacks)}.{nameof(IDeviceUpdateCallbacks.UpdateStatusChanged)}, " +
            $"mediumSessionId->{mediumSessionId}, " +
            $"updateStatus->{status}");

        this.EnsureMediumConnectionAndQueueAction(
            mediumSessionId,
            message,
            // The session's steps arrive as the step they end: a begun session is the upgrade's
            // Initial, an applied update its Completed, an ended session its Finalized.
            () => this.StatusChangedAction(port, status switch
            {
                DeviceUpdateStatus.BeginSucceeded => nameof(UpgradeStatus.Initial),
                DeviceUpdateStatus.ApplyUpdateSucceeded => nameof(UpgradeStatus.Completed),
                DeviceUpdateStatus.EndSucceeded => nameof(UpgradeStatus.Finalized),
                _ => status.ToString(),
            }),
            nameof(IDeviceUpdateCallbacks.UpdateStatusChanged));
    }

    // Order: usage event, UI success, optional price-point event, then the ended registration for
    // this side.
    protected override void CompletedAction(HiUpgradeSession hiUpgradeSession, StrictSide side)
    {
        base.CompletedAction(hiUpgradeSession, side);

        this.RaiseInstrumentUpgradeSucceeded(hiUpgradeSession.Instruments.Value(side), side, BondingListRestoreStatus.NotStarted);

        // The price-point event needs the side's previous price point stored in the session.
        if (hiUpgradeSession.Scope == UpgradeScope.UpgradeAndPricePointChange)
        {
            this.RaisePricePointChangeSucceeded(hiUpgradeSession.Instruments.Value(side), hiUpgradeSession.PreviousPricePoints.Value(side), side);
        }

        upgradeStateRegistrar.Value.RegisterUpdateState(hiUpgradeSession.HiUpgradeSessionId, RegisterRequestType.Ended, hiUpgradeSession.Instruments.Value(side).IdentificationData, side, true);
    }

    // Registers the failure by the side's identification data through the same registrar as the
    // ended registration.
    protected override void RegisterFailedUpdate(HiUpgradeSession hiUpgradeSession, StrictSide side)
    {
        upgradeStateRegistrar.Value.RegisterUpdateState(hiUpgradeSession.HiUpgradeSessionId, RegisterRequestType.Failed,
            hiUpgradeSession.Instruments.Value(side).IdentificationData, side, true);
    }

    // Callers pass the session and detect ids; the other constructor parameters are injected.
    [ImportingFactory]
    public delegate WirelessUpgradeCallbacks Factory(string hiUpgradeSessionId, string detectId);
}
