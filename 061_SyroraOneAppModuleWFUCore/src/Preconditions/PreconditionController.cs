/*
 * Decides whether a firmware update may start by checking the batteries of the hearing instruments
 * and the phone. CheckPreconditions(context) caches the flow context and checks only the sides
 * that get new content. Subscribe checks again at once and on every battery change, using the
 * cached context, or the connected sides if no context was seen yet. A low instrument battery is
 * reported as rechargeable or disposable, and the phone is judged on its own.
 */
using HiStatus = Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;

namespace Syrora.OneApp.Module.WFU.Core.Preconditions;

public class PreconditionController : IPreconditionController, IObservable<UpdatePreconditions>
{
    private readonly IBatteryLevelsTracker _batteryLevelsTracker;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IBatteryInfo _phoneBatteryInfo;
    private readonly IAppLogger<PreconditionController> _logger;
    /// <summary>
    /// Instruments must be above 50: 51% passes and 50% fails. The phone fails only below 50 and
    /// when not charging, so 50% passes.
    /// </summary>
    private const int AcceptablePercentage = 50;
    /// <summary>
    /// Once set, Subscribe checks against this context instead of the connection status.
    /// </summary>
    private WfuFlowContext? _contextCache;

    public PreconditionController(
        IBatteryLevelsTracker batteryLevelsTracker,
        ISessionStateTracker sessionStateTracker,
        IBatteryInfo phoneBatteryInfo,
        IAppLogger<PreconditionController> logger)
    {
        _batteryLevelsTracker = batteryLevelsTracker;
        _sessionStateTracker = sessionStateTracker;
        _phoneBatteryInfo = phoneBatteryInfo;
        _logger = logger;
    }
    public UpdatePreconditions CheckPreconditions(WfuFlowContext context)
    {
        _contextCache = context;

        // In a recovery update both flags are false, so no instrument battery is checked and only
        // the phone can fail.
        var HiLeftUpdate = (context.UpdateContent?.Left is not null) && !context.IsUpdateRecovery;
        var HiRightUpdate = (context.UpdateContent?.Right is not null) && !context.IsUpdateRecovery;
        
        return CheckPreconditions(HiLeftUpdate, HiRightUpdate);
    }

    /// <summary>
    /// CombineLatest emits only after both sources have emitted at least once, and StartWith gives
    /// one check right away. Each check reads current state, not the emitted values.
    /// </summary>
    public IDisposable Subscribe(IObserver<UpdatePreconditions> observer) =>
        _batteryLevelsTracker.CombineLatest(_phoneBatteryInfo)
            .Select(_ => Unit.Default)
            .StartWith(Unit.Default)
            .Select(_ => _contextCache is not null ? CheckPreconditions(_contextCache) : CheckPreconditions(_sessionStateTracker.CurrentState.LeftConnectionStatus is not null, _sessionStateTracker.CurrentState.RightConnectionStatus is not null))
            .Subscribe(observer);

    private UpdatePreconditions CheckPreconditions(bool isLeftHiUpdated, bool isRightHiUpdated)
    {
        // A side that is not being updated is never reported low.
        var isLeftHiBatteryLow = isLeftHiUpdated &&
                                 !IsLeftBatterySufficient();

        var isRightHiBatteryLow = isRightHiUpdated &&
                                  !IsRightBatterySufficient();

        // The ?. in the log leaves a blank where a side has no level.
        _logger.Debug($"Checking update preconditions. " +
                      $"Left HI battery low: {isLeftHiBatteryLow}. Level: {_batteryLevelsTracker.CurrentLevels.Left?.Percentage.Value} " +
                      $"Right HI battery low: {isRightHiBatteryLow}. Level: {_batteryLevelsTracker.CurrentLevels.Right?.Percentage.Value} ");

        return EvaluateUpdatePreconditions(isLeftHiBatteryLow, isRightHiBatteryLow);
    }

    private UpdatePreconditions EvaluateUpdatePreconditions(bool leftBatteryLow, bool rightBatteryLow)
    {
        var rechargeableBatteryLow = false;
        var disposableBatteryLow = false;
        // A side whose instrument is missing or not rechargeable counts as disposable.
        if (leftBatteryLow)
        {
            if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.Left?.IsRechargeable() is true)
            {
                rechargeableBatteryLow = true;
            }
            else
            {
                disposableBatteryLow = true;
            }
        }

        if (rightBatteryLow)
        {
            if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.Right?.IsRechargeable() is true)
            {
                rechargeableBatteryLow = true;
            }
            else
            {
                disposableBatteryLow = true;
            }
        }

        // Both sides can set the same flag, and the phone is checked every time.
        var result = new UpdatePreconditions(rechargeableBatteryLow, disposableBatteryLow, IsPhoneBatteryLow());
        _logger.Debug($"Evaluated update preconditions. Failed: {result.AnyFailed} " +
                      $"Rechargeable HI battery low: {result.RechargeableBatteryLow}. " +
                      $"Disposable HI battery low: {result.DisposableBatteryLow}. " +
                      $"Phone battery low: {result.PhoneBatteryLow}");
        return result;
    }
    
    private bool IsPhoneBatteryLow()
    {
        _logger.Debug($"Checking phone battery state. Is charging: {_phoneBatteryInfo.CurrentChargeState.IsCharging}. " +
                      $"Charge level: {_phoneBatteryInfo.CurrentChargeState.ChargeLevel}");
        var batteryLevel = _phoneBatteryInfo.CurrentChargeState;
        // 40% and not charging is low, while 40% while charging is not.
        return !batteryLevel.IsCharging && (batteryLevel.ChargeLevel.Value < AcceptablePercentage);
    }

    private bool IsLeftBatterySufficient()
    {
        // An instrument in its charger passes whatever its level.
        return IsBatteryChargedEnough(_batteryLevelsTracker.CurrentLevels.Left) ||
               _sessionStateTracker.CurrentState.LeftConnectionStatus is HiStatus.InChargerStatus;
    }
    
    private bool IsRightBatterySufficient()
    {
        return IsBatteryChargedEnough(_batteryLevelsTracker.CurrentLevels.Right) ||
               _sessionStateTracker.CurrentState.RightConnectionStatus is HiStatus.InChargerStatus;
    }

    /// <summary>
    /// A missing level makes the comparison false, so the side fails unless it is in the charger.
    /// </summary>
    private static bool IsBatteryChargedEnough(BatteryLevel? batteryLevel) => batteryLevel?.Percentage > AcceptablePercentage;
}
