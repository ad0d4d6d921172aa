/*
 * Drives the cleanup phase, where two things must finish before OffState is reached: the remote
 * disconnect must complete and the UI toggle must report UIStateOff. Each CleanupState holds the
 * progress of both as read-only values. Each event handled here therefore returns a new
 * CleanupState with the updated pair, returns the same state, or returns OffState once both are
 * done. On entry a disconnect is started only when DisconnectStatus still equals its type's
 * default value; any other value skips the call. Session-closed and turn-off triggers return the
 * same state, so the machine stays in cleanup.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;
using Toggle = Galmeria.Phoenix.Application.RemoteAssistance.Toggle;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the Cleanup state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class CleanupStateConfiguration : ConfigureRemoteAssistanceStateBase<CleanupState>
    {
        /// <inheritdoc/>
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration().OnEnter(s =>
                {
                    if (s.DisconnectStatus == default(RemoteServiceDisconnectStatus))
                    {
                        Disconnect(c, s.DisconnectGuid);
                    }
                })
                .Transition<LocalBusinessTierFacade.RemoteAssistanceDisconnectCompletedEvent>((s, e) =>
                {
                    // The disconnect has finished, so if the UI half was already recorded as done,
                    // both halves are complete.
                    if (s.UICleanupStatus == UICleanupStatus.Done)
                    {
                        return new OffState();
                    }

                    // Otherwise the disconnect is recorded as Disconnected and the UI as still
                    // InProgress, keeping the same DisconnectGuid.
                    return new CleanupState(
                        RemoteServiceDisconnectStatus.Disconnected,
                        UICleanupStatus.InProgress,
                        s.DisconnectGuid);
                })
                .Transition<Toggle.RemoteAssistanceToggleStateChangedEvent>((s, e) =>
                {
                    // Only UIStateOff counts; any other toggle value leaves the state unchanged.
                    if (e.NewRemoteAssistanceToggleState != Toggle.RemoteAssistanceToggleState.UIStateOff)
                    {
                        return s;
                    }
                    
                    // The UI was already recorded as done while the disconnect is still running,
                    // so a repeated UIStateOff changes nothing.
                    if (s.DisconnectStatus == RemoteServiceDisconnectStatus.InProgress
                        && s.UICleanupStatus == UICleanupStatus.Done)
                    {
                        return s;
                    }
                    
                    // The disconnect was already done and the UI is now off, so cleanup is
                    // complete.
                    if (s.DisconnectStatus == RemoteServiceDisconnectStatus.Disconnected)
                    {
                        return new OffState();
                    }

                    // The disconnect is not finished, so the pair is recorded as (InProgress,
                    // Done) and the disconnect-completed event will then lead to OffState.
                    return new CleanupState(
                        RemoteServiceDisconnectStatus.InProgress,
                        UICleanupStatus.Done,
                        s.DisconnectGuid);
                }).Transition<LocalBusinessTierFacade.SessionClosedEvent>((s, e) =>
                {   
                    return s;
                }).Transition<TurnOffCommand>((s, e) =>
                {
                    return s;
                });
        }
    }
}
