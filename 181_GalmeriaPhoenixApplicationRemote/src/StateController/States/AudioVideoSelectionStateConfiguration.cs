/*
 * Defines the triggers handled in AudioVideoSelectionState. Saving the selection returns to
 * BeforeConnectedState with the same session context and a Success result. A navigation failure
 * leads to ErrorState with an Error result, which drops the session context. Turning off and a
 * closed session both close the window and turn off.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    [Galmeria.Phoenix.Composition.Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class AudioVideoSelectionStateConfiguration : ConfigureRemoteAssistanceStateBase<AudioVideoSelectionState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .Transition<SaveAudioVideoSelectionCommand>((s, e) => new BeforeConnectedState(s.SessionContext, RemoteAssistanceCloudOperationResult.Success))
                .Transition<WebView2NavigationFailedCommand>((s, e) => new ErrorState(RemoteAssistanceCloudOperationResult.Error))
                .Transition<TurnOffCommand>((s, e) => CloseWindowAndTurnOff())
                .Transition<SessionClosedEvent>((s, e) => CloseWindowAndTurnOff());
        }

        /// <summary>
        /// Puts this definition in the "Default" configuration set only.
        /// </summary>
        public override string[] Configurations { get; } = { "Default" };
    }
}
