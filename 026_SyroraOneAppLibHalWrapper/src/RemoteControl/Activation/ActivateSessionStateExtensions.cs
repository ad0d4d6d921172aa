/*
 * Runs one async operation on each hearing instrument whose connection status is exactly
 * ConnectedStatus, passing the session id, and collects the results into an array.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;

public static class ActivateSessionStateExtensions
{
    public static Task<T[]> ExecuteActivateParallelAsync<T>(
        this ISessionState sessionState,
        Func<string, IHearingInstrument, Task<T>> operation)
    {
        // Instruments in any other status are left out.
        var connectedHisWithStatus = sessionState.GetHisWithStatusByCondition(status => status.IsReadyToActivate());

        return connectedHisWithStatus.ForEachParallelAsync(hi => operation(sessionState.SessionId, hi));
    }

    public static bool IsReadyToActivate(this ConnectionStatus status)
    {
        // Other status types, including statuses that are only partly connected, do not count as
        // ready to activate.
        return status.IsStatusExactly<ConnectedStatus>();
    }
}
