/*
 * Deactivates the remote-control service on one port of the current session, with immediate
 * priority, and returns no value.
 */
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Utl;

public sealed class DeactivateUtlRemoteControlCommand(IMfDServiceManager mfdServiceManager)
    : IDeactivateRemoteControlCommand
{
    public CommandPriority Priority => CommandPriority.Immediate;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, string port,
        CancellationToken token)
    {
        // The session id comes from the current state, while the port is the command parameter.
        await mfdServiceManager.DeactivateAsync(currentSessionState.SessionId, port);
        return Unit.Default;
    }
}
