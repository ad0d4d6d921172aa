/*
 * Asks the remote assistance manager to update the configuration when this state is entered, then
 * waits for a completion event with the same request id. A successful update continues to
 * LoggingInState under a new request id. A failure leads to ErrorState with the generic error
 * result, and a closed session goes to OffState.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public sealed class UpdatingConfigurationState : RemoteAssistanceStateBase
    {
        public UpdatingConfigurationState(Guid requestId)
        {
            RequestId = requestId;
        }

        public Guid RequestId { get; }

        public override string ToString()
        {
            return $"{nameof(UpdatingConfigurationState)}: [{nameof(RequestId)}: {RequestId}]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class UpdatingConfigurationStateConfiguration :
        ConfigureRemoteAssistanceStateBase<UpdatingConfigurationState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
            .OnEnter(s =>
             {
                 context.RemoteAssistanceManager.UpdateConfiguration(s.RequestId);
             })
            .Transition<SessionClosedEvent>((s, e) => new OffState())
            .Transition<RemoteAssistanceUpdateConfigurationCompletedEvent>((s, e) =>
            {
                // A completion for a different request id leaves this state as it is.
                if (s.RequestId != e.Result.RequestId)
                {
                    return s;
                }

                // The cast gives both branches of the conditional a common type, because
                // LoggingInState and ErrorState are different classes.
                return e.Result.IsSuccessful
                    ? new LoggingInState(Guid.NewGuid())
                    : (RemoteAssistanceStateBase) new ErrorState(RemoteAssistanceCloudOperationResult.Error);
            });
        }
    }
}
