/*
 * Runs a reconnect that was started by command. Entering the state starts a connection for the
 * session's remote assistance id with the context's brand name, and the connect-completed event
 * settles the outcome. Failure returns to HcpConnectionLostState with the visit flag kept, where
 * another reconnect command can loop back here. Success resumes VisitState or BeforeVisitState,
 * depending on WasInVisit. Session-closed and turn-off triggers are registered with
 * KeepForNextState.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the HcpManualReconnecting state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class HcpManualReconnectingStateConfiguration : ConfigureRemoteAssistanceStateBase<HcpManualReconnectingState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .OnEnter(s => Connect(c, s.SessionContext.RemoteAssistanceId, c.BrandName))
                .Transition<LocalBusinessTierFacade.RemoteAssistanceConnectCompletedEvent>((s, e) =>
                {
                    if (e.Result != BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.Success)
                    {
                        return new HcpConnectionLostState(s.SessionContext, s.WasInVisit);
                    }

                    // The cast gives the conditional operator one common type,
                    // RemoteAssistanceStateBase, for its two branches.
                    return (s.WasInVisit) ? new VisitState(s.SessionContext)
                        : (RemoteAssistanceStateBase)new BeforeVisitState(s.SessionContext, BusinessLogic.RemoteAssistanceManager.ConnectionStatus.Connected, BusinessLogic.RemoteAssistanceManager.DetectionResult.NoAction);
                })
                .KeepForNextState<LocalBusinessTierFacade.SessionClosedEvent>()
                .KeepForNextState<TurnOffCommand>();
        }
    }
}
