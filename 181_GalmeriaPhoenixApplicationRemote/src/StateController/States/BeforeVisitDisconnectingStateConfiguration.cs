/*
 * Defines BeforeVisitDisconnectingState. Entering the state starts the disconnect, and the
 * completion event returns to BeforeConnectedState with Success and the same session context.
 * Turn-off and session-closed triggers are kept for the next state. The other triggers
 * BeforeVisitState reacts to are ignored while the disconnect runs.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    [Galmeria.Phoenix.Composition.Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class BeforeVisitDisconnectingStateConfiguration : ConfigureRemoteAssistanceStateBase<BeforeVisitDisconnectingState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .OnEnter(s =>
                {
                    // Runs on entry, so the disconnect starts as soon as the state is reached;
                    // Guid.Empty is passed as the identifier.
                    Disconnect(c, System.Guid.Empty);
                })
                .Transition<RemoteAssistanceDisconnectCompletedEvent>((s, e) => new BeforeConnectedState(s.SessionContext, RemoteAssistanceCloudOperationResult.Success))
                .KeepForNextState<SessionClosedEvent>()
                .KeepForNextState<TurnOffCommand>()
                .Ignore<DisconnectCommand>()
                .Ignore<StartVisitCommand>()
                .Ignore<RemoteAssistancePatientSideDetectionResultReceivedEvent>()
                .Ignore<RemoteAssistanceStartVisitCompletedEvent>()
                .Ignore<RemoteAssistanceNegotiatedVersionChangedEvent>()
                .Ignore<RemoteAssistanceConnectionChangedEvent>()
                .Ignore<RemoteAssistancePartnerConnectionStatusChangedEvent>();
        }
    }
}
