/*
 * Handles the automatic reconnect after the HCP connection drops. Nothing is called on entry; the
 * state only waits for connection-changed events. A Connected status resumes where the session
 * was: VisitState when WasInVisit is true, otherwise BeforeVisitState marked Connected with no
 * detection action. Any other status goes to HandleConnectionChangedIssue. Session-closed and
 * turn-off triggers are registered with KeepForNextState.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the HcpAutoReconnect state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class HcpAutoReconnectStateConfiguration : ConfigureRemoteAssistanceStateBase<HcpAutoReconnectState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .Transition<LocalBusinessTierFacade.RemoteAssistanceConnectionChangedEvent>((s, e) =>
                {
                    if (e.Status.Status == Galmeria.RemoteAssistance.CloudSessionInterface.RemoteAssistanceConnectionStatus.Connected)
                    {
                        if (s.WasInVisit)
                        {
                            return new VisitState(s.SessionContext);
                        }
                        else
                        {
                            return new BeforeVisitState(s.SessionContext, BusinessLogic.RemoteAssistanceManager.ConnectionStatus.Connected, BusinessLogic.RemoteAssistanceManager.DetectionResult.NoAction);
                        }
                    }
                    
                    // Each non-Connected status is delegated to the shared helper, with the event,
                    // the session context and the WasInVisit flag passed on unchanged.
                    return HandleConnectionChangedIssue(s, e, s.SessionContext, s.WasInVisit);
                })
                .KeepForNextState<LocalBusinessTierFacade.SessionClosedEvent>()
                .KeepForNextState<TurnOffCommand>();
        }
    }
}
