/*
 * The device update state named Initial, returned by RestoreSavedDeviceUpdateState for a saved
 * Initial state. It keeps every base step except session initialisation, which it overrides.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.DeviceUpdateManager;
using ChipCommands = Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    /// <summary>
    /// The state restored from Initial. It differs from the base only by letting
    /// initialisation boot.
    /// </summary>
    internal class InitialDeviceUpdateState : DeviceUpdateStateBase
    {
        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.Initial;

        public InitialDeviceUpdateState(IDeviceUpdateState state)
        : base(state)
        {
        }

        /// <summary>
        /// This override rebuilds the base command field by field instead of calling the base. Any
        /// field later added to the base initialisation command must also be set here, or the two
        /// states will send different commands.
        /// </summary>
        public override Task<ChipCommand> InitializeDeviceUpdateSessionAsync(DeviceUpdateCommandData data, ChipCommands.HiApplicationId bootApplicationId, ChipCommands.HiApplicationId updateApplicationId)
        {
            InitializeDeviceUpdateSessionChipCommand command = new InitializeDeviceUpdateSessionChipCommand()
            {
                UpdateToken = data.UpdateToken,
                BootApplicationId = bootApplicationId,
                UpdateApplicationId = updateApplicationId,
                CanBootHi = true,
                SerialNumber = data.SerialNumber
            };
            return this.ChipService.ExecuteChipCommandAsync(this.MediumSessionId, this.Port, command);
        }
    }
}
