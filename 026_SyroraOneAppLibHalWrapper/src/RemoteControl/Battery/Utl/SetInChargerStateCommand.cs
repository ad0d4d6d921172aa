/*
 * Moves each side's connection status to an in-charger status when its battery reading shows
 * charging, and otherwise keeps the status unchanged. Both sides are worked out first, and the
 * factory then builds the new session state from them. No I/O happens here, so the task is
 * returned already completed.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Utl;

public sealed class SetInChargerStateCommand(ISessionStateFactory factory) : ISetInChargerStateCommand
{
    private readonly ISessionStateFactory _factory = factory;
    public CommandPriority Priority => CommandPriority.Standard;

    public Task<ISessionState> ExecuteAsync(
        ISessionState previousSessionState,
        HiData<BatteryRawData> hiData,
        CancellationToken token)
    {
        ConnectionStatus leftStatus = GetConnectionStatus(previousSessionState.LeftConnectionStatus, hiData.Left!);
        ConnectionStatus rightStatus = GetConnectionStatus(previousSessionState.RightConnectionStatus, hiData?.Right!);

        ISessionState state = _factory.WithConnectionStatusChange(previousSessionState, leftStatus, rightStatus);

        return Task.FromResult(state);
    }

    private ConnectionStatus GetConnectionStatus(ConnectionStatus previousStatus, BatteryRawData rawData)
    {
        // A change needs all three conditions: the instrument is activated, it supports battery
        // service version (2, 0), and a reading is present. A null or false Charging keeps the
        // previous status. If Charging is true and ChargingDone is null, the result is
        // InChargerStatus(activated, false).
        if (previousStatus is ActivatedStatus activated && activated.SupportsService("battery", new(2, 0)) && rawData is not null)
        {
            return rawData.Charging is true
                ? new InChargerStatus(activated, rawData.ChargingDone ?? false)
                : previousStatus;
        }

        return previousStatus;
    }
}
