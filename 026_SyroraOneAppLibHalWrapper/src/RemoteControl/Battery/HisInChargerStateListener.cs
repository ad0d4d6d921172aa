/*
 * Sends a set-in-charger-state command whenever a battery reading shows that a side has started
 * charging or, while charging, has changed its charging-done flag. Start subscribes to the battery
 * stream and compares each reading with the previous one. It then passes the triggering reading to
 * the command executor, and Stop ends that subscription.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Utl;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

internal sealed class HisInChargerStateListener : IHisInChargerStateListener
{
    private readonly IHiCommandExecutor _executor;
    private readonly IBatteryManager _batteryManager;
    private readonly IAppLogger<HisInChargerStateListener> _logger;

    private IDisposable? _activationSubscription;

    public HisInChargerStateListener(IHiCommandExecutor executor, IBatteryManager batteryManager, IAppLogger<HisInChargerStateListener> logger)
    {
        _executor = executor;
        _batteryManager = batteryManager;
        _logger = logger;
    }

    public void Start()
    {
        _logger.Debug("Started");
        // The ??= stops a second Start from adding another subscription, and after Stop clears the
        // field, Start subscribes again.
        _activationSubscription ??= _batteryManager.BatteryDataStream
            .PairWithPrevious()
            .Where(AnyBatteryStatusChanged)
            .Select(x => x.Item2)
            .WithValue()
            .DoAsync(data => _executor.ExecuteStateChangingCommand<ISetInChargerStateCommand, HiData<BatteryRawData>>(data, CancellationToken.None))
            .Subscribe();
    }
    
    public void Stop()
    {
        _logger.Debug("Stopped");
        _activationSubscription?.Dispose();
        _activationSubscription = null;
    }

    private bool AnyBatteryStatusChanged((HiData<BatteryRawData?>? Previous, HiData<BatteryRawData?>? Current) arg)
    {
        var hasLeftSideChanged = CompareStatuses(arg.Previous?.Left, arg.Current?.Left);
        var hasRightSideChanged = CompareStatuses(arg.Previous?.Right, arg.Current?.Right);
        return hasLeftSideChanged || hasRightSideChanged;
    }

    private bool CompareStatuses(BatteryRawData? previous, BatteryRawData? current)
    {
        var hasCurrentCharging = current?.Charging == true;
        var hasPreviousCharging = previous?.Charging == true;
        var hasDoneBatteryStatusChanged = current?.ChargingDone != previous?.ChargingDone;
        // A side counts only if it charges now. Charging false to true gives true, charging with
        // done changing from false to true gives true, and leaving the charger gives false.
        return hasCurrentCharging && (!hasPreviousCharging || hasDoneBatteryStatusChanged);
    }
}
