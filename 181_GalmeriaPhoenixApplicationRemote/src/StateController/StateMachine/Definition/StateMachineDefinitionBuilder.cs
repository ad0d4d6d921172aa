/*
 * Fluent builder for a state machine definition. It collects one configuration per state type,
 * trigger types to ignore globally, and transitions that apply in every state. Configure returns
 * the existing configuration for a state or creates and adds one. Build writes the all-states
 * transitions into each collected configuration and wraps the dictionary and ignore list in a
 * StateMachineDefinition. Because Build changes the configurations themselves, a second Build with
 * all-states transitions throws on the duplicate triggers.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition
{
    public class StateMachineDefinitionBuilder<TStateMachineState, TTrigger>
    {
        private readonly Dictionary<Type, IStateConfiguration<TStateMachineState, TTrigger>> stateConfigurations = new ();
        /// <summary>
        /// Applied only in Build, so they reach configurations added both before and after the call
        /// that registered them.
        /// </summary>
        private readonly List<AllStateTransition> allStateTransitions = new ();
        private readonly List<Type> globalIgnores = new();

        public StateMachineDefinitionBuilder<TStateMachineState, TTrigger> AddConfiguration(IStateConfiguration<TStateMachineState, TTrigger> configuration)
        {
            // Only one configuration is allowed per state type.
            if (stateConfigurations.ContainsKey(configuration.ConfiguredStateType))
            {
                throw new InvalidOperationException($"State {configuration.ConfiguredStateType} already has a configuration.");
            }

            stateConfigurations.Add(configuration.ConfiguredStateType, configuration);

            return this;
        }

        public StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> Configure<TConfiguredState>()
                where TConfiguredState : TStateMachineState
        {
            var type = typeof(TConfiguredState);

            if (stateConfigurations.TryGetValue(type, out var existingConfiguration))
            {
                // The cast fails with InvalidCastException if an IStateConfiguration of another
                // class was added for this type through AddConfiguration.
                return (StateConfiguration<TConfiguredState, TStateMachineState, TTrigger>)existingConfiguration;
            }
            else
            {
                var newConfiguration = new StateConfiguration<TConfiguredState, TStateMachineState, TTrigger>();
                AddConfiguration(newConfiguration);

                return newConfiguration;
            }
        }

        public StateMachineDefinitionBuilder<TStateMachineState, TTrigger> GlobalIgnore<TIgnoredTrigger>()
            where TIgnoredTrigger : TTrigger
        {
            var type = typeof(TIgnoredTrigger);

            // Repeated calls for the same trigger type add it only once.
            if (!globalIgnores.Contains(type))
            {
                globalIgnores.Add(type);
            }

            return this;
        }

        public StateMachineDefinitionBuilder<TStateMachineState, TTrigger> AllStatesTransition<TFuncTrigger>(Func<TStateMachineState, TFuncTrigger, TStateMachineState> transitionFunction)
            where TFuncTrigger : TTrigger
        {
            // The typed function is wrapped as an untyped delegate so the base Transition can
            // store it; the trigger type check runs there during Build.
            allStateTransitions.Add(new AllStateTransition(typeof(TFuncTrigger), (s, t) => transitionFunction(s, (TFuncTrigger)t!)));

            return this;
        }

        public IStateMachineDefinition<TStateMachineState, TTrigger> Build()
        {
            if(allStateTransitions.Count > 0)
            {
                foreach(var configuration in stateConfigurations)
                {
                    // Every configuration must derive from the abstract StateConfiguration base,
                    // or this cast throws.
                    var stateFlowDefinitionBase = (StateConfiguration<TStateMachineState, TTrigger>)configuration.Value;

                    foreach(var allStateTransition in allStateTransitions)
                    {
                        // Throws InvalidOperationException if the state already has a transition,
                        // or an Ignore, for this trigger type.
                        stateFlowDefinitionBase.Transition(allStateTransition.TriggerType, allStateTransition.TransitionDelegate);
                    }
                }
            }

            return new StateMachineDefinition<TStateMachineState, TTrigger>(stateConfigurations, globalIgnores);
        }

        /// <summary>
        /// Pairs a trigger type with its untyped transition until Build copies it into each state.
        /// </summary>
        private class AllStateTransition
        {
            public AllStateTransition(Type triggerType, TransitionDelegate<TStateMachineState, TTrigger> transitionDelegate)
            {
                TriggerType = triggerType ?? throw new ArgumentNullException(nameof(triggerType));
                TransitionDelegate = transitionDelegate ?? throw new ArgumentNullException(nameof(transitionDelegate));
            }

            public Type TriggerType { get; }

            public TransitionDelegate<TStateMachineState, TTrigger> TransitionDelegate { get; }
        }
    }
}
