/*
 * Runs the Off state, where a start command begins a new run at BeforeLoggedInState. A closed
 * session returns the same state, so the machine stays off. A turn-off command is registered with
 * Ignore, since the machine is already off.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the Off state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class OffStateConfiguration : ConfigureRemoteAssistanceStateBase<OffState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .Transition<StartCommand>((s, e) => new BeforeLoggedInState())
                .Transition<LocalBusinessTierFacade.SessionClosedEvent>((s, e) => s)
                .Ignore<TurnOffCommand>();
        }
    }
}
