/*
 * Records the launch of an external tool, identified only by the name the caller supplies.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class ExternalToolLaunchedEvent : UsageLoggingSessionEventBase
    {
        public ExternalToolLaunchedEvent(string sessionId, string toolName) : base(sessionId)
        {
            // The name is stored unchanged, and the event does no lookup or check on it.
            ToolName = toolName;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string ToolName { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
