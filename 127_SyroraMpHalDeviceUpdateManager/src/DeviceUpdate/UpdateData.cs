/*
 * Mutable holder for an update run: a step count, optional primary and maintenance packages, and
 * an optional serial number.
 */
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate
{
    public class UpdateData
    {
        public int TotalSteps { get; set; }

        public DeviceUpdatePackage? PrimaryUpdatePackage { get; set; }
        
        public DeviceUpdatePackage? MaintenanceUpdatePackage { get; set; }

        public string? SerialNumber { get; set; }
    }
}
