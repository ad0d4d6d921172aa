/*
 * Activates the remote control on each hearing instrument of a session and returns a new session
 * state with updated connection statuses. ExecuteAsync first subscribes to legacy events, then
 * hands ActivateAsync to the previous state's parallel activation helper. Each ActivateAsync call
 * reports its instrument's side on success or null on failure. Sides reported as activated get a
 * fresh ActivatedStatus, the others keep the status held in the tracker's current state, and the
 * factory builds the result from that state.
 */
using System.Reactive;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Gatt;

internal sealed class ActivateGattRemoteControlCommand : IActivateRemoteControlCommand
{
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;
    private readonly ILegacyEventSource _legacyEvents;
    private readonly IAppLogger<ActivateGattRemoteControlCommand> _logger;
    private readonly ISessionStateTracker _sessionStateTracker;

    public ActivateGattRemoteControlCommand(ISessionStateFactory sessionStateFactory,
                                            ILegacyRemoteControlManager legacyRemoteControlManager,
                                            ILegacyEventSource legacyEvents,
                                            IAppLogger<ActivateGattRemoteControlCommand> logger,
                                            ISessionStateTracker sessionStateTracker)
    {
        _sessionStateFactory = sessionStateFactory;
        _legacyRemoteControlManager = legacyRemoteControlManager;
        _legacyEvents = legacyEvents;
        _logger = logger;
        _sessionStateTracker = sessionStateTracker;
    }

    public CommandPriority Priority => CommandPriority.High;

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, Unit parameter, CancellationToken token)
    {
        _legacyEvents.SubscribeToEvents();
        var activatedSides = await previousSessionState.ExecuteActivateParallelAsync(ActivateAsync);
        // Example: if only the right instrument activates, activatedSides contains only Right, so
        // left keeps the tracker's current LeftConnectionStatus while right becomes
        // ActivatedStatus(null).
        var leftConnectionStatus = activatedSides.Contains(Side.Left)
                                       ? new ActivatedStatus(null)
                                       : _sessionStateTracker.CurrentState.LeftConnectionStatus;
        var rightConnectionStatus = activatedSides.Contains(Side.Right)
                                        ? new ActivatedStatus(null)
                                        : _sessionStateTracker.CurrentState.RightConnectionStatus;
        // The base state is the tracker's current state read at this point, not
        // previousSessionState, so all fields besides the two statuses come from whatever the
        // tracker holds after activation finished.
        return _sessionStateFactory.WithConnectionStatusChange(_sessionStateTracker.CurrentState, leftConnectionStatus, rightConnectionStatus);
    }

    /// <summary>
    /// Returns the instrument's side on success; any exception from the check, deactivation or
    /// activation is logged and reported as null instead of being thrown.
    /// </summary>
    private async Task<Side?> ActivateAsync(string sessionId, IHearingInstrument instrument)
    {
        try
        {
            _logger.LogOperationStarted();
            var isActivated = await _legacyRemoteControlManager.IsActivatedAsync(sessionId, instrument.Port);
            // A port that is already active is first deactivated and then activated again, so
            // running this command twice re-activates the port rather than skipping it.
            if (isActivated)
            {
                _logger.LogOperationEnded("Remote control is already activated. Deactivating...");
                await _legacyRemoteControlManager.DeactivateAsync(sessionId, instrument.Port);
            }

            await _legacyRemoteControlManager.ActivateAsync(sessionId, instrument.Port);
            _logger.LogOperationEnded("Activated RemoteControl");
            return instrument.Side;
        }
        catch (Exception e)
        {
            _logger.LogOperationFailed(e);
            return null;
        }
    }
}
