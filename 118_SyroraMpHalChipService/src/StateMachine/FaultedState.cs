/*
 * Represents the faulted controller state, whose behaviour depends on whether a background
 * exception has been stored through StoreBackgroundException. Once one is stored, connecting,
 * disconnecting, closing and executing commands all return a faulted task carrying that same
 * exception. Without one, connecting fails with a ChipServiceException, disconnect and close run
 * the base cleanup, and command execution is refused. The constructor registers no command types.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.StateMachine
{
    internal class FaultedState : State
    {
        /// <summary>
        /// Stays null until StoreBackgroundException runs, and a later call overwrites the earlier
        /// exception.
        /// </summary>
        public Exception? BackgroundException { get; private set; }

        public FaultedState(AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider,
            ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession, ITransitionStrategyFactory transitionStrategyFactory,
            IExecutionContextFactory controllerFactory, ILoggerProvider loggerProvider,  ICommandExecutionValidator commandExecutionValidator)
            : base(auroraChipControllerState, chipChannel, commandEventFactoryProvider, communicationQueue,
                stateChange, mediumSession, transitionStrategyFactory, loggerProvider, controllerFactory, commandExecutionValidator)
        {
        }

        public override Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions)
        {
            if(BackgroundException is null)
            {
                return Task.FromException(new ChipServiceException("Cannot connect in FaultedState"));
            }
            else
            {
                return Task.FromException(BackgroundException);
            }
        }

        public override Task DisconnectAsync(DisconnectOptions disconnectOptions)
        {
            if(BackgroundException is null)
            {
                // The disconnect options are not consulted, so any disconnect request in this
                // state leads to the same cleanup as CloseAsync.
                return CleanUpAndCloseConnectionAsync();
            }
            else
            {
                return Task.FromException(BackgroundException);
            }
        }

        public override Task CloseAsync()
        {
            if(BackgroundException is null)
            {
                return CleanUpAndCloseConnectionAsync();
            }
            else
            {
                return Task.FromException(BackgroundException);
            }
        }

        public override Task<ChipCommand[]> ExecuteChipCommandsAsync(CommandMode commandMode, ChipCommand[] chipCommands)
        {
            if(BackgroundException is not null)
            {
                // Checked first, so a stored background failure takes precedence over the refusal
                // below.
                return Task.FromException<ChipCommand[]>(BackgroundException);
            }
            Logger?.Warn(FormattableString.Invariant($"{nameof(ExecuteChipCommandsAsync)} is not possible in state: {GetType().Name}"));
            // Thrown rather than returned as a faulted task, so it surfaces at the call itself.
            // For this class the message reads "FaultedState->ExecuteChipCommandsAsync
            // ExecuteChipCommandsAsync is not possible in state: FaultedState".
            throw new TaskCanceledException($"{nameof(FaultedState)}->{nameof(ExecuteChipCommandsAsync)} {FormattableString.Invariant($"{nameof(ExecuteChipCommandsAsync)} is not possible in state: {GetType().Name}")}");
        }

        public override void StoreBackgroundException(Exception exception)
        {
            BackgroundException = exception;
        }
    }
}
