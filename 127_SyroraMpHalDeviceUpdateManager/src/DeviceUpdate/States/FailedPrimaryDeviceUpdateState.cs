/*
 * A device update state named FailedPrimary that inherits every step unchanged, returned when a
 * saved state is UpdatingPrimaryFailed.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    internal class FailedPrimaryDeviceUpdateState : DeviceUpdateStateBase
    {
        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.FailedPrimary;

        public FailedPrimaryDeviceUpdateState(IDeviceUpdateState state)
            : base(state)
        {
        }
    }
}
