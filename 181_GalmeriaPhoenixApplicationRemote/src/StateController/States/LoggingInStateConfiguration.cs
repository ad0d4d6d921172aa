/*
 * Runs the LoggingIn state. On entry it starts a log-on tied to the state's RequestId, and the
 * log-on-completed event chooses the next state from the operation result. Success may store the
 * returned region as the default and then moves on to updating the user configuration. A forgotten
 * password goes to password reset, a missing user region to HcpMissingRegionState, a cancelled
 * log-on to OffState, and any other result to ErrorState. A closed session closes the window and
 * turns off.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the LoggingIn state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class LoggingInStateConfiguration : ConfigureRemoteAssistanceStateBase<LoggingInState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .OnEnter(s => context.RemoteAssistanceManager.LogOnWithRequestId(s.RequestId))
                .Transition<LocalBusinessTierFacade.RemoteAssistanceLogOnRequestCompletedEvent>((s, e) =>
                    {
                        // A completion for any other request id returns the current state, so the
                        // machine keeps waiting for its own result.
                        if (s.RequestId != e.Result.RequestId)
                        {
                            return s;
                        }

                        switch (e.Result.OperationResult)
                        {
                            case BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.Success:
                                // A null or empty region skips the call, leaving the default
                                // region as it was.
                                if (!string.IsNullOrEmpty(e.Result.Region))
                                {
                                    context.SetDefaultRegion(e.Result.Region);
                                }

                                return new UpdatingLoggedInUserConfigurationState(System.Guid.NewGuid());
                            case BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.UserForgotPassword:
                                return new ResetPasswordState(System.Guid.NewGuid());
                            case BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.NoUserRegion:
                                return new HcpMissingRegionState();
                            case BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.UserCanceledLogOn:
                                return new OffState();
                            // UserCanceledLogOn and UserForgotPassword are handled above, so
                            // ErrorState's constructor never receives the two values it rejects.
                            default:
                                return new ErrorState(e.Result.OperationResult);
                        }
                    })
                .Transition<LocalBusinessTierFacade.SessionClosedEvent>((s, e) => CloseWindowAndTurnOff());
        }
    }
}
