using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the Error state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class ErrorStateConfiguration : ConfigureRemoteAssistanceStateBase<ErrorState>
    {
        /// <summary>
        /// Configures this state.
        /// </summary>
        /// <param name="c">
        /// The context.
        /// </param>
        /// <returns>
        /// Created configuration entry.
        /// </returns>
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            // In this state, both turn-off and a closed session close the window and turn remote
            // assistance off.
            return CreateConfiguration()
                .Transition<TurnOffCommand>((s, e) => CloseWindowAndTurnOff())
                .Transition<LocalBusinessTierFacade.SessionClosedEvent>((s, e) => CloseWindowAndTurnOff());
        }
    }
}
