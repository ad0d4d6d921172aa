/*
 * Runs HcpMissingRegionState, which has no entry action and only three exits, all to OffState. The
 * exits are taken on a CloseMissingRegionCommand, a closed session or a turn-off command. Unlike
 * several other states, it goes to OffState directly rather than through the close-window helpers.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the MissingRegion state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class MissingRegionStateConfiguration : ConfigureRemoteAssistanceStateBase<HcpMissingRegionState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .Transition<CloseMissingRegionCommand>((s, e) => new OffState())
                .Transition<LocalBusinessTierFacade.SessionClosedEvent>((s, e) => new OffState())
                .Transition<TurnOffCommand>((s, e) => new OffState());
        }
    }
}
