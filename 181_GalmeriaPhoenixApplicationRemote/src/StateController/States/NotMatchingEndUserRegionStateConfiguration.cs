/*
 * Runs the state reached when the end user's region does not match or is missing. Turn-off and
 * session-closed both go through CloseWindowDisconnectAndTurnOff. A disconnect command returns to
 * BeforeConnectedState with a Success result and the same session context. None of these
 * transitions reads the state's MissingRegion flag, so both cases behave the same here.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the NotMatching state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class NotMatchingEndUserRegionStateConfiguration : ConfigureRemoteAssistanceStateBase<NotMatchingEndUserRegionState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .Transition<TurnOffCommand>((s, e) => CloseWindowDisconnectAndTurnOff())
                .Transition<LocalBusinessTierFacade.SessionClosedEvent>((s, e) => CloseWindowDisconnectAndTurnOff())
                .Transition<DisconnectCommand>((s, e) => new BeforeConnectedState(s.SessionContext, BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.Success));
        }
    }
}
