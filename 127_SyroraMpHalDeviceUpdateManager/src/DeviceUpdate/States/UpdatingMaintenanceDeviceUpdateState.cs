/*
 * A device update state named UpdatingMaintenance that inherits every step unchanged, returned
 * when a saved state is UpdatingMaintenance.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    internal class UpdatingMaintenanceDeviceUpdateState : DeviceUpdateStateBase
    {
        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.UpdatingMaintenance;

        public UpdatingMaintenanceDeviceUpdateState(IDeviceUpdateState state)
            : base(state)
        {
        }
    }
}
