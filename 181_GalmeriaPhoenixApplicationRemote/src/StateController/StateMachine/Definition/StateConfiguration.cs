/*
 * Per-state configuration for a generic state machine. It maps trigger types to transition
 * delegates and to internal actions, lists trigger types to delay until the next state, and holds
 * optional enter and exit actions. The abstract base owns the storage and an untyped Transition,
 * which the builder uses to add all-state transitions. The sealed subclass adds typed fluent
 * methods that wrap typed lambdas in casts to the configured state and trigger types. A trigger
 * type may have at most one transition (Ignore counts as one) and at most one internal action; a
 * second registration throws.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition
{
    public abstract class StateConfiguration<TStateMachineState, TTrigger> : IStateConfiguration<TStateMachineState, TTrigger>
    {
        /// <summary>
        /// Keyed by exact trigger type; Transition and Ignore both write here.
        /// </summary>
        protected readonly Dictionary<Type, TransitionDelegate<TStateMachineState, TTrigger>> stateTransitions = new();
        /// <summary>
        /// Kept apart from transitions, so one trigger can have both; the runner runs the action
        /// first.
        /// </summary>
        protected readonly Dictionary<Type, TriggerActionDelegate<TStateMachineState, TTrigger>> internalActions = new();
        /// <summary>
        /// Not checked for duplicates; the runner only tests Contains, so duplicates have no
        /// effect.
        /// </summary>
        protected readonly List<Type> triggersToBeDelayedForNextState = new();

        protected ActionDelegate<TStateMachineState>? onEnter;
        protected ActionDelegate<TStateMachineState>? onExit;

        public abstract Type ConfiguredStateType { get; }
        /// <summary>
        /// Implemented explicitly because a class cannot have a property and a method with the same
        /// name, and the subclass uses OnEnter and OnExit as fluent methods.
        /// </summary>
        ActionDelegate<TStateMachineState>? IStateConfiguration<TStateMachineState, TTrigger>.OnEnter => onEnter;
        ActionDelegate<TStateMachineState>? IStateConfiguration<TStateMachineState, TTrigger>.OnExit => onExit;
        public IReadOnlyDictionary<Type, TriggerActionDelegate<TStateMachineState, TTrigger>> InternalActions => internalActions;
        public IReadOnlyList<Type> TriggersToBeDelayedForNextState => triggersToBeDelayedForNextState;
        public IReadOnlyDictionary<Type, TransitionDelegate<TStateMachineState, TTrigger>> StateTransitions => stateTransitions;

        public StateConfiguration<TStateMachineState, TTrigger> Transition(Type triggerType, TransitionDelegate<TStateMachineState, TTrigger> transition)
        {
            // triggerType is not bound by a generic constraint, so assignability is checked at run
            // time instead.
            if (!typeof(TTrigger).IsAssignableFrom(triggerType))
            {
                throw new InvalidOperationException($"Invalid trigger type provided. Expected type assignable to {typeof(TTrigger)}, type given: {triggerType}");
            }

            // This also makes Build throw when an all-states transition uses a trigger that a
            // state already handles.
            if (stateTransitions.ContainsKey(triggerType))
            {
                throw new InvalidOperationException($"Trying to ovewrite transition on trigger {triggerType} in state {ConfiguredStateType}");
            }

            stateTransitions.Add(triggerType, transition);

            return this;
        }
    }

    public sealed class StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> : StateConfiguration<TStateMachineState, TTrigger>
        where TConfiguredState : TStateMachineState
    {
        public override Type ConfiguredStateType => typeof(TConfiguredState);

        public StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> OnEnter(Action<TConfiguredState> action)
        {
            // The cast holds because the runner looks up this configuration by the runtime type of
            // the state it passes in.
            onEnter = (s) => action((TConfiguredState)s!);

            return this;
        }

        public StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> OnExit(Action<TConfiguredState> action)
        {
            onExit = (s) => action((TConfiguredState)s!);

            return this;
        }

        public StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> Ignore<TFuncTrigger>()
            where TFuncTrigger : TTrigger
        {
            Type triggerType = typeof(TFuncTrigger);

            if (stateTransitions.ContainsKey(triggerType))
            {
                throw new InvalidOperationException($"Trying to overwrite transition on trigger {triggerType} in state {typeof(TConfiguredState)}");
            }

            // Identity transition: the runner sees the same state, so no exit, enter or change
            // event runs, yet the trigger no longer throws as unhandled.
            stateTransitions.Add(triggerType, (s, t) => s);

            return this;
        }

        public StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> Transition<TFuncTrigger>(Func<TConfiguredState, TFuncTrigger, TStateMachineState> transitionFunction)
            where TFuncTrigger : TTrigger
        {
            Type triggerType = typeof(TFuncTrigger);

            if (stateTransitions.ContainsKey(triggerType))
            {
                throw new InvalidOperationException($"Trying to ovewrite transition on trigger {triggerType} in state {typeof(TConfiguredState)}");
            }

            // Both casts are to the types given here, which match the dictionary key the runner
            // looks up.
            stateTransitions.Add(triggerType, (s, t) => transitionFunction((TConfiguredState)s!, (TFuncTrigger)t!));

            return this;
        }

        public StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> Act<TFuncTrigger>(Action<TConfiguredState, TFuncTrigger> action)
            where TFuncTrigger : TTrigger
        {
            Type triggerType = typeof(TFuncTrigger);

            // Checked against internal actions only; an action and a transition for the same
            // trigger can coexist.
            if (internalActions.ContainsKey(triggerType))
            {
                throw new InvalidOperationException($"Trying to ovewrite action on trigger {triggerType} in state {typeof(TConfiguredState)}");
            }

            internalActions.Add(triggerType, (s, t) => action((TConfiguredState)s!, (TFuncTrigger)t!));

            return this;
        }

        public StateConfiguration<TConfiguredState, TStateMachineState, TTrigger> KeepForNextState<TTriggerToKeep>()
            where TTriggerToKeep : TTrigger
        {
            Type triggerType = typeof(TTriggerToKeep);

            triggersToBeDelayedForNextState.Add(triggerType);

            return this;
        }
    }
}
