/*
 * A device update state named UpdatedPrimary that inherits every step unchanged, returned when a
 * saved state is UpdatedPrimary.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    internal class UpdatedPrimaryDeviceUpdateState : DeviceUpdateStateBase
    {
        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.UpdatedPrimary;

        public UpdatedPrimaryDeviceUpdateState(IDeviceUpdateState state)
            : base(state)
        {
        }
    }
}
