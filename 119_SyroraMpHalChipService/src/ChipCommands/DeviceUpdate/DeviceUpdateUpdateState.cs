/*
 * Update progress states: None 0, Initial 1, then updating, updated and failed triples for
 * Maintenance (2 to 4) and Primary (5 to 7).
 */
namespace Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate
{
    public enum DeviceUpdateUpdateState
    {
        None = 0,
        Initial = 1,
        UpdatingMaintenance = 2,
        UpdatedMaintenance = 3,
        UpdatingMaintenanceFailed = 4,
        UpdatingPrimary = 5,
        UpdatedPrimary = 6,
        UpdatingPrimaryFailed = 7
    }
}
