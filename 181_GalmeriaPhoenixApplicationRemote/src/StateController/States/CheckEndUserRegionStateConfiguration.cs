/*
 * Runs the CheckEndUserRegion step of the remote assistance state machine. On entry it sends a
 * match-region request with a fresh Guid and the session's remote assistance id. When the
 * partner-region-checked event arrives, it stores the result on the state and uses it to pick the
 * next state. A match leads to connecting, a mismatch leads to the not-matching state, a missing
 * region depends on the data location feature, a forgotten password leads to BeforeConnected, and
 * any other value leads to an error state. Session-closed and turn-off triggers are registered
 * with KeepForNextState instead of getting a transition of their own.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Composition;
using LocalBusinessTierFacade = Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class describes the behavior of the state machine when it is in the CheckEndUserRegion state.
    /// </summary>
    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class CheckEndUserRegionStateConfiguration : ConfigureRemoteAssistanceStateBase<CheckEndUserRegionState>
    {
        /// <inheritdoc />
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
            RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration().OnEnter(s => c.RemoteAssistanceManager.SendMatchRegionRequest(Guid.NewGuid(), s.SessionContext.RemoteAssistanceId))
                .Transition<LocalBusinessTierFacade.RemoteAssistancePartnerRegionCheckedEvent>((s, e) =>
                {
                    // The result is kept on the state object before the switch reads it.
                    s.EndUserRegion = e.RegionMatch;
                    switch (s.EndUserRegion)
                    {
                        case BusinessLogic.RemoteAssistanceManager.EndUserRegion.Match:
                            return new ConnectingState(s.SessionContext);
                        case BusinessLogic.RemoteAssistanceManager.EndUserRegion.NotMatch:
                            return new NotMatchingEndUserRegionState(s.SessionContext, false);
                        case BusinessLogic.RemoteAssistanceManager.EndUserRegion.MissingRegion:
                            // With the feature disabled, a missing region is handled like a match:
                            // MissingRegion plus IsDataLocationFeatureDisabled true goes straight
                            // to ConnectingState.
                            if (c.IsDataLocationFeatureDisabled)
                            {
                                return new ConnectingState(s.SessionContext);
                            }

                            // The second argument is true only here; a plain mismatch passes
                            // false.
                            return new NotMatchingEndUserRegionState(s.SessionContext, true);
                        case BusinessLogic.RemoteAssistanceManager.EndUserRegion.UserForgotPassword:
                            return new BeforeConnectedState(s.SessionContext, BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.EndUserForgotPassword);

                        // Any value not listed ends in UnknownError, which ErrorState's
                        // constructor accepts.
                        default:
                            return new ErrorState(BusinessLogic.RemoteAssistanceManager.RemoteAssistanceCloudOperationResult.UnknownError);
                    }
                })
                .KeepForNextState<LocalBusinessTierFacade.SessionClosedEvent>()
                .KeepForNextState<TurnOffCommand>();
        }
    }
}
