/*
 * A device update state named FailedMaintenance that inherits every connect, command and
 * disconnect step unchanged, returned when a saved state is UpdatingMaintenanceFailed.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    internal class FailedMaintenanceDeviceUpdateState : DeviceUpdateStateBase
    {
        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.FailedMaintenance;

        public FailedMaintenanceDeviceUpdateState(IDeviceUpdateState state)
            : base(state)
        {
        }
    }
}
