namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine;

/// <summary>
/// Runs on entering or leaving a state.
/// </summary>
public delegate void ActionDelegate<TStateMachineState>(TStateMachineState state);

/// <summary>
///     Action runs on each trigger execution, or by transition needs during transitions
/// </summary>
public delegate void TriggerActionDelegate<TStateMachineState, TTrigger>(TStateMachineState state,
    TTrigger trigger);

/// <summary>
/// Returns the state the machine moves to for a trigger.
/// </summary>
public delegate TStateMachineState TransitionDelegate<TStateMachineState, TTrigger>(
    TStateMachineState state,
    TTrigger trigger);
