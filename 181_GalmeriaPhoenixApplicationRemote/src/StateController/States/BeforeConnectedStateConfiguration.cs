/*
 * Defines BeforeConnectedState. A connect command opens a fresh session, and acknowledging the
 * tinnitus warning goes to the audio and video selection. Turning off and a closed session both
 * close the window and turn off.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    [Galmeria.Phoenix.Composition.Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class BeforeConnectedStateConfiguration : ConfigureRemoteAssistanceStateBase<BeforeConnectedState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .Transition<ConnectCommand>((s, e) =>
                {
                    // When the manager reports no assigned region, the region check is skipped and
                    // the state goes straight to ConnectingState. Both branches build a new
                    // session context from the command's id with null as its second value, so the
                    // current context is not carried over.
                    if (!context.RemoteAssistanceManager.HcpHasRegionAssigned())
                    {
                        return new ConnectingState(new RemoteAssistanceSessionContext(e.RemoteAssistanceId, null));
                    }

                    return new CheckEndUserRegionState(new RemoteAssistanceSessionContext(e.RemoteAssistanceId, null));

                })
                .Transition<AcknowledgeTinnitusWarningCommand>((s, e) =>
                {
                    // Records the acknowledgement before the state changes, the same way
                    // BeforeTinnitusAcknowledgementStateConfiguration does.
                    context.SetTinnitusAcknowledge();
                    return new AudioVideoSelectionState(s.SessionContext);
                })
                .Transition<TurnOffCommand>((s, e) => CloseWindowAndTurnOff())
                .Transition<SessionClosedEvent>((s, e) => CloseWindowAndTurnOff());
        }
    }
}
