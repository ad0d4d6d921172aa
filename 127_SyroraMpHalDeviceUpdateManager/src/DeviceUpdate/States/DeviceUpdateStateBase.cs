/*
 * Common behaviour for the device update states. Each state carries the medium session, port and
 * chip service, records a UTC entry time when it is constructed, and turns update requests into
 * chip service connect, disconnect and chip command calls. Most methods are virtual so that one
 * state can change one step, as the initial state does for session initialisation.
 * RestoreSavedDeviceUpdateState builds the state object that matches a saved update state and
 * hands the current session, port and chip service to it.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.DeviceUpdateManager;
using ChipCommands = Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    internal abstract class DeviceUpdateStateBase : IDeviceUpdateState
    {
        /// <summary>
        /// Copies the identity and the chip service from the previous state, but takes a fresh
        /// entry time, so every move to a new state restarts its clock.
        /// </summary>
        protected DeviceUpdateStateBase(IDeviceUpdateState state)
        {
            this.MediumSessionId = state.MediumSessionId;
            this.Port = state.Port;
            this.ChipService = state.ChipService;

            this.UpdateStateEntryTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Builds a state straight from a session, port and chip service, without a previous state
        /// to copy from.
        /// </summary>
        protected DeviceUpdateStateBase(string mediumSessionId, string port, IChipService chipService)
        {
            this.MediumSessionId = mediumSessionId;
            this.Port = port;
            this.ChipService = chipService;

            this.UpdateStateEntryTime = DateTime.UtcNow;
        }

        public abstract DeviceUpdateStateName UpdateStateName { get; }

        public IChipService ChipService { get; }

        public string Port { get; }

        public string MediumSessionId { get; }

        /// <summary>
        /// Taken at construction, not when the state is first used.
        /// </summary>
        public DateTime UpdateStateEntryTime { get; }

        public virtual Task BeginUpdateSessionAsync(DeviceUpdateCommandData data)
        {
            // The update token travels in the connection options, and the connection is opened as
            // a DeviceUpdate session for the given serial number.
            ConnectionOptions connectionOptions = new ConnectionOptions() { UpdateToken = data.UpdateToken };
            return this.ChipService.ConnectAsync(this.MediumSessionId, this.Port, data.SerialNumber, SessionType.DeviceUpdate, connectionOptions);
        }

        public virtual Task<ChipCommand> ApplyUpdateAsync(Guid token, DeviceUpdatePackage updatePackage)
        {
            ApplyDeviceUpdatePackageChipCommand command = new ApplyDeviceUpdatePackageChipCommand() { UpdateToken = token, DeviceUpdatePackage = updatePackage };
            return this.ChipService.ExecuteChipCommandAsync(this.MediumSessionId, this.Port, command);
        }

        public virtual Task EndUpdateSessionAsync(Guid token, TargetConnectionOption targetConnectionOption)
        {
            // Any option other than None reconnects the device as a Status session instead of
            // closing it. The sopi session is kept only for WithSopi; only None leads to a
            // disconnect.
            if (targetConnectionOption != TargetConnectionOption.None)
            {
                ConnectionOptions connectionOptions = new ConnectionOptions() { UpdateToken = token, KeepSopiSession = targetConnectionOption == TargetConnectionOption.WithSopi };
                // The serial number is looked up from the chip service's detected instruments for
                // this port rather than taken from the caller.
                SessionData session = this.ChipService.GetSessionData(this.MediumSessionId);
                InstrumentDetails details = session.DetectedInstruments[this.Port];
                return this.ChipService.ConnectAsync(this.MediumSessionId, this.Port, details.GetSerialNumber(), SessionType.Status, connectionOptions);
            }

            // Disconnects only the DeviceUpdate connection type, with no extra flags and with the
            // token attached.
            DisconnectOptions options = new DisconnectOptions(ConnectionTypes.DeviceUpdate)
            {
                DisconnectFlags = DisconnectFlags.None,
                UpdateToken = token,
            };
            return this.ChipService.DisconnectAsync(this.MediumSessionId, this.Port, options);
        }

        public virtual Task<ChipCommand> InitializeDeviceUpdateSessionAsync(DeviceUpdateCommandData data, ChipCommands.HiApplicationId bootApplicationId, ChipCommands.HiApplicationId updateApplicationId)
        {
            // Sends the data's token and serial number together with the two application ids. The
            // base state sets CanBootHi to false.
            InitializeDeviceUpdateSessionChipCommand command = new InitializeDeviceUpdateSessionChipCommand()
            {
                UpdateToken = data.UpdateToken,
                BootApplicationId = bootApplicationId,
                UpdateApplicationId = updateApplicationId,
                CanBootHi = false,
                SerialNumber = data.SerialNumber
            };
            return this.ChipService.ExecuteChipCommandAsync(this.MediumSessionId, this.Port, command);
        }

        public virtual Task<ChipCommand> ConfirmDeviceUpdateAsync(DeviceUpdateCommandData data, ChipCommands.HiApplicationId updateApplicationId)
        {
            ConfirmDeviceUpdateChipCommand command = new ConfirmDeviceUpdateChipCommand()
            {
                UpdateToken = data.UpdateToken,
                UpdateApplicationId = updateApplicationId,
                SerialNumber = data.SerialNumber
            };
            return this.ChipService.ExecuteChipCommandAsync(this.MediumSessionId, this.Port, command);
        }

        public IDeviceUpdateState RestoreSavedDeviceUpdateState(DeviceUpdateUpdateState dfuUpdateState)
        {
            // Each listed saved state yields a new state object built from this one. For example,
            // UpdatingPrimaryFailed gives FailedPrimaryDeviceUpdateState, whose UpdateStateName is
            // FailedPrimary.
            switch (dfuUpdateState)
            {
                case DeviceUpdateUpdateState.Initial:
                    return new InitialDeviceUpdateState(this);
                case DeviceUpdateUpdateState.UpdatingMaintenance:
                    return new UpdatingMaintenanceDeviceUpdateState(this);
                case DeviceUpdateUpdateState.UpdatingPrimary:
                    return new UpdatingPrimaryDeviceUpdateState(this);
                case DeviceUpdateUpdateState.UpdatingMaintenanceFailed:
                    return new FailedMaintenanceDeviceUpdateState(this);
                case DeviceUpdateUpdateState.UpdatingPrimaryFailed:
                    return new FailedPrimaryDeviceUpdateState(this);
                case DeviceUpdateUpdateState.UpdatedMaintenance:
                    return new UpdatedMaintenanceDeviceUpdateState(this);
                case DeviceUpdateUpdateState.UpdatedPrimary:
                    return new UpdatedPrimaryDeviceUpdateState(this);
            }

            // Fallback for any saved state without a case above.
            return new UninitializedDeviceUpdateState(this);
        }

        public virtual Task KeepAliveAsync(Guid token, ChipCommands.HiApplicationId hiApplicationId)
        {
            // Sends the token together with the id of the currently running application as
            // RunningApplicationId.
            KeepAliveDeviceUpdateChipCommand command = new KeepAliveDeviceUpdateChipCommand() { UpdateToken = token, RunningApplicationId = hiApplicationId };
            return this.ChipService.ExecuteChipCommandAsync(this.MediumSessionId, this.Port, command);
        }

        public virtual Task BootIntoApplicationAsync(Guid token, ChipCommands.HiApplicationId hiApplicationId, string serial)
        {
            // Asks the device to boot the given application id. The token and serial go into the
            // command unchanged.
            BootIntoApplicationChipCommand command = new BootIntoApplicationChipCommand() { UpdateToken = token, BootApplicationId = hiApplicationId, SerialNumber = serial };
            return this.ChipService.ExecuteChipCommandAsync(this.MediumSessionId, this.Port, command);
        }
    }
}
