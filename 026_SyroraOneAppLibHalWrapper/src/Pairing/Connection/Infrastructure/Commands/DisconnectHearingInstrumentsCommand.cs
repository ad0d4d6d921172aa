/*
 * Disconnects the given ports in the session and marks as disconnected each selected side whose
 * port was listed. All disconnect calls are started together and awaited as a group, and each
 * failure is logged as a warning and swallowed. The side statuses are then set from the port list
 * alone, whether or not the individual disconnect succeeded.
 */
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

internal sealed class DisconnectHearingInstrumentsCommand :
    IDisconnectHearingInstrumentsCommand
{
    private readonly IHIConnectionManager _connectionManager;
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly IAppLogger<DisconnectHearingInstrumentsCommand> _logger;

    public DisconnectHearingInstrumentsCommand(
        IHIConnectionManager connectionManager,
        ISessionStateFactory sessionStateFactory,
        IAppLogger<DisconnectHearingInstrumentsCommand> appLogger)
    {
        _connectionManager = connectionManager;
        _sessionStateFactory = sessionStateFactory;
        _logger = appLogger;
    }

    public CommandPriority Priority => CommandPriority.Immediate;

    private async Task PerformDisconnect(string sessionId, string port)
    {
        try
        {
            await _connectionManager.DisconnectAsync(sessionId, port, DisconnectOption.None);
        }
        catch (Exception)
        {
            // Only the session id and port are logged; the exception itself is dropped.
            _logger.Warning(
                "Cannot disconnect hearing aid. SessionId: {sessionId}, port: {port}", sessionId, port);
        }
    }

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, IEnumerable<string> ports,
        CancellationToken token)
    {
        // The ports are materialised once, so the disconnect calls and the Contains checks below
        // use the same snapshot and the input is not enumerated twice.
        var portsToDisconnect = ports.ToArray();
        var executeTasks = portsToDisconnect.Select(port => PerformDisconnect(previousSessionState.SessionId, port));
        // An empty port list makes no calls and leaves both statuses unchanged, though a state is
        // still produced through the factory.
        await Task.WhenAll(executeTasks);

        var leftStatus = previousSessionState.LeftConnectionStatus;
        var rightStatus = previousSessionState.RightConnectionStatus;

        // With no left instrument selected the port is null, which matches only if the list
        // contains null.
        if (portsToDisconnect.Contains(previousSessionState.SelectedHearingInstruments.Left?.Port))
        {
            leftStatus = new DisconnectedStatus();
        }

        if (portsToDisconnect.Contains(previousSessionState.SelectedHearingInstruments.Right?.Port))
        {
            rightStatus = new DisconnectedStatus();
        }
        var sessionState = _sessionStateFactory.WithConnectionStatusChange(previousSessionState, leftStatus, rightStatus);
        return sessionState;
    }
}
