/*
 * High-priority command that tears down the current session. It disconnects each selected hearing
 * instrument on its port, then asks the session-state factory for a cleared state built from the
 * previous one. Disconnect failures are logged and swallowed, so a cleared state is still returned
 * when the instruments cannot be reached.
 */
using System.Reactive;
using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.MediumDetectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

internal sealed class ReinitializeSessionCommand : IReinitializeSessionCommand
{
    private readonly IHIConnectionManager _connectionManager;
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly IAppLogger<ReinitializeSessionCommand> _logger;

    public ReinitializeSessionCommand(
        IHIConnectionManager connectionManager,
        ISessionStateFactory sessionStateFactory,
        IAppLogger<ReinitializeSessionCommand> logger)
    {
        _connectionManager = connectionManager;
        _sessionStateFactory = sessionStateFactory;
        _logger = logger;
    }

    public CommandPriority Priority => CommandPriority.High;

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, Unit parameter, CancellationToken token)
    {
        // The disconnect is awaited first, so the cleared state is only produced after both sides
        // have been handled.
        await SafeDisconnectAsync(previousSessionState);

        return _sessionStateFactory.ClearSession(previousSessionState);
    }

    private async Task SafeDisconnectAsync(ISessionState previousSessionState)
    {
        try
        {
            // Left and right are disconnected one after the other using the previous session id; a
            // missing side is skipped, so a single-sided session makes one call.
            if (previousSessionState.SelectedHearingInstruments?.Left is not null)
            {
                string port = previousSessionState.SelectedHearingInstruments.Left.Port;
                await _connectionManager.DisconnectAsync(previousSessionState.SessionId, port, DisconnectOption.Default);
            }

            if (previousSessionState.SelectedHearingInstruments?.Right is not null)
            {
                string port = previousSessionState.SelectedHearingInstruments.Right.Port;
                await _connectionManager.DisconnectAsync(previousSessionState.SessionId, port, DisconnectOption.Default);
            }
        }
        catch (Exception ex)
        {
            // Both disconnects share one try, so a failure on the left skips the right; only the
            // exception message is logged.
            _logger.Warning("sessionId: {PreviousSessionId}; infoMessage: problem with disconnect. {exception_Message}", previousSessionState.SessionId, ex.Message);
        }
    }
}
