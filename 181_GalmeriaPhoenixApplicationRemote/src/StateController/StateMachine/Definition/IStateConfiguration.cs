/*
 * Describes one state: its type and its enter and exit actions. Transitions are keyed by trigger
 * type and return a new state. Internal actions are also keyed by trigger type but return void.
 * The last list gives trigger types to hold back until the next state.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;

public interface IStateConfiguration<TStateMachineState, TTrigger>
{
    Type ConfiguredStateType { get; }
    ActionDelegate<TStateMachineState> OnEnter { get; }
    ActionDelegate<TStateMachineState> OnExit { get; }
    IReadOnlyDictionary<Type, TransitionDelegate<TStateMachineState, TTrigger>> StateTransitions { get; }
    IReadOnlyDictionary<Type, TriggerActionDelegate<TStateMachineState, TTrigger>> InternalActions { get; }
    IReadOnlyList<Type> TriggersToBeDelayedForNextState { get; }
}
