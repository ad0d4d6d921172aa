/*
 * A device update state named UpdatedMaintenance that inherits every step unchanged, returned when
 * a saved state is UpdatedMaintenance.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    internal class UpdatedMaintenanceDeviceUpdateState : DeviceUpdateStateBase
    {
        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.UpdatedMaintenance;

        public UpdatedMaintenanceDeviceUpdateState(IDeviceUpdateState state)
            : base(state)
        {
        }
    }
}
