/*
 * Represents the controller state used for DFI work. It allows four command types, refuses new
 * connections, and accepts only disconnects whose connection types include Miscellaneous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.Dfi;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.StateMachine;

internal class DfiState : State
{
    public DfiState(AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider,
        ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession, ITransitionStrategyFactory transitionStrategyFactory,
        IExecutionContextFactory controllerFactory, ILoggerProvider loggerProvider, ICommandExecutionValidator commandExecutionValidator)
        : base(auroraChipControllerState, chipChannel, commandEventFactoryProvider, communicationQueue,
            stateChange, mediumSession, transitionStrategyFactory, loggerProvider, controllerFactory, commandExecutionValidator)
    {
        SupportedCommands.AddRange(new List<Type>
        {
            typeof(DfiActionChipCommand),
            typeof(ResetInternalChipCommand),
            typeof(WriteImageDataFlashChipCommand),
            typeof(WriteNocChipCommand),
        }); // When updating this list, remember to update GetSupportedCommands unit test as well
    }

    public override Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions)
    {
        // The rejection is returned as a faulted task rather than thrown, so the
        // NotSupportedException surfaces when the caller awaits, not at the call.
        return Task.FromException(new NotSupportedException("Connect called from unexpected state " + GetType().Name));
    }

    public override async Task DisconnectAsync(DisconnectOptions disconnectOptions)
    {
        // Any options whose flags include Miscellaneous pass. Standard alone fails, for example,
        // and since the method is async the InvalidOperationException is carried by the returned
        // task.
        if (!disconnectOptions.ConnectionTypes.HasFlag(ConnectionTypes.Miscellaneous))
        {
            throw new InvalidOperationException($"Disconnect called for connection type {disconnectOptions.ConnectionTypes} from unexpected state {GetType().Name}");
        }

        // The actual disconnect is handed to the shared base routine only after the flag check
        // passes.
        await DisconnectInternalAsync(disconnectOptions).ConfigureAwait(false);
    }
}
