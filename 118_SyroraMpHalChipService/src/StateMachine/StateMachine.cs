using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// A state and the command applied in it; equal pairs are the same transition.
/// </summary>
internal readonly record struct Transition<TState, TCommand>(TState CurrentState, TCommand Command);

/// <summary>
/// Table-driven state machine: a derived class fills <see cref="StateTransitions"/>, and a command
/// with no entry for the current state is refused.
/// </summary>
internal abstract class StateMachine<TState, TCommand>
{
    private readonly object syncRoot = new();

    protected StateMachine(TState initialState)
    {
        CurrentState = initialState;
    }

    public TState CurrentState { get; private set; }

    protected IDictionary<Transition<TState, TCommand>, TState> StateTransitions { get; set; }

    public TState MoveNext(TCommand command)
    {
        lock (syncRoot)
        {
            var transition = new Transition<TState, TCommand>(CurrentState, command);
            if (!StateTransitions.TryGetValue(transition, out var nextState))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Invalid transition: {0} -> {1}", CurrentState, command));
            }

            CurrentState = nextState;
            return nextState;
        }
    }

    protected abstract void SetupTransitions();
}
