/*
 * Defines BeforeTinnitusAcknowledgementState. Acknowledging the warning records it and moves to
 * AudioVideoSelectionState with the same session context. Turning off and a closed session both
 * close the window and turn off.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    [Galmeria.Phoenix.Composition.Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class BeforeTinnitusAcknowledgementStateConfiguration : ConfigureRemoteAssistanceStateBase<BeforeTinnitusAcknowledgementState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .Transition<AcknowledgeTinnitusWarningCommand>((s, e) =>
                {
                    // Records the acknowledgement through the context first, so
                    // IsTinnitusAcknowledgeNeeded is read from the updated service afterwards.
                    context.SetTinnitusAcknowledge();
                    return new AudioVideoSelectionState(s.SessionContext);
                })
                .Transition<TurnOffCommand>((s, e) => CloseWindowAndTurnOff())
                .Transition<SessionClosedEvent>((s, e) => CloseWindowAndTurnOff());
        }

        public override string[] Configurations { get; } = { "Default" };
    }
}
