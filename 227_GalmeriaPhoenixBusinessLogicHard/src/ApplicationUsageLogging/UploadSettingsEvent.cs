/*
 * Builds a usage-logging event that records a settings upload status, the device side and a
 * correlation id. All three are stored as strings taken from ToString, so UploadSettingsStatus and
 * StrictSide values appear by their enum member names, for example "Left".
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.ApplicationUsageLogging
{
    [DataDictionary(
        Type = "Event",
        DataSensitivity = Sensitivity.NON_SENSITIVE,
        Service = "Godzilla",
        ValidFrom = "20.2"
    )]
    [AutoListedUsageLoggingEvent]
    internal class UploadSettingsEvent : UsageLoggingEventBase
    {
        public UploadSettingsEvent(UploadSettingsStatus status, StrictSide side, string correlationId)
        {
            // correlationId must not be null, because calling ToString on a null reference throws
            // NullReferenceException.
            Status = status.ToString();
            Side = side.ToString();
            CorrelationId = correlationId.ToString();
        }

        [DataDictionary]
        public string Status { get; }

        [DataDictionary]
        public string Side { get; }

        [DataDictionary]
        public string CorrelationId { get; }

        [DataDictionary(Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
