/*
 * Records that a detection run finished, noting which tool was current at that moment.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class DetectionCompletedEvent : UsageLoggingSessionEventBase
    {
        public DetectionCompletedEvent(string sessionId, string currentTool) : base(sessionId)
        {
            // The tool name is stored as passed, and null or empty names are not rejected.
            CurrentTool = currentTool;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string CurrentTool { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
