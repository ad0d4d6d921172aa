/*
 * Usage-logging event for the Verifit being closed. It records whether the left and right sides
 * were applied, along with the session id from the base class.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class VerifitClosedEvent : VerifitUsageLoggingEventBase
    {
        public VerifitClosedEvent(string sessionId)
            : base(sessionId)
        {
        }

        [DataDictionary(ValidFrom = "21.2")]
        public bool IsLeftSideApplied { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public bool IsRightSideApplied { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName => "Galmeria.Phoenix.UsageLogging.VerifitClosedEvent";

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new(1, 0, 0, 0);
    }
}
