/*
 * Records an office error and the source that reported it. Unlike most events here, both
 * properties have public setters, so the values set in the constructor can be changed afterwards.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public class OfficeErrorOccuredEvent : UsageLoggingSessionEventBase
    {
        public OfficeErrorOccuredEvent(string sessionId, string officeError, string source) : base(sessionId)
        {
            // Both strings are stored as passed, without checks.
            OfficeError = officeError;
            Source = source;
        }

        [DataDictionary(ValidFrom = "23.2")]
        public string OfficeError { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        public string Source { get; set; }

        [DataDictionary(ValidFrom = "23.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

    }
}
