/*
 * Runs a state machine definition from an initial state and raises CurrentStateChanged on every
 * change. Trigger either stores the trigger (when the current state's configuration lists its type
 * as delayed) or applies it. After any state change, delayed triggers are replayed from the start
 * of the queue. Applying a trigger looks up the action and transition by the exact runtime types
 * of the state and the trigger, then runs the action and then the transition. When the result is
 * not Equal to the current state, the runner calls the old state's exit, sets the new state (which
 * raises the event), and calls the new state's enter.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Runner
{
    public class StateMachineRunner<TStateMachineState,TTrigger>
    {
        private enum TriggerApplyResult
        {
            NoStateChange,
            StateChange
        }

        private readonly IStateMachineDefinition<TStateMachineState, TTrigger> machineDefinition;

        private TStateMachineState currentState;
        /// <summary>
        /// Set to the initial state too, so it is never unset before the first change.
        /// </summary>
        private TStateMachineState previousState;


        /// <summary>
        /// Held in arrival order; items leave only when ProcessDelayedTriggers applies them.
        /// </summary>
        private List<TTrigger> delayedTriggers = new List<TTrigger>();

        public StateMachineRunner(TStateMachineState initialState, IStateMachineDefinition<TStateMachineState, TTrigger> machineDefinition)
        {
            previousState = initialState;
            currentState = initialState;
            this.machineDefinition = machineDefinition;
        }

        public TStateMachineState PreviousState
        {
            get { return previousState; }
            private set
            {
                previousState = value;
                this.Logger().Info($"Previous state changed to: {previousState}");
            }
        }

        public TStateMachineState CurrentState
        {
            get { return currentState; }
            private set
            {
                // Assigned through the property, so the previous-state log entry comes before the
                // current-state log entry and the event.
                PreviousState = currentState;
                currentState = value;

                this.Logger().Info($"Current state changed to: {currentState}");
                CurrentStateChanged?.Invoke(this, new CurrentStateChangedEventArgs<TStateMachineState>(currentState, previousState));
            }
        }

        public event EventHandler<CurrentStateChangedEventArgs<TStateMachineState>>? CurrentStateChanged;

        public void Trigger(TTrigger trigger)
        {
            if (ShouldDelayTrigger(trigger))
            {
                this.Logger().Debug($"Delaying trigger: {trigger}");
                delayedTriggers.Add(trigger);

                return;
            }

            var result = ApplyTrigger(trigger);

            if (result == TriggerApplyResult.StateChange)
            {
                // A trigger that changes nothing leaves the delay rules unchanged, so the queue is
                // only replayed after a state change.
                ProcessDelayedTriggers(0);
            }
        }

        /// <summary>
        /// Recursive walk over the queue. Example with delayed [A, B], where the new state still
        /// delays A: index 0 skips A, index 1 removes and applies B. If B changes state, the walk
        /// restarts at 0, because the new state may release A. If B does not, it stays at the same
        /// index, which now holds the next item.
        /// </summary>
        private void ProcessDelayedTriggers(int currentTriggerIdx)
        {
            if (currentTriggerIdx >= delayedTriggers.Count)
            {
                return;
            }

            var currentTrigger = delayedTriggers[currentTriggerIdx];

            if (ShouldDelayTrigger(currentTrigger))
            {
                ProcessDelayedTriggers(currentTriggerIdx + 1);

                return;
            }

            delayedTriggers.RemoveAt(currentTriggerIdx);

            var result = ApplyTrigger(currentTrigger);

            if (result == TriggerApplyResult.StateChange)
            {
                ProcessDelayedTriggers(0);
            }
            else
            {
                ProcessDelayedTriggers(currentTriggerIdx);
            }
        }

        private bool ShouldDelayTrigger(TTrigger trigger)
        {
            var triggerType = trigger!.GetType();
            var stateType = currentState!.GetType();

            // Throws KeyNotFoundException when the current state's runtime type has no
            // configuration; lookups use exact types, so a subtype is not matched.
            return machineDefinition.StateConfigurations[stateType]
                .TriggersToBeDelayedForNextState
                .Contains(triggerType);
        }

        private TriggerApplyResult ApplyTrigger(TTrigger trigger)
        {
            this.Logger().Debug($"Applying trigger: {trigger}");

            var stateType = currentState!.GetType();
            var triggerType = trigger!.GetType();

            void ThrowInvalidTrigger()
            {
                throw new InvalidOperationException($"{triggerType} is not expected in state {currentState!.GetType()}, {currentState.ToString()}");
            }

            TriggerActionDelegate<TStateMachineState, TTrigger>? performAction = TryResolveTriggerAction(stateType, triggerType);
            TransitionDelegate<TStateMachineState, TTrigger>? transitionFunction = TryResolveTransition(stateType, triggerType);

            // A trigger with no action and no transition is accepted only when it is a global
            // ignore; it then falls through as no change.
            if (performAction == null && transitionFunction == null && !machineDefinition.TriggersToIgnoreIfNotHandled.Contains(triggerType))
            {
                ThrowInvalidTrigger();
            }

            // The action runs against the state from before the transition.
            performAction?.Invoke(CurrentState, trigger);

            TStateMachineState nextState = transitionFunction != null ? transitionFunction(CurrentState, trigger) : CurrentState;

            // Equals decides: a transition that returns an equal but distinct instance counts as
            // no change and runs no exit or enter.
            if (nextState!.Equals(CurrentState))
            {
                return TriggerApplyResult.NoStateChange;
            }
            else
            {
                // Both handlers are looked up before either runs, so an unconfigured next state
                // type throws before any exit side effect.
                ActionDelegate<TStateMachineState>? onExit = TryResolveOnExit(stateType);

                var nextStateType = nextState.GetType();

                ActionDelegate<TStateMachineState>? onEnter = TryResolveOnEnter(nextStateType);

                onExit?.Invoke(CurrentState);

                // Between exit and enter, the setter records the previous state and raises
                // CurrentStateChanged.
                CurrentState = nextState;

                onEnter?.Invoke(nextState);

                return TriggerApplyResult.StateChange;
            }
        }

        private TriggerActionDelegate<TStateMachineState, TTrigger>? TryResolveTriggerAction(Type stateType, Type triggerType)
        {
            // Missing entries give null, so ApplyTrigger can check both kinds together.
            if (machineDefinition.StateConfigurations[stateType].InternalActions.TryGetValue(triggerType, out var functionToPerform))
            {
                return functionToPerform;
            }

            return null;
        }

        private TransitionDelegate<TStateMachineState, TTrigger>? TryResolveTransition(Type stateType, Type triggerType)
        {
            if (machineDefinition.StateConfigurations[stateType].StateTransitions.TryGetValue(triggerType, out TransitionDelegate<TStateMachineState, TTrigger>? transitionFunc))
            {
                return transitionFunc;
            }

            return null;
        }

        private ActionDelegate<TStateMachineState>? TryResolveOnEnter(Type stateType)
        {
            // May be null when the state has no enter action; ApplyTrigger invokes it with ?.
            return machineDefinition.StateConfigurations[stateType].OnEnter;
        }

        private ActionDelegate<TStateMachineState>? TryResolveOnExit(Type stateType)
        {
            return machineDefinition.StateConfigurations[stateType].OnExit;
        }
    }
}
