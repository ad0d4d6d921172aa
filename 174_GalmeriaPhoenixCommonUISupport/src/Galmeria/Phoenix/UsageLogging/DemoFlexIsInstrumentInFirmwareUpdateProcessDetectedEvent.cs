using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary> Detection that instrument is in firmware update process and can not be fitted.</summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class DemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Carries only the session. The occurrence of the event is itself the detection, so it has
        /// no payload.
        /// </summary>
        public DemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent(string sessionId) : base(sessionId)
        {
        }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
