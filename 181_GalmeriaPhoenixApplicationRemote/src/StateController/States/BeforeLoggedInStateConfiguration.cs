/*
 * Defines two sets of transitions for BeforeLoggedInState, chosen by configuration name. Under
 * "Default", login goes to UpdatingConfigurationState, and a closed session or turn-off goes to
 * OffState. Under "BATTests", login jumps straight to BeforeConnectedState with an empty remote
 * assistance id and a Success result, skipping configuration update and connection. This set
 * defines no TurnOffCommand transition.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    [Galmeria.Phoenix.Composition.Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class BeforeLoggedInStateConfiguration : ConfigureRemoteAssistanceStateBase<BeforeLoggedInState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext context)
        {
            return CreateConfiguration()
                .Transition<ExecuteLoginCommand>((s, e) => new UpdatingConfigurationState(Guid.NewGuid()))
                .Transition<SessionClosedEvent>((s, e) => new OffState())
                .Transition<TurnOffCommand>((s, e) => new OffState());
        }

        public override string[] Configurations { get; } = { "Default" };
    }

    /// <summary>
    /// Configuration used for ATS/BAT tests
    /// </summary>
    [Galmeria.Phoenix.Composition.Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class BeforeLoggedInStateBATTestsConfiguration : ConfigureRemoteAssistanceStateBase<BeforeLoggedInState>
    {
        /// <summary>
        /// A closed session still leads to OffState here.
        /// </summary>
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext context)
        {
            // Uses an empty string as the remote assistance id, so the session context starts
            // without a real id.
            return CreateConfiguration()
                .Transition<ExecuteLoginCommand>((s, e) => new BeforeConnectedState(new RemoteAssistanceSessionContext(string.Empty, null), RemoteAssistanceCloudOperationResult.Success))
                .Transition<SessionClosedEvent>((s, e) => new OffState());
        }

        /// <summary>
        /// Placed in the "BATTests" configuration set only.
        /// </summary>
        public override string[] Configurations { get; } = { "BATTests" };
    }
}
