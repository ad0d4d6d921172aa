using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// No session on the instrument: only control commands (detection, identification) run, and a
/// connect opens the requested session.
/// </summary>
internal class UninitializedState : State
{
    public UninitializedState(AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider,
        ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession, ITransitionStrategyFactory transitionStrategyFactory,
        IExecutionContextFactory controllerFactory, ILoggerProvider loggerProvider, ICommandExecutionValidator commandExecutionValidator)
        : base(auroraChipControllerState, chipChannel, commandEventFactoryProvider, communicationQueue,
            stateChange, mediumSession, transitionStrategyFactory, loggerProvider, controllerFactory, commandExecutionValidator)
    {
    }

    public override Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions)
    {
        return ConnectInternalAsync(serialNumber, sessionType, connectionOptions);
    }

    /// <summary>
    /// There is no session to leave; the medium connection is closed all the same.
    /// </summary>
    public override Task DisconnectAsync(DisconnectOptions disconnectOptions)
    {
        return CleanUpAndCloseConnectionAsync();
    }

    /// <summary>
    /// Without a session an error has nothing to fault.
    /// </summary>
    public override void ErrorOccurred(Exception exception, bool backgroundOperationFailed)
    {
    }
}
