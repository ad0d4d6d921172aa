/*
 * Defines BeforeVisitState. Each session event replaces the state with a new instance that changes
 * one field and keeps the others. A start-visit command calls the manager and enters VisitState,
 * while disconnecting goes through BeforeVisitDisconnectingState. Turning off or a closed session
 * closes the window, disconnects and turns off.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    [Galmeria.Phoenix.Composition.Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class BeforeVisitStateConfiguration : ConfigureRemoteAssistanceStateBase<BeforeVisitState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .Transition<TurnOffCommand>((s, e) => CloseWindowDisconnectAndTurnOff())
                .Transition<SessionClosedEvent>((s, e) => CloseWindowDisconnectAndTurnOff())
                .Transition<DisconnectCommand>((s, e) => new BeforeVisitDisconnectingState(s.SessionContext))
                .Transition<StartVisitCommand>((s, e) =>
                    {
                        // Throws InvalidOperationException before StartVisit is called, so a visit
                        // is never requested while the partner is not connected or the version is
                        // not Run.
                        if (!s.CanStartVisit)
                        {
                            throw new System.InvalidOperationException();
                        }
                        // The visit is requested for the current fitting session id, and the state
                        // moves to VisitState without waiting for the completion event.
                        c.RemoteAssistanceManager.StartVisit(c.FittingSessionId);
                        return new VisitState(s.SessionContext);
                    }
                )
                .Transition<RemoteAssistancePatientSideDetectionResultReceivedEvent>((s, e) => new BeforeVisitState(s.SessionContext, s.PartnerStatus, e.Info.DetectionResult))
                .Transition<RemoteAssistanceStartVisitCompletedEvent>((s, e) => new VisitState(s.SessionContext))
                .Transition<RemoteAssistanceNegotiatedVersionChangedEvent>((s, e) =>
                {
                    // Only a version that passes IsCorrectVersionNegotiated is stored, through
                    // WithNegotiatedVersion, which keeps the partner status and detection result.
                    // Any other version moves to VersionNegotiationErrorState and drops the
                    // session context.
                    if (IsCorrectVersionNegotiated(e.NegotiatedVersion))
                    {
                        return new BeforeVisitState(s.SessionContext.WithNegotiatedVersion(e.NegotiatedVersion), s.PartnerStatus, s.DetectionResult);
                    }

                    return new VersionNegotiationErrorState(e.NegotiatedVersion);
                })
                .Transition<RemoteAssistanceConnectionChangedEvent>((s, e) => HandleConnectionChangedIssue(s, e, s.SessionContext))
                .Transition<RemoteAssistancePartnerConnectionStatusChangedEvent>((s, e) => new BeforeVisitState(s.SessionContext, e.Info.PartnerStatus, s.DetectionResult));
        }
    }
}
