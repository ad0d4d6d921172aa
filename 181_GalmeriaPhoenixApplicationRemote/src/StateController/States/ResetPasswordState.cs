/*
 * Defines the state that waits for the user to submit an email for a password reset. It holds the
 * request id and, after a failed attempt, the response code that sent the user back here.
 * Submitting an email moves to ResetPasswordSubmittingState, and a closed session or a turn-off
 * leads to OffState.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public class ResetPasswordState : RemoteAssistanceStateBase
    {
        public Guid RequestId { get; }
        /// <summary>
        /// Null on first entry. ResetPasswordSubmittingState sets it to InvalidEmail, EmailNotFound
        /// or ExceededRequestLimit when it returns here.
        /// </summary>
        public RemoteAssistancePasswordResetResponseCode? PasswordResetResponseCode { get; }

        public ResetPasswordState(Guid requestId, RemoteAssistancePasswordResetResponseCode? passwordResetResponseCode = null)
        {
            RequestId = requestId;
            PasswordResetResponseCode = passwordResetResponseCode;
        }

        public override string ToString()
        {
            return $"{nameof(ResetPasswordState)}: [{nameof(RequestId)}: {RequestId},{nameof(PasswordResetResponseCode)}: {PasswordResetResponseCode}]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class ResetPasswordStateConfiguration : ConfigureRemoteAssistanceStateBase<ResetPasswordState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext context)
        {
            // Passing the same request id on lets the submitting state match its completion event
            // to this request.
            return CreateConfiguration()
                .Transition<SubmitEmailCommand>((s, e) => new ResetPasswordSubmittingState(s.RequestId, e.Email))
                .Transition<SessionClosedEvent>((s, e) => new OffState())
                .Transition<TurnOffCommand>((s, e) => new OffState());
        }
    }
}
