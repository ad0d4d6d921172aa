/*
 * Represents the controller state used during a device update. It registers the command types
 * allowed here, accepts a new connection through the shared base logic, and accepts only
 * disconnects whose connection types include Critical. After a successful disconnect whose type is
 * exactly Critical, the next controller state is Uninitialized, and any other value is rejected
 * with an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.ChipService.ChipCommands.Dfi;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.StateMachine;

internal class DeviceUpdateState : State
{
    public DeviceUpdateState(AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider,
        ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession, ITransitionStrategyFactory transitionStrategyFactory,
        IExecutionContextFactory controllerFactory, ILoggerProvider loggerProvider, ICommandExecutionValidator commandExecutionValidator)
        : base(auroraChipControllerState, chipChannel, commandEventFactoryProvider, communicationQueue,
            stateChange, mediumSession, transitionStrategyFactory, loggerProvider, controllerFactory, commandExecutionValidator)
    {
        // Extends the list inherited from State rather than replacing it, so whatever the base
        // constructor put there stays in place. The list covers both device-update and
        // device-data-update commands.
        SupportedCommands.AddRange(new List<Type>
        {
            typeof(ApplyDeviceUpdatePackageChipCommand),
            typeof(ActionChipCommand),
            typeof(BootIntoApplicationChipCommand),
            typeof(ConfirmDeviceUpdateChipCommand),
            typeof(KeepAliveDeviceUpdateChipCommand),
            typeof(ChipParameterChipCommand),
            typeof(InitializeDeviceUpdateSessionChipCommand),
            typeof(GetFittingSystemDataChipCommand),
            typeof(HIConfigurationChipCommand),
            typeof(ResetChipCommand),
            typeof(GetEusScopesChipCommand),
            typeof(ClearEusChipCommand),
            typeof(ApplyDeviceDataUpdatePackageChipCommand),
            typeof(GetCurrentDeviceDataUpdatePackageChipCommand),
            typeof(GetDeviceDataUpdateStatusChipCommand),
        }); // When updating this list, remember to update GetSupportedCommands unit test as well
    }

    public override async Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions)
    {
        // Connecting is allowed from this state and is handed unchanged to the base
        // implementation.
        await ConnectInternalAsync(serialNumber, sessionType, connectionOptions).ConfigureAwait(false);
    }

    public override async Task DisconnectAsync(DisconnectOptions disconnectOptions)
    {
        // This is a flag test, not equality: Critical alone, or Critical combined with other
        // types, passes, while Standard alone throws. Because the method is async, the exception
        // reaches the caller through the returned task.
        if (!disconnectOptions.ConnectionTypes.HasFlag(ConnectionTypes.Critical))
        {
            throw new InvalidOperationException($"Disconnect called for connection type {disconnectOptions.ConnectionTypes} from unexpected state {GetType().Name}");
        }

        await DisconnectInternalAsync(disconnectOptions).ConfigureAwait(false);
    }

    public override ChipControllerState ComputeStateAfterSuccessfulDisconnection(DisconnectOptions disconnectOptions)
    {
        // Unlike the flag test in DisconnectAsync, this is an exact match, so a combined value
        // such as Critical plus Standard goes on to the ArgumentOutOfRangeException.
        if (disconnectOptions.ConnectionTypes == ConnectionTypes.Critical)
        {
            return ChipControllerState.Uninitialized;
        }
        throw new ArgumentOutOfRangeException(FormattableString.Invariant($"{nameof(ComputeStateAfterSuccessfulDisconnection)} failed for connection type: {disconnectOptions.ConnectionTypes} in state: {GetType().Name}"));
    }
}
