/*
 * Runs the interactive state of a chip controller. The constructor adds the interactive command
 * types to the base state's supported list, which is what lets ExecuteChipCommandsAsync accept
 * them. Connect, disconnect and close are handed to the base class, which checks the instrument
 * detected on the port and passes the move to a transition strategy. A disconnect must include the
 * standard connection type, and close builds such a disconnect itself.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;
using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// Interactive session: the instrument keeps running its application, and only the interactive
/// commands (HI commands, events, characteristics, HIID reads) run; a connect can move on to an
/// exclusive or device-update session.
/// </summary>
internal class InteractiveState : State
{
    /// <summary>
    /// The base constructor takes the logger provider before the execution context factory, so
    /// those two arguments are passed in the opposite order to this signature.
    /// </summary>
    public InteractiveState(AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider,
        ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession, ITransitionStrategyFactory transitionStrategyFactory,
        IExecutionContextFactory controllerFactory, ILoggerProvider loggerProvider, ICommandExecutionValidator commandExecutionValidator)
        : base(auroraChipControllerState, chipChannel, commandEventFactoryProvider, communicationQueue,
            stateChange, mediumSession, transitionStrategyFactory, loggerProvider, controllerFactory, commandExecutionValidator)
    {
        // This list is filled only here. A command that is not a control command and whose type is
        // not listed makes ExecuteChipCommandsAsync fail before anything is queued.
        SupportedCommands.AddRange(new List<Type>
        {
            typeof(CharacteristicNotificationsChipCommand),
            typeof(EventChipCommand),
            typeof(GetCurrentDeviceDataUpdatePackageChipCommand),
            typeof(GetDeviceDataUpdateStatusChipCommand),
            typeof(GetKeyIdChipCommand),
            typeof(HIChipCommand),
            typeof(HICommandPackageChipCommand),
            typeof(ReadFromCharacteristicChipCommand),
            typeof(ReadHiidChipCommand),
            typeof(ServiceDiscoveryChipCommand),
            typeof(WriteToCharacteristicChipCommand),
        });
    }

    public override Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions)
    {
        // ConnectInternalAsync throws if the serial number given differs from the one read on the
        // port, then moves to the requested session type.
        return ConnectInternalAsync(serialNumber, sessionType, connectionOptions);
    }

    public override Task DisconnectAsync(DisconnectOptions disconnectOptions)
    {
        // HasFlag passes any combination that includes Standard. Only options without Standard are
        // refused, and they throw at once rather than returning a faulted task.
        if (!disconnectOptions.ConnectionTypes.HasFlag(ConnectionTypes.Standard))
        {
            throw new InvalidOperationException($"Disconnect called for connection type {disconnectOptions.ConnectionTypes} from unexpected state {GetType().Name}");
        }

        // This class does not override ComputeStateAfterSuccessfulDisconnection, so the disconnect
        // targets the Uninitialized session.
        return DisconnectInternalAsync(disconnectOptions);
    }

    public override Task CloseAsync()
    {
        // Close goes through the same disconnect transition as DisconnectAsync instead of the base
        // CleanUpAndCloseConnectionAsync, marked with RuntimeClose.
        var disconnectOptions = new DisconnectOptions(ConnectionTypes.Standard)
        {
            DisconnectFlags = DisconnectFlags.RuntimeClose
        };
        return DisconnectInternalAsync(disconnectOptions);
    }
}
