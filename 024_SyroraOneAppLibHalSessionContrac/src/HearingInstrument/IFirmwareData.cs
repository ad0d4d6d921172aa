/*
 * Read-only firmware details for an instrument: three component versions, a low-battery flag, an
 * optional update token and revision strings.
 */
using System;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument
{
    public interface IFirmwareData
    {
        Version PrimaryAppVersion { get; }
        Version MaintenanceAppVersion { get; }
        Version HdGenerationVersion { get; }
        bool BatteryLow { get; }
        /// <summary>
        /// Nullable, so an implementation can report no token.
        /// </summary>
        Guid? UpdateToken { get; }
        String SoftwareRevisionString { get; }
        String UpdateStatus { get; }
        String FirmwareRevisionString { get; }
    }
}
