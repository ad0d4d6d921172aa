/*
 * Records that the detect command was invoked; the event carries nothing beyond the session id
 * handed to the base class and a fixed event version of 1.0.0.0.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", Comment = "This class is not mentioned in the given input to Developers", Service = "Godzilla")]
    public sealed class DetectCommandInvokedEvent : UsageLoggingSessionEventBase
    {
        public DetectCommandInvokedEvent(string sessionId) : base(sessionId)
        {
        }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
