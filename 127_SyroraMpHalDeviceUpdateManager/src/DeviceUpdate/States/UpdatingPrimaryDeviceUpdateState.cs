/*
 * A device update state named UpdatingPrimary that inherits every step unchanged, returned when a
 * saved state is UpdatingPrimary.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    internal class UpdatingPrimaryDeviceUpdateState : DeviceUpdateStateBase
    {
        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.UpdatingPrimary;

        public UpdatingPrimaryDeviceUpdateState(IDeviceUpdateState state)
            : base(state)
        {
        }
    }
}
