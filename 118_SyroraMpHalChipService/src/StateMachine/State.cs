using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// One state of a chip controller. The state decides which chip commands may run and how a connect or
/// disconnect moves the instrument to another session; the move itself is done by the transition
/// strategy for the pair of states, and commands run through the port's communication queue.
/// </summary>
internal abstract class State
{
    private readonly AuroraChipControllerState auroraChipControllerState;
    private readonly IChipChannel chipChannel;
    private readonly IHICommandEventFactoryProvider commandEventFactoryProvider;
    private readonly ICommunicationQueue communicationQueue;
    private readonly IStateChange stateChange;
    private readonly IMediumSession mediumSession;
    private readonly ITransitionStrategyFactory transitionStrategyFactory;
    private readonly ILoggerProvider loggerProvider;
    private readonly IExecutionContextFactory executionContextFactory;
    private readonly ICommandExecutionValidator commandExecutionValidator;

    protected State(AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider,
        ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession, ITransitionStrategyFactory transitionStrategyFactory,
        ILoggerProvider loggerProvider, IExecutionContextFactory executionContextFactory, ICommandExecutionValidator commandExecutionValidator)
    {
        this.auroraChipControllerState = auroraChipControllerState ?? throw new ArgumentNullException(nameof(auroraChipControllerState));
        this.chipChannel = chipChannel ?? throw new ArgumentNullException(nameof(chipChannel));
        this.commandEventFactoryProvider = commandEventFactoryProvider;
        this.communicationQueue = communicationQueue ?? throw new ArgumentNullException(nameof(communicationQueue));
        this.stateChange = stateChange ?? throw new ArgumentNullException(nameof(stateChange));
        this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
        this.transitionStrategyFactory = transitionStrategyFactory;
        this.loggerProvider = loggerProvider;
        this.executionContextFactory = executionContextFactory;
        this.commandExecutionValidator = commandExecutionValidator ?? throw new ArgumentNullException(nameof(commandExecutionValidator));
        Logger = loggerProvider?.GetLogger(GetType().ToString());
    }

    /// <summary>
    /// The chip command types this state runs; control commands need no session and always run.
    /// </summary>
    protected List<Type> SupportedCommands { get; } = new();

    protected ILogger Logger { get; }

    protected string Port => auroraChipControllerState.Port;

    public abstract Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions);

    public abstract Task DisconnectAsync(DisconnectOptions disconnectOptions);

    public virtual Task CloseAsync()
    {
        return CleanUpAndCloseConnectionAsync();
    }

    /// <summary>
    /// Commands this state does not support fail before anything is queued; the others are queued
    /// on the port and the task ends when the queue has run them.
    /// </summary>
    public virtual Task<ChipCommand[]> ExecuteChipCommandsAsync(CommandMode commandMode, ChipCommand[] chipCommands)
    {
        var invalidCommands = commandExecutionValidator.FindInvalidCommands(SupportedCommands, chipCommands.Where(command => !command.IsControlCommand));
        if (invalidCommands.Count > 0)
        {
            return Task.FromException<ChipCommand[]>(new InvalidOperationException(FormattableString.Invariant(
                $"{string.Join(", ", invalidCommands.Select(command => command.Name))} cannot be executed in state: {GetType().Name}")));
        }

        return communicationQueue.Enqueue(Port, commandMode, chipCommands).Complete();
    }

    public virtual ChipControllerState ComputeStateAfterSuccessfulConnection(SessionType sessionType)
    {
        return sessionType switch
        {
            SessionType.Interactive or SessionType.CoreInteractive => ChipControllerState.Interactive,
            SessionType.Exclusive or SessionType.ExclusiveWrite => ChipControllerState.Exclusive,
            SessionType.DeviceUpdate => ChipControllerState.DeviceUpdate,
            SessionType.Dfi => ChipControllerState.Dfi,
            _ => throw new ArgumentOutOfRangeException(nameof(sessionType), sessionType, FormattableString.Invariant($"No connection to session {sessionType} from state: {GetType().Name}")),
        };
    }

    public virtual ChipControllerState ComputeStateAfterSuccessfulDisconnection(DisconnectOptions disconnectOptions)
    {
        return ChipControllerState.Uninitialized;
    }

    /// <summary>
    /// A communication error (medium, protocol or chip service), or any error of a background
    /// operation, drops the session and leaves the controller faulted until it is disconnected or
    /// closed. A command the chip service refused before anything reached the instrument leaves
    /// the session usable.
    /// </summary>
    public virtual void ErrorOccurred(Exception exception, bool backgroundOperationFailed)
    {
        if (!backgroundOperationFailed && !IsCommunicationError(exception))
        {
            Logger?.Warn(FormattableString.Invariant($"Command refused on port {Port}, the session stays: {exception?.Message}"));
            return;
        }

        stateChange.ErrorOccurred();
        if (auroraChipControllerState.CurrentState != ChipControllerState.Faulted)
        {
            stateChange.ChangeState(ChipControllerState.Faulted);
        }
    }

    private static bool IsCommunicationError(Exception exception) => exception switch
    {
        null => false,
        MediumException or NinjagoException or ChipServiceException => true,
        AggregateException aggregate => aggregate.InnerExceptions.Any(IsCommunicationError),
        _ => IsCommunicationError(exception.InnerException),
    };

    public virtual void StoreBackgroundException(Exception exception)
    {
    }

    /// <summary>
    /// Closes the medium connection of the port; a lost GATT link is expected here and not reported.
    /// </summary>
    public async Task CleanUpAndCloseConnectionAsync()
    {
        communicationQueue.ClearQueue(Port);
        using (mediumSession.ApplyCommunicationErrorFilter(Port, CommunicationErrorFilters.GattDisconnectsExpected))
        {
            try
            {
                await chipChannel.DisconnectMediumConnectionAsync().ConfigureAwait(false);
            }
            finally
            {
                (stateChange as IUninitializeController)?.Uninitialize();
            }
        }
    }

    protected Task ConnectInternalAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions)
    {
        Logger?.Debug(() => FormattableString.Invariant($"Connecting instrument {serialNumber} on port {Port} to session {sessionType} from state {GetType().Name}"));
        // A caller that names the instrument connects only that one; callers that do not care pass no serial number.
        if (!string.IsNullOrEmpty(serialNumber) && mediumSession.SessionData.DetectedInstruments.TryGetValue(Port, out var instrumentDetails)
            && instrumentDetails.HiidData?.Properties?.TryGetValue("HIID.SerialNumbers.serial_number", out var detectedSerialNumber) == true
            && !string.Equals(serialNumber, detectedSerialNumber?.ToString(), StringComparison.Ordinal))
        {
            throw new InvalidOperationException(FormattableString.Invariant($"Instrument {serialNumber} is not the one detected on port {Port} ({detectedSerialNumber})"));
        }

        return TransitionAsync(sessionType, connectionOptions, null);
    }

    protected Task DisconnectInternalAsync(DisconnectOptions disconnectOptions)
    {
        var targetSession = ComputeStateAfterSuccessfulDisconnection(disconnectOptions) switch
        {
            ChipControllerState.Interactive => SessionType.Interactive,
            ChipControllerState.Exclusive => SessionType.Exclusive,
            ChipControllerState.DeviceUpdate => SessionType.DeviceUpdate,
            _ => SessionType.Uninitialized,
        };
        return TransitionAsync(targetSession, null, disconnectOptions);
    }

    private Task TransitionAsync(SessionType targetSession, ConnectionOptions? connectionOptions, DisconnectOptions? disconnectOptions)
    {
        if (!mediumSession.SessionData.DetectedInstruments.TryGetValue(Port, out var instrumentDetails))
        {
            throw new InvalidOperationException(FormattableString.Invariant($"No instrument detected on port {Port}"));
        }

        var executionContext = executionContextFactory.CreateGeneral(auroraChipControllerState, chipChannel, commandEventFactoryProvider, stateChange as IUninitializeController);
        var transition = transitionStrategyFactory.Create(this, targetSession, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession, loggerProvider);
        return transition.TransitionAsync();
    }
}
