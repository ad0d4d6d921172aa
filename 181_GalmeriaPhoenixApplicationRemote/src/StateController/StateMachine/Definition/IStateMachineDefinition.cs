/*
 * Whole machine definition: one configuration per state type, plus trigger types that may be
 * ignored when no state handles them.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;

public interface IStateMachineDefinition<TStateMachineState, TTrigger>
{
    IReadOnlyDictionary<Type, IStateConfiguration<TStateMachineState, TTrigger>> StateConfigurations { get; }
    IReadOnlyList<Type> TriggersToIgnoreIfNotHandled { get; }
}
