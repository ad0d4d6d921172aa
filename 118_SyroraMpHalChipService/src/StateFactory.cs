/*
 * Builds the state object for a requested ChipControllerState. Context specific to each call comes
 * from the caller, and four services injected once at construction are shared by every state it
 * creates. Each call returns a new instance, and nothing is cached or reused between transitions.
 */
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.LoggingInterface;
using System;

namespace Syrora.MpHal.ChipService;

internal class StateFactory : IStateFactory
{
    /// <summary>
    /// These four services are passed unchanged to every state; the constructor stores them without
    /// null checks.
    /// </summary>
    private readonly ITransitionStrategyFactory transitionStrategyFactory;
    private readonly IExecutionContextFactory executionContextFactory;
    private readonly ILoggerProvider loggerProvider;
    private readonly ICommandExecutionValidator commandExecutionValidator;

    public StateFactory(ITransitionStrategyFactory transitionStrategyFactory,
        IExecutionContextFactory executionContextFactory,
        ICommandExecutionValidator commandExecutionValidator,
        ILoggerProvider loggerProvider)
    {
        this.transitionStrategyFactory = transitionStrategyFactory;
        this.executionContextFactory = executionContextFactory;
        this.loggerProvider = loggerProvider;
        this.commandExecutionValidator = commandExecutionValidator;
    }

    /// <summary>
    /// Every state type receives the same ten arguments in the same order: the caller's seven
    /// values followed by the transition strategy factory, the execution context factory, the
    /// logger provider and the command execution validator.
    /// </summary>
    public State CreateState(ChipControllerState nextState, AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider hiCommandEventFactoryProvider, ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession)
    {
        // Changing a state constructor's parameter order requires updating its line here, since
        // all cases share one argument list.
        switch (nextState)
        {
        case ChipControllerState.Interactive:
            return new InteractiveState(auroraChipControllerState, chipChannel, hiCommandEventFactoryProvider, communicationQueue, stateChange, mediumSession, transitionStrategyFactory, executionContextFactory, loggerProvider, commandExecutionValidator);
        case ChipControllerState.Exclusive:
            return new ExclusiveState(auroraChipControllerState, chipChannel, hiCommandEventFactoryProvider, communicationQueue, stateChange, mediumSession, transitionStrategyFactory, executionContextFactory, loggerProvider, commandExecutionValidator);
        case ChipControllerState.Uninitialized:
            return new UninitializedState(auroraChipControllerState, chipChannel, hiCommandEventFactoryProvider, communicationQueue, stateChange, mediumSession, transitionStrategyFactory, executionContextFactory, loggerProvider, commandExecutionValidator);
        case ChipControllerState.Faulted:
            return new FaultedState(auroraChipControllerState, chipChannel, hiCommandEventFactoryProvider, communicationQueue, stateChange, mediumSession, transitionStrategyFactory, executionContextFactory, loggerProvider, commandExecutionValidator);
        case ChipControllerState.DeviceUpdate:
            return new DeviceUpdateState(auroraChipControllerState, chipChannel, hiCommandEventFactoryProvider, communicationQueue, stateChange, mediumSession, transitionStrategyFactory, executionContextFactory, loggerProvider, commandExecutionValidator);
        case ChipControllerState.Dfi:
            return new DfiState(auroraChipControllerState, chipChannel, hiCommandEventFactoryProvider, communicationQueue, stateChange, mediumSession, transitionStrategyFactory, executionContextFactory, loggerProvider, commandExecutionValidator);
        // Any ChipControllerState value without a case here, including values cast from unlisted
        // integers, throws InvalidOperationException naming that state.
        default:
            throw new InvalidOperationException($"state {nextState} not supported.");
        }
    }
}
