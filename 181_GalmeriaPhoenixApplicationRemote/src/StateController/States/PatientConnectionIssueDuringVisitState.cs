/*
 * Defines the state for a visit whose partner connection has dropped out of Connected, and exports
 * its transition table as a singleton configuration. The state keeps the partner's latest reported
 * status and the session context it shares with VisitState. Closing the session or a turn-off
 * command ends the visit before shutting down. A partner status update returns to VisitState once
 * the partner is connected again, and otherwise re-enters this state with the new status.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    using ConnectionStatus = Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConnectionStatus;
    public sealed class PatientConnectionIssueDuringVisitState : RemoteAssistanceStateBase
    {
        public PatientConnectionIssueDuringVisitState(ConnectionStatus patientConnectionStatus,
            RemoteAssistanceSessionContext sessionContext)
        {
            PatientConnectionStatus = patientConnectionStatus;
            // Later transitions pass this context on to VisitState or to a new instance of this
            // state, so a null context throws here.
            SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        public ConnectionStatus PatientConnectionStatus { get; }
        public RemoteAssistanceSessionContext SessionContext { get; }

        public override string ToString()
        {
            return $"{nameof(PatientConnectionIssueDuringVisitState)}: [{nameof(SessionContext)}: {SessionContext}, {nameof(PatientConnectionStatus)}: {PatientConnectionStatus}" + "]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class PatientConnectionIssueDuringVisitStateConfiguration :
        ConfigureRemoteAssistanceStateBase<PatientConnectionIssueDuringVisitState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .Transition<SessionClosedEvent>((s, e) =>
                {
                    // EndVisit runs before the shutdown state is built, and the turn-off branch
                    // below keeps the same order.
                    EndVisit(c);
                    return CloseWindowDisconnectAndTurnOff();
                })
                .Transition<TurnOffCommand>((s, e) =>
                {
                    EndVisit(c);
                    return CloseWindowDisconnectAndTurnOff();
                })
                .Transition<RemoteAssistanceConnectionChangedEvent>((s, e) =>
                    HandleConnectionChangedIssue(s, e, s.SessionContext, true))
                .Transition<RemoteAssistancePartnerConnectionStatusChangedEvent>((s, e) =>
                {
                    if (e.Info.PartnerStatus == ConnectionStatus.Connected)
                        return new VisitState(s.SessionContext);
                    
                    // Any status other than Connected yields a fresh instance with the newest
                    // status, so a second non-connected update replaces the first status value.
                    return new PatientConnectionIssueDuringVisitState(e.Info.PartnerStatus, s.SessionContext);
                });
        }
    }
}
