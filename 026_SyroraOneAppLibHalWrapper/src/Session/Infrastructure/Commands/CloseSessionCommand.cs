/*
 * Closes a session in two steps: it first closes the connection to each selected hearing
 * instrument, then closes the session itself, and returns a fresh empty state from the factory.
 */
using System.Reactive;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

internal sealed class CloseSessionCommand(
    ISessionStateFactory sessionStateFactory,
    IHIConnectionManager hiConnectionManager,
    IAppLogger<CloseSessionCommand> logger)
    : ICloseSessionCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, Unit parameter,
        CancellationToken token)
    {
        // Instrument connections are closed before the session. A failure there is only logged, so
        // the session close below still runs.
        await SafeCloseConnectionAsync(previousSessionState);
        // There is no catch here, so if this throws, no empty state is returned.
        await hiConnectionManager.CloseSessionAsync(previousSessionState.SessionId);
        return sessionStateFactory.CreateEmpty();
    }

    private async Task SafeCloseConnectionAsync(ISessionState previousSessionState)
    {
        try
        {
            logger.Information("Closing connection with hearing aids...");
            // Each instrument is closed by its port under the previous session's id.
            await previousSessionState.SelectedHearingInstruments.GetHearingInstruments()
                .ForEachParallelAsync(hi => hiConnectionManager.CloseAsync(previousSessionState.SessionId, hi.Port));
        }
        catch (Exception ex)
        {
            logger.Warning(ex, "SafeCloseConnectionAsync: Cannot close connection with at least one hearing aid");
        }
    }
}
