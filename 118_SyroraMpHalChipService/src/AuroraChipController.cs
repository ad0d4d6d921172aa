/*
 * Drives the connection to one chip on one port. AuroraChipController runs every connect, command,
 * disconnect and close request through a single semaphore. It drains the port's communication
 * queue before each lifecycle step and hands the actual work to a state object, which the state
 * factory rebuilds on every ChangeState. Subscribers hear about progress through the StateChanged
 * event, while errors pass through ErrorHandler and, when handled, end in cleanup and the
 * Uninitialized state. AuroraChipControllerContainer keeps one controller per port and registers
 * it with the medium session until CleanAsync removes and disposes it.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using Syrora.MpHal.ChipService.CommandProcessors;
using Syrora.MpHal.ChipService.PreConnection;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.HearingInstrumentCore;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Owns the per-port record, the chip channel and the current state object. The state object is
    /// replaced rather than changed in place, and the controller passes itself into every state the
    /// factory creates so that states can call back into it.
    /// </summary>
    internal class AuroraChipController : IAuroraChipController
    {
        internal const int CathiApplication = 4;
        internal const int OptimizeWithCacheThreshold = 50;
        internal const int TwoHoursInSeconds = 7200;
        internal const int InstrumentVerificationIntervalInMilliseconds = 500;

        private readonly ILogger logger;
        private readonly IChipCommandProcessorSelector processorSelector;
        private readonly IMediumSession mediumSession;
        private readonly ICommunicationQueue communicationQueue;
        private readonly ILoggerProvider? loggerProvider;
        private readonly IExecutionContextFactory executionContextFactory;
        /// <summary>
        /// Mutable record shared with every state object and execution context built here;
        /// ChangeState writes the current state enum into it, and GetConnectionState reads it back
        /// from here.
        /// </summary>
        private readonly AuroraChipControllerState auroraChipControllerState;
        private readonly IHICommandEventFactoryProvider commandEventFactoryProvider;
        private readonly IStateFactory stateFactory;

        /// <summary>
        /// Reads through to the shared record on every access, so a manager assigned to the record
        /// later is used by later command processing.
        /// </summary>
        private IMemoryMapManager MemoryMapManager => auroraChipControllerState.MemoryMapManager;

        private bool disposed;

        /// <summary>
        /// The live state object that lifecycle calls and command execution are delegated to; only
        /// the constructor and ChangeState replace it.
        /// </summary>
        private StateMachine.State currentState;

        /// <summary>
        /// An initial count of one makes this a mutual-exclusion lock: connect, disconnect, close
        /// and the start of command execution never overlap on one controller.
        /// </summary>
        private readonly SemaphoreSlim commandQueueLock = new SemaphoreSlim(1);

        /// <summary>
        /// Shared by DisconnectAsync and TryResolveError: while Disconnecting is set, errors are
        /// recorded as a flag instead of being passed to the current state.
        /// </summary>
        private readonly DisconnectionStatus disconnectionStatus = new();

        public IChipChannel ChipChannel { get; }

        public string Port => auroraChipControllerState.Port;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no subscribers; transition, new-state,
        /// program-change, audible-settings and ErrorHandler notifications all travel through this
        /// one event.
        /// </summary>
        public event EventHandler<ChipControllerEventArgs> StateChanged = (_, __) => {};

        public AuroraChipController(
            ILoggerProvider loggerProvider,
            IChipChannel chipChannel,
            IChipCommandProcessorSelector processorSelector,
            IMediumSession mediumSession,
            AuroraChipControllerState state,
            IHICommandEventFactoryProvider commandEventFactoryProvider,
            ICommunicationQueue communicationQueue,
            IExecutionContextFactory executionContextFactory,
            IStateFactory stateFactory)
        {
            logger = loggerProvider?.GetLogger<AuroraChipController>() ?? null;
            this.loggerProvider = loggerProvider;
            this.commandEventFactoryProvider = commandEventFactoryProvider ?? throw new ArgumentNullException(nameof(commandEventFactoryProvider));
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
            this.auroraChipControllerState = state ?? throw new ArgumentNullException(nameof(state));
            state.ChipMode = "Initial";
            ChipChannel = chipChannel ?? throw new ArgumentNullException(nameof(chipChannel));
            this.processorSelector = processorSelector ?? throw new ArgumentNullException(nameof(processorSelector));
            this.executionContextFactory = executionContextFactory ?? throw new ArgumentNullException(nameof(executionContextFactory));
            this.stateFactory = stateFactory ?? throw new ArgumentNullException(nameof(stateFactory));
            this.communicationQueue = communicationQueue ?? throw new ArgumentNullException(nameof(communicationQueue));
            // Starts at DateTime.MinValue, so the record holds no real verification time until one
            // is written.
            this.SetLastInstrumentVerificationTime(DateTime.MinValue);
            // Every controller begins with the Uninitialized state object; ChangeState builds
            // later states from the same argument list.
            this.currentState = this.stateFactory.CreateState(ChipControllerState.Uninitialized, this.auroraChipControllerState, ChipChannel, this.commandEventFactoryProvider, this.communicationQueue, this, this.mediumSession);
        }

        public async Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions connectOptions)
        {
            try
            {
                await this.commandQueueLock.WaitAsync().ConfigureAwait(false);
                // Lets every item already queued for this port finish before the connect starts,
                // while the held lock keeps other foreground calls out.
                await this.communicationQueue.ProcessQueuedItemsAsync(Port).ConfigureAwait(false);

                // The target state is asked of the state object in place before connecting,
                // because ChangeState below replaces that object; it is applied only if
                // ConnectAsync completes without throwing.
                var state = this.currentState.ComputeStateAfterSuccessfulConnection(sessionType);
                await currentState.ConnectAsync(serialNumber, sessionType, connectOptions).ConfigureAwait(false);

                logger?.Debug(() => $"Connected on port {Port}, sessionId {mediumSession.SessionId}");

                ChangeState(state);
            }
            catch (Exception ex)
            {
                logger?.Error("An error occurred during connect", ex);
                // When ErrorHandler reports the exception as handled, the connection is torn down,
                // the controller returns to Uninitialized and the caller receives a
                // TaskCanceledException wrapping the original. An unhandled exception is rethrown
                // unchanged and the state is left as it was.
                if (ErrorHandler.TryHandle(ex, Port, this.NotifySubscribers))
                {
                    await currentState.CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
                    ChangeState(ChipControllerState.Uninitialized);
                    logger?.Warn("ConnectAsync  failed", ex);
                    throw new TaskCanceledException(nameof(AuroraChipController) + "->" + nameof(ConnectAsync) + " failed!", ex);
                }

                throw;
            }
            finally
            {
                this.commandQueueLock.Release();
            }
        }

        /// <summary>
        /// The lock is held only while the current state starts the call and hands back its task.
        /// The task is awaited after Release, so the lock is not held for the whole time the
        /// commands run.
        /// </summary>
        public async Task<ChipCommand[]> ExecuteChipCommandsAsync(CommandMode commandMode, ChipCommand[] chipCommands)
        {
            Task<ChipCommand[]> result;
            try
            {
                await this.commandQueueLock.WaitAsync().ConfigureAwait(false);
                result = currentState.ExecuteChipCommandsAsync(commandMode, chipCommands);
            }
            finally
            {
                this.commandQueueLock.Release();
            }

            return await result.ConfigureAwait(false);
        }

        public async Task DisconnectAsync(DisconnectOptions disconnectOptions)
        {
            try
            {
                // Set before waiting for the lock, so errors reported through TryResolveError
                // while this call waits or drains the queue go into the flag instead of the state
                // object.
                this.disconnectionStatus.Disconnecting = true;

                await this.commandQueueLock.WaitAsync().ConfigureAwait(false);

                // Subscribers learn of the Disconnecting transition before the queue is drained.
                this.SignalTransitionState(ConnectionState.Disconnecting);

                await this.communicationQueue.ProcessQueuedItemsAsync(Port).ConfigureAwait(false);

                // TryResolveError sets this flag when a queue error arrived during this
                // disconnect. The connection is then closed, the state reset to Uninitialized and
                // a TaskCanceledException thrown; the catch below also receives that exception and
                // passes it to ErrorHandler.
                if (disconnectionStatus.ErrorOnCommunicationQueueWhileDisconnecting)
                {
                    await currentState.CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
                    ChangeState(ChipControllerState.Uninitialized);
                    throw new TaskCanceledException(nameof(AuroraChipController) + "->" + nameof(DisconnectAsync) + " failed! this.disconnectionStatus." + nameof(this.disconnectionStatus.ErrorOnCommunicationQueueWhileDisconnecting) + " was true");
                }

                // Same order as in ConnectAsync: compute the next state from the current object,
                // run the disconnect, then switch.
                var state = currentState.ComputeStateAfterSuccessfulDisconnection(disconnectOptions);
                await currentState.DisconnectAsync(disconnectOptions).ConfigureAwait(false);

                logger?.Debug(() => FormattableString.Invariant($"Disconnected on port {Port}, sessionId {mediumSession.SessionId}"));

                ChangeState(state);
            }
            catch (Exception ex)
            {
                logger?.Error("An error occurred during disconnect", ex);
                if (ErrorHandler.TryHandle(ex, Port, this.NotifySubscribers))
                {
                    await currentState.CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
                    ChangeState(ChipControllerState.Uninitialized);
                    throw new TaskCanceledException(nameof(AuroraChipController) + "->" + nameof(DisconnectAsync) + " failed!", ex);
                }

                throw;
            }
            finally
            {
                // Both status flags are cleared after the lock is released, so each disconnect
                // starts with a clean status.
                this.commandQueueLock.Release();
                this.disconnectionStatus.Disconnecting = false;
                this.disconnectionStatus.ErrorOnCommunicationQueueWhileDisconnecting = false;
            }
        }

        public async Task CloseAsync()
        {
            try
            {
                await this.commandQueueLock.WaitAsync().ConfigureAwait(false);

                // Announces the TimeoutRetry transition before draining the queue and closing the
                // current state.
                this.SignalTransitionState(ConnectionState.TimeoutRetry);

                await this.communicationQueue.ProcessQueuedItemsAsync(Port).ConfigureAwait(false);

                await this.currentState.CloseAsync().ConfigureAwait(false);

                logger?.Debug(() => FormattableString.Invariant($"Closed on port {Port}, sessionId {mediumSession.SessionId}"));
            }
            catch (Exception ex)
            {
                logger?.Error("An error occurred during Close", ex);
                // No cleanup call is made here, unlike connect and disconnect; the move to
                // Uninitialized is left to the finally block.
                if (ErrorHandler.TryHandle(ex, Port, this.NotifySubscribers))
                {
                    logger?.Warn("CloseAsync  failed", ex);
                    throw new TaskCanceledException(nameof(AuroraChipController) + "->" + nameof(CloseAsync) + " failed!", ex);
                }

                throw;
            }
            finally
            {
                // The controller ends in Uninitialized whether or not closing succeeded, and the
                // state changes before the lock is released.
                ChangeState(ChipControllerState.Uninitialized);
                this.commandQueueLock.Release();
            }
        }

        /// <summary>
        /// Ignored while the controller is faulted or the port's queue is busy. Otherwise it is
        /// treated as a foreground error, so the exception is never stored as a background
        /// exception.
        /// </summary>
        public void TryResolveGattError(AttMediumException attMediumException)
        {
            if (currentState is FaultedState || communicationQueue.IsQueueOnPortBusy(Port))
            {
                return;
            }

            TryResolveError(attMediumException, false);
        }

        /// <summary>
        /// Returns ErrorHandler's verdict on every path. ErrorHandler runs first, so subscribers
        /// may already have been notified before the state object learns of the error.
        /// </summary>
        public bool TryResolveError(Exception exception, bool backgroundOperationFailed)
        {
            var exceptionHandled = ErrorHandler.TryHandle(exception, Port, this.NotifySubscribers);

            // A UTL client error is only logged: it does not reach the current state, does not set
            // the disconnect flag and is not stored as a background exception.
            if (exception is NinjagoException ninjagoException &&
                ninjagoException.CommunicationErrorId == global::Syrora.MpHal.Ninjago.ErrorId.UtlClientError)
            {
                logger?.Error($"{nameof(ErrorId.UtlClientError)} occured on port {Port}, sessionId {mediumSession.SessionId}, exception: {exception}");
                return exceptionHandled;
            }

            if (!this.disconnectionStatus.Disconnecting)
            {
                // If we are in the middle of a disconnection proccess, the call to the Error occured race conditions with the ongoing disconnection.
                // Instead we set a variable which tells the DisconnectAsync to wait for the communicationQueue to process and afterwards call AbortConnectionAsync.
                currentState.ErrorOccurred(exception, backgroundOperationFailed);
            }
            else
            {
                this.disconnectionStatus.ErrorOnCommunicationQueueWhileDisconnecting = true;
            }

            // Only background failures that ErrorHandler did not handle are stored on the current
            // state.
            if (backgroundOperationFailed && !exceptionHandled)
            {
                currentState.StoreBackgroundException(exception);
                logger?.Error(FormattableString.Invariant($"Exception thrown on background Q on port {Port}, sessionId {mediumSession.SessionId}, exception: {exception}"));
            }

            return exceptionHandled;
        }

        /// <summary>
        /// Passed to ErrorHandler as its callback so it can raise StateChanged with its own event
        /// arguments.
        /// </summary>
        private void NotifySubscribers(StateManagerEventArgs eventArgs)
        {
            this.StateChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Writes the enum into the shared record first, then builds a fresh state object, then
        /// raises StateChanged. A subscriber that calls GetConnectionState during the event
        /// therefore already sees the new state.
        /// </summary>
        public void ChangeState(ChipControllerState nextState)
        {
            this.auroraChipControllerState.CurrentState = nextState;
            this.currentState = this.stateFactory.CreateState(nextState, this.auroraChipControllerState, ChipChannel, this.commandEventFactoryProvider, this.communicationQueue, this, this.mediumSession);
            this.RaiseStateChanged(nextState);

            logger?.Debug(() => string.Format(CultureInfo.InvariantCulture, "State changed to {0} on port {1}, sessionId {2}", nextState, Port, mediumSession.SessionId));
        }

        public ConnectionState GetConnectionState()
        {
            // Derived from the enum in the shared record, not from the state object.
            return this.auroraChipControllerState.CurrentState.ToConnectionState();
        }

        /// <summary>
        /// Reports an in-between connection state without changing the state object or the record.
        /// </summary>
        private void SignalTransitionState(ConnectionState connectionState)
        {
            this.StateChanged?.Invoke(this, new StateManagerEventArgs() { TransitionState = connectionState, Port = Port });

            logger?.Debug(() => string.Format(CultureInfo.InvariantCulture, "Connection is {0} on port {1}, sessionId {2}", connectionState, Port, mediumSession.SessionId));
        }

        private void RaiseStateChanged(ChipControllerState newState)
        {
            this.StateChanged?.Invoke(this, new StateManagerEventArgs() { NewState = newState, Port = Port });
        }

        /// <summary>
        /// Holds no handlers itself: adding and removing are forwarded to the chip channel's
        /// OnDataReceived, so the channel raises these handlers directly.
        /// </summary>
        public event EventHandler<EventDataReceivedEventArgs>? DataReceivedEvent
        {
            add
            {
                ChipChannel.OnDataReceived += value;
            }

            remove
            {
                ChipChannel.OnDataReceived -= value;
            }
        }

        /// <summary>
        /// Raises a ChipControllerProgramChangedEventArgs through StateChanged with
        /// IsProgramChanged set. Empty and whitespace-only program names are rejected with
        /// ArgumentNullException, just like null.
        /// </summary>
        public void RaiseStateChanged(string program)
        {
            if (string.IsNullOrWhiteSpace(program))
            {
                throw new ArgumentNullException(nameof(program));
            }

            var eventArgs = new ChipControllerProgramChangedEventArgs
            {
                Port = Port,
                Program = program,
                IsProgramChanged = true
            };
            this.StateChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Passes the audible settings update state and fitting id, together with the port, to
        /// StateChanged subscribers.
        /// </summary>
        public void RaiseAudibleSettingsUpdateStateChanged(AudibleSettingsUpdateState audibleSettingsUpdateState, Guid fittingId)
        {
            var eventArgs = new ChipControllerAudibleSettingsEventArgs
            {
                Port = Port,
                AudibleSettingsUpdateState = audibleSettingsUpdateState,
                FittingId = fittingId
            };
            this.StateChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Runs the commands one at a time in array order, awaiting each before starting the next,
        /// and stores each result at its command's index. An empty array gives an empty result; an
        /// exception from any command ends the loop and the remaining commands are not processed.
        /// </summary>
        public async Task<ChipCommand[]> ProcessChipCommandsAsync(IMediumSession mediumSession, ICommunicationQueue queue, ChipCommand[] commands, CancellationToken cancellationToken)
        {
            var resultingCommands = new ChipCommand[commands.Length];

            for (int i = 0; i < commands.Length; i++)
            {
                resultingCommands[i] = await ProcessChipCommandAsync(mediumSession, queue, commands[i], cancellationToken).ConfigureAwait(false);
            }

            return resultingCommands;
        }

        /// <summary>
        /// The session parameter hides the field of the same name, so session data comes from the
        /// caller's session. Commands are routed by their flags: control first, then interactive,
        /// and anything else goes to an operation processor.
        /// </summary>
        private Task<ChipCommand> ProcessChipCommandAsync(IMediumSession mediumSession, ICommunicationQueue queue, ChipCommand chipCommand, CancellationToken cancellationToken)
        {
            using (var _ = ((ISensorLogging?)this.logger)?.CreatePerformanceSensor("ChipService", $"{nameof(this.ProcessChipCommandAsync)} ({chipCommand.Name})"))
            {
                this.logger?.Debug(() => $"ExecuteChipCommandAsync: {chipCommand.Name} on port: {Port}.");

                if (chipCommand.IsControlCommand)
                {
                    // Control commands get an uninitialized execution context and no memory map
                    // container.
                    var utlExecutionContext = this.executionContextFactory.CreateUninitialized(this.auroraChipControllerState, ChipChannel, this.commandEventFactoryProvider, this);
                    var controlProcessorParams = new CommandProcessorParamsControl(mediumSession.SessionData, utlExecutionContext);
                    var controlProcessor = processorSelector.GetControlProcessor(chipCommand);
                    return controlProcessor.ProcessCommandAsync(controlProcessorParams, chipCommand);
                }
                else if (chipCommand.IsInteractiveCommand)
                {
                    var executionContext = this.executionContextFactory.CreateInteractive(this.auroraChipControllerState, ChipChannel, this.commandEventFactoryProvider, this);

                    IMemoryMapContainer? memoryMapContainer = null;
                    // A memory map container is built only in the exclusive and device-update
                    // states; in every other state the interactive processor receives null.
                    if (this.currentState is ExclusiveState or DeviceUpdateState)
                    {
                        memoryMapContainer = MemoryMapManager.CreateMemoryMapContainer();
                    }

                    var commandProcessorParams = new CommandProcessorParamsInteractive(mediumSession.SessionData, executionContext, memoryMapContainer, cancellationToken);
                    var commandProcessor = processorSelector.GetInteractiveProcessor(chipCommand);
                    return commandProcessor.ProcessCommandAsync(commandProcessorParams, chipCommand);
                }
                else
                {
                    var executionContext = this.executionContextFactory.CreateExclusive(this.auroraChipControllerState, ChipChannel, this.commandEventFactoryProvider, this);

                    // Operation commands always get a fresh memory map container, plus the queue,
                    // the session, this controller and the logger provider.
                    var commandProcessorParams = new CommandProcessorParamsOperation(executionContext, mediumSession, queue, MemoryMapManager.CreateMemoryMapContainer(), this, cancellationToken, loggerProvider);

                    var commandProcessor = processorSelector.GetOperationProcessor(chipCommand);
                    return commandProcessor.ProcessCommandAsync(commandProcessorParams, chipCommand);
                }
            }
        }

        /// <inheritdoc cref="IUninitializeController.Uninitialize()"/>
        public void Uninitialize()
        {
            // Resets chip mode to the value the constructor sets, drops the initialized HIID and
            // clears service contracts on the shared event factory provider, then marks the
            // session as not connected.
            this.auroraChipControllerState.ChipMode = "Initial";
            this.auroraChipControllerState.InitializedHiid = null;
            this.commandEventFactoryProvider.ClearServiceContracts();

            SetCurrentSessionType(SessionType.NotConnected); // Uninitialized
        }

        public void ErrorOccurred()
        {
            // Only the session type is reset here; chip mode, HIID and service contracts are kept,
            // unlike in Uninitialize.
            SetCurrentSessionType(SessionType.NotConnected); // Uninitialized
        }

        private void SetCurrentSessionType(SessionType value)
        {
            this.auroraChipControllerState.CurrentSessionType = value;
        }

        private void SetLastInstrumentVerificationTime(DateTime value)
        {
            this.auroraChipControllerState.LastInstrumentVerificationTime = value;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the lock and the chip channel on the first disposing call; later calls skip
        /// that work because disposed is already set.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposed && disposing)
            {
                this.commandQueueLock?.Dispose();
                this.ChipChannel?.Dispose();
            }

            disposed = true;
        }

        #endregion Dispose
    }

    /// <summary>
    /// Holds at most one controller per port key in a concurrent dictionary; all of them share this
    /// container's medium session and communication queue.
    /// </summary>
    internal class AuroraChipControllerContainer : IAuroraChipControllerContainer
    {
        private readonly IMediumSession mediumSession;
        private readonly ICommunicationQueue communicationQueue;
        private readonly IAuroraChipControllerFactory auroraChipControllerFactory;

        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, IAuroraChipController> elements
            = new System.Collections.Concurrent.ConcurrentDictionary<string, IAuroraChipController>();

        internal AuroraChipControllerContainer(
            IMediumSession mediumSession,
            ICommunicationQueue communicationQueue,
            IAuroraChipControllerFactory auroraChipControllerFactory)
        {
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
            this.communicationQueue = communicationQueue ?? throw new ArgumentNullException(nameof(communicationQueue));
            this.auroraChipControllerFactory = auroraChipControllerFactory ?? throw new ArgumentNullException(nameof(auroraChipControllerFactory));
        }

        public IAuroraChipController GetOrCreate(string port)
        {
            if (string.IsNullOrWhiteSpace(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            // Creation and publisher registration happen inside the GetOrAdd value factory, so
            // asking for a port that already has a controller returns it without registering it
            // again. Keys use the default ordinal comparison, so ports that differ only in case
            // get separate controllers.
            return this.elements.GetOrAdd(port, (p) =>
            {
                var result = this.Create(p);
                // The cast requires each created controller to implement INotifyStateChanged of
                // ChipControllerEventArgs; the session takes it both as a state publisher and as
                // an event publisher.
                mediumSession.AddPublisher((INotifyStateChanged<ChipControllerEventArgs>)result);
                mediumSession.AddEventPublisher(result);
                return result;
            });
        }

        public async Task CleanAsync(string port)
        {
            if (string.IsNullOrWhiteSpace(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            // Does nothing for a port with no controller. Otherwise the entry leaves the
            // dictionary first; the channel's medium connection is then disconnected, the
            // controller uninitialized and unregistered, and the using block disposes it along
            // with its lock and channel.
            if (this.elements.TryRemove(port, out var element))
            {
                using (element)
                {
                    await element.ChipChannel.DisconnectMediumConnectionAsync().ConfigureAwait(false);
                    element.Uninitialize();
                    mediumSession.RemovePublisher((INotifyStateChanged<ChipControllerEventArgs>)element);
                    mediumSession.RemoveEventPublisher(element);
                }
            }
        }

        public System.Collections.Generic.IEnumerator<IAuroraChipController> GetEnumerator()
        {
            // ConcurrentDictionary.Values is a snapshot, so ports added or cleaned during
            // enumeration do not change what is enumerated.
            return this.elements.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private IAuroraChipController Create(string port)
        {
            return this.auroraChipControllerFactory.Create(this.mediumSession, this.communicationQueue, port);
        }
    }
}
