/*
 * Runs the state entered after the HCP connection is lost, which waits for a command. A reconnect
 * command moves to HcpManualReconnectingState, and a closed session closes the window and turns
 * off. A turn-off command uses the helper variant whose name adds a disconnect step.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the HcpConnectionLost state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class HcpConnectionLostStateConfiguration : ConfigureRemoteAssistanceStateBase<HcpConnectionLostState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .Transition<ReconnectCommand>((s, e) =>
                {
                    // WasVisitStarted becomes the next state's WasInVisit, so a successful manual
                    // reconnect returns to VisitState when a visit had begun.
                    return new HcpManualReconnectingState(s.SessionContext, s.WasVisitStarted);
                })
                .Transition<LocalBusinessTierFacade.SessionClosedEvent>((s, e) => CloseWindowAndTurnOff())
                .Transition<TurnOffCommand>((s, e) => CloseWindowDisconnectAndTurnOff());
        }
    }
}
