/*
 * Holds a finished machine definition: state configurations keyed by state type, and the trigger
 * types that may arrive without being handled. Both arguments are required; null throws
 * ArgumentNullException.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition
{
    public class StateMachineDefinition<TStateMachineState, TTrigger> : IStateMachineDefinition<TStateMachineState, TTrigger>
    {
        public StateMachineDefinition(
            IReadOnlyDictionary<Type, IStateConfiguration<TStateMachineState, TTrigger>> stateConfigurations,
            IReadOnlyList<Type> triggersToIgnoreIfNotHandled)
        {
            StateConfigurations = stateConfigurations ?? throw new ArgumentNullException(nameof(stateConfigurations));
            TriggersToIgnoreIfNotHandled = triggersToIgnoreIfNotHandled ?? throw new ArgumentNullException(nameof(triggersToIgnoreIfNotHandled));
        }

        public IReadOnlyDictionary<Type, IStateConfiguration<TStateMachineState, TTrigger>> StateConfigurations { get; }

        public IReadOnlyList<Type> TriggersToIgnoreIfNotHandled { get; }
    }
}
