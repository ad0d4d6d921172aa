/*
 * Deactivates the remote control on one given port through the legacy manager, using the current
 * session state's session id, and returns Unit without producing a new session state; it runs at
 * Immediate priority, whereas activation runs at High.
 */
using System.Reactive;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Gatt;

internal sealed class DeactivateGattRemoteControlCommand : IDeactivateRemoteControlCommand
{
    private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;

    public DeactivateGattRemoteControlCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
        => _legacyRemoteControlManager = legacyRemoteControlManager;

    public CommandPriority Priority => CommandPriority.Immediate;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, string port, CancellationToken token)
    {
        await _legacyRemoteControlManager.DeactivateAsync(currentSessionState.SessionId, port);
        return Unit.Default;
    }
}
