/*
 * Runs the same configuration update as UpdatingConfigurationState, but a successful result leads
 * on toward a session instead of to LoggingInState. On entry it calls UpdateConfiguration with the
 * state's request id, and only a completion event with a matching id moves it on. A failure goes
 * to ErrorState. A success goes to a tinnitus acknowledgement step or straight to audio and video
 * selection, depending on a flag in the configuration context.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public sealed class UpdatingLoggedInUserConfigurationState : RemoteAssistanceStateBase
    {
        public UpdatingLoggedInUserConfigurationState(Guid requestId)
        {
            RequestId = requestId;
        }

        public Guid RequestId { get; }

        public override string ToString()
        {
            return $"{nameof(UpdatingLoggedInUserConfigurationState)}: [{nameof(RequestId)}: {RequestId}]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class UpdatingLoggedInUserConfigurationStateConfiguration :
        ConfigureRemoteAssistanceStateBase<UpdatingLoggedInUserConfigurationState>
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
                    if (s.RequestId != e.Result.RequestId)
                    {
                        return s;
                    }

                    if(!e.Result.IsSuccessful)
                    { 
                        return new ErrorState(RemoteAssistanceCloudOperationResult.Error);
                    }
                    // The flag is read from the context when the event is handled, not when
                    // Configure ran, because the lambda captures the context.
                    return GetNextStateForSuccessfulLogin(context.IsTinnitusAcknowledgeNeeded);
                });
        }

        /// <summary>
        /// Both outcomes start a new session context built from an empty string.
        /// </summary>
        private RemoteAssistanceStateBase GetNextStateForSuccessfulLogin(bool isTinnitusAcknowledgeNeeded)
        {
            if (isTinnitusAcknowledgeNeeded)
            {
                return new BeforeTinnitusAcknowledgementState(new RemoteAssistanceSessionContext(string.Empty));
            }

            return new AudioVideoSelectionState(new RemoteAssistanceSessionContext(string.Empty));
        }
    }
}
