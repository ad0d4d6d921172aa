/*
 * Records that a retry after an office error succeeded, with the error and its source. Both
 * properties have public setters, so their values can be overwritten after the event is built.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public class OfficeErrorRetrySuccessfulEvent : UsageLoggingSessionEventBase
    {
        public OfficeErrorRetrySuccessfulEvent(string sessionId, string officeError, string source) : base(sessionId)
        {
            // The order of these assignments does not matter, and the constructor takes the error
            // before the source.
            Source = source;
            OfficeError = officeError;
        }

        [DataDictionary(ValidFrom = "23.2")]
        public string OfficeError { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        public string Source { get; set; }

        [DataDictionary(ValidFrom = "23.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
