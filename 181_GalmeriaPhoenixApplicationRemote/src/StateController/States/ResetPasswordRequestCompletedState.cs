/*
 * Defines the state reached after a password reset request succeeded, keeping that request's id,
 * and exports its transition table as a singleton. From here the user may start another reset or a
 * login, each under a newly generated request id. A closed session or a turn-off moves straight to
 * OffState.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public class ResetPasswordRequestCompletedState : RemoteAssistanceStateBase
    {
        public Guid RequestId { get; }

        public ResetPasswordRequestCompletedState(Guid requestId)
        {
            RequestId = requestId;
        }

        public override string ToString()
        {
            return $"{nameof(ResetPasswordRequestCompletedState)}: [{nameof(RequestId)}: {RequestId}]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class ResetPasswordRequestCompletedStateConfiguration : ConfigureRemoteAssistanceStateBase<ResetPasswordRequestCompletedState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext context)
        {
            // Fresh Guids are used instead of RequestId, so completion events from the earlier
            // request cannot match the new state's request.
            return CreateConfiguration()
                .Transition<ResetPasswordCommand>((s, e) => new ResetPasswordState(Guid.NewGuid()))
                .Transition<ExecuteLoginCommand>((s, e) => new LoggingInState(Guid.NewGuid()))
                .Transition<Galmeria.Phoenix.Application.BusinessTierFacade.SessionClosedEvent>((s, e) => new OffState())
                .Transition<TurnOffCommand>((s, e) => new OffState());
        }
    }
}
