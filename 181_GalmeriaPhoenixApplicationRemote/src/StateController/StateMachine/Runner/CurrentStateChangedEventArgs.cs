/*
 * Carries the state a state machine has just entered, together with the state it left, as the data
 * for a notification that the current state changed.
 */
using System;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Runner
{
    public class CurrentStateChangedEventArgs<TStateMachineState> : EventArgs
    {
        public TStateMachineState CurrentState { get; }
        public TStateMachineState PreviousState { get; }

        public CurrentStateChangedEventArgs(
            TStateMachineState currentState,
            TStateMachineState previousState)
        {
            CurrentState = currentState;
            PreviousState = previousState;
        }
    }
}
