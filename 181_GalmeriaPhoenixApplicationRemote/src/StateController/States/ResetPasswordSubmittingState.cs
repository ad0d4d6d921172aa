/*
 * Sends a password reset request on entry and then waits for a completion event with the same
 * request id. Success leads to ResetPasswordRequestCompletedState. The three listed failure codes
 * return to ResetPasswordState with that code, and a closed session goes to OffState.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public class ResetPasswordSubmittingState : RemoteAssistanceStateBase
    {
        public Guid RequestId { get; }
        public string Email { get; }

        public ResetPasswordSubmittingState(Guid requestId, string email)
        {
            RequestId = requestId;
            Email = email;
        }

        public override string ToString()
        {
            return $"{nameof(ResetPasswordSubmittingState)}: [{nameof(RequestId)}: {RequestId},{nameof(Email)}: {Email}]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class ResetPasswordSubmittingStateConfiguration : ConfigureRemoteAssistanceStateBase<ResetPasswordSubmittingState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .OnEnter(s =>
                {
                    // The request is sent when the state is entered, using the id and email the
                    // state was built with.
                    context.RemoteAssistanceManager.SendPasswordResetRequest(s.RequestId, s.Email);
                })
                .Transition<SessionClosedEvent>((s, e) => new OffState())
                .Transition<RemoteAssistancePasswordResetRequestCompletedEvent>((s, e) =>
                {
                    // Completions for other requests, such as an earlier one still arriving, are
                    // ignored by staying in the current state.
                    if (s.RequestId != e.Result.RequestId)
                    {
                        return s;
                    }

                    if (e.Result.ResponseCode == RemoteAssistancePasswordResetResponseCode.Success) 
                    {
                        return new ResetPasswordRequestCompletedState(s.RequestId);
                    }
                    else if(e.Result.ResponseCode == RemoteAssistancePasswordResetResponseCode.InvalidEmail ||
                            e.Result.ResponseCode == RemoteAssistancePasswordResetResponseCode.EmailNotFound ||
                            e.Result.ResponseCode == RemoteAssistancePasswordResetResponseCode.ExceededRequestLimit)
                    {
                        return new ResetPasswordState(s.RequestId, e.Result.ResponseCode);
                    }
                    // Any other response code leaves the state unchanged, so the machine keeps
                    // waiting here.
                    return s;
                });
        }
    }
}
