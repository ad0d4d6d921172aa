/*
 * Runs the Connecting state. Entering it starts a connection for the session's remote assistance
 * id using the context's brand name, and the connect-completed event decides the next state. The
 * event result is first stored on the state as CloudOperationResult. Success moves on to
 * BeforeVisitState, marked Connected with no detection action; any other result goes to
 * BeforeConnectedState carrying that result. Session-closed and turn-off triggers are registered
 * with KeepForNextState.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the Connecting state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class ConnectingStateConfiguration : ConfigureRemoteAssistanceStateBase<ConnectingState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .OnEnter(s => Connect(c, s.SessionContext.RemoteAssistanceId, c.BrandName))
                .Transition<LocalBusinessTierFacade.RemoteAssistanceConnectCompletedEvent>((s, e) =>
                    {
                        s.CloudOperationResult = e.Result;
                        // Each non-Success value is handed to BeforeConnectedState rather than
                        // ErrorState, so ErrorState's constructor checks are never reached from
                        // here.
                        if (e.Result != BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.Success)
                        {
                            return new BeforeConnectedState(s.SessionContext, e.Result);
                        }

                        return new BeforeVisitState(
                            s.SessionContext,
                            BusinessLogic.RemoteAssistanceManager.ConnectionStatus.Connected,
                            BusinessLogic.RemoteAssistanceManager.DetectionResult.NoAction);
                    })
                .KeepForNextState<LocalBusinessTierFacade.SessionClosedEvent>()
                .KeepForNextState<TurnOffCommand>();
        }
    }
}
