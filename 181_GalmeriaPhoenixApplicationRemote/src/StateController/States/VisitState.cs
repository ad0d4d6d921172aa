/*
 * Represents a running visit with its session context and exports its transition table as a
 * singleton. A partner status change away from Connected moves to
 * PatientConnectionIssueDuringVisitState, which can return here. Version negotiation changes go
 * through MoveToErrorIfWrongVersion, and local connection changes use the shared connection
 * handler. Session close and turn-off both end the visit before shutting down.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    using ConnectionStatus = Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.ConnectionStatus;
    public sealed class VisitState : RemoteAssistanceStateBase
    {
        public VisitState(RemoteAssistanceSessionContext sessionContext)
        {
            // Null is rejected because the context is carried into the connection-issue state and
            // into the connection handler.
            SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        public RemoteAssistanceSessionContext SessionContext { get; }

        public override string ToString()
        {
            return $"{nameof(VisitState)}: [{nameof(SessionContext)}: {SessionContext}, " +
                   "]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class VisitStateConfiguration : ConfigureRemoteAssistanceStateBase<VisitState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .Transition<RemoteAssistanceConnectionChangedEvent>((s, e) =>
                    HandleConnectionChangedIssue(s, e, s.SessionContext, true))
                .Transition<RemoteAssistanceNegotiatedVersionChangedEvent>(MoveToErrorIfWrongVersion)
                .Transition<RemoteAssistancePartnerConnectionStatusChangedEvent>((s, e) =>
                {
                    // Every non-connected status goes to the connection-issue state and carries
                    // the status along, for example a status that is neither Connected nor
                    // unchanged.
                    if (e.Info.PartnerStatus != ConnectionStatus.Connected)
                    {
                        return new PatientConnectionIssueDuringVisitState(e.Info.PartnerStatus, s.SessionContext);
                    }

                    // A Connected update while the visit is running keeps the current state.
                    return s;
                })
                .Transition<SessionClosedEvent>((s, e) =>
                {
                    // Ending the visit comes first, then the shutdown state is returned. The
                    // turn-off branch repeats this order.
                    EndVisit(c);
                    return CloseWindowDisconnectAndTurnOff();
                })
                .Transition<TurnOffCommand>((s, e) =>
                {
                    EndVisit(c);
                    
                    return CloseWindowDisconnectAndTurnOff();
                });
        }
    }
}
