/*
 * Represents the exclusive controller state, which allows the widest set of chip commands in these
 * states. It connects through the shared base logic and disconnects only when the connection types
 * include Standard. Closing is mapped onto a Standard disconnect marked as a runtime close. None
 * of its overrides is async, and each hands back the task of a base routine.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;
using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.StateMachine;

internal class ExclusiveState : State
{
    public ExclusiveState(AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider commandEventFactoryProvider,
        ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession, ITransitionStrategyFactory transitionStrategyFactory,
        IExecutionContextFactory controllerFactory, ILoggerProvider loggerProvider, ICommandExecutionValidator commandExecutionValidator)
        : base(auroraChipControllerState, chipChannel, commandEventFactoryProvider, communicationQueue,
            stateChange, mediumSession, transitionStrategyFactory, loggerProvider, controllerFactory, commandExecutionValidator)
    {
        // The list includes device-data-update and EUS commands that DeviceUpdateState also
        // allows, so those commands are valid in both states.
        SupportedCommands.AddRange(new List<Type>
        {
            typeof(ActionChipCommand),
            typeof(ChangeModeChipCommand),
            typeof(CharacteristicNotificationsChipCommand),
            typeof(ChipParameterChipCommand),
            typeof(ControlledStateTimeoutChipCommand),
            typeof(GetFittingSystemDataChipCommand),
            typeof(GetProgramChipCommand),
            typeof(GetRssiChipCommand),
            typeof(HICommandPackageChipCommand),
            typeof(HIConfigurationChipCommand),
            typeof(ProgramChangeChipCommand),
            typeof(ReadFromCharacteristicChipCommand),
            typeof(ReadHiidChipCommand),
            typeof(ReadRawBinaryChipCommand),
            typeof(SettingsDocumentChipCommand),
            typeof(WriteHiidChipCommand),
            typeof(WriteRawBinaryChipCommand),
            typeof(WriteToCharacteristicChipCommand),
            typeof(GetKeyIdChipCommand),
            typeof(ApplyDeviceDataUpdatePackageChipCommand),
            typeof(GetCurrentDeviceDataUpdatePackageChipCommand),
            typeof(GetDeviceDataUpdateStatusChipCommand),
            typeof(GetEusScopesChipCommand),
            typeof(ClearEusChipCommand)
        }); // When updating this list, remember to update GetSupportedCommands unit test as well
    }

    public override Task ConnectAsync(string serialNumber, SessionType sessionType, ConnectionOptions? connectionOptions)
    {
        return ConnectInternalAsync(serialNumber, sessionType, connectionOptions);
    }

    public override Task DisconnectAsync(DisconnectOptions disconnectOptions)
    {
        // Because this method is not async, a failed flag check throws at the call itself instead
        // of faulting a task, unlike the async DeviceUpdateState and DfiState versions. Standard
        // combined with other flags still passes.
        if (!disconnectOptions.ConnectionTypes.HasFlag(ConnectionTypes.Standard))
        {
            throw new InvalidOperationException($"Disconnect called for connection type {disconnectOptions.ConnectionTypes} from unexpected state {GetType().Name}");
        }
        return DisconnectInternalAsync(disconnectOptions);
    }

    public override Task CloseAsync()
    {
        // Close takes no options from the caller. It builds a Standard disconnect with
        // DisconnectFlags.RuntimeClose set, which is the only difference from a caller's plain
        // Standard disconnect.
        var disconnectOptions = new DisconnectOptions(ConnectionTypes.Standard)
        {
            DisconnectFlags = DisconnectFlags.RuntimeClose
        };
        // Goes straight to the base routine without the Standard check in DisconnectAsync, a check
        // these options would pass anyway.
        return DisconnectInternalAsync(disconnectOptions);
    }
}
