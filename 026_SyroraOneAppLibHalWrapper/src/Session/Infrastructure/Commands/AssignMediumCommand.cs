/*
 * Assigns the medium described by a configuration string to the current session through the
 * connection manager, and returns Unit because the session state is left as it was.
 */
using System.Reactive;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

internal sealed class AssignMediumCommand(IHIConnectionManager hiConnectionManager)
    : IAssignMediumCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, string configuration,
        CancellationToken token)
    {
        // There is no catch here, so a failure from the manager reaches the caller.
        await hiConnectionManager.AssignMediumAsync(currentSessionState.SessionId, configuration, token);
        return Unit.Default;
    }
}
