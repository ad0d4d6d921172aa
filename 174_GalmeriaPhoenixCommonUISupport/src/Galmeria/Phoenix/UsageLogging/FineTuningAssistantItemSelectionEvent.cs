/*
 * Records the path a user took through the fine-tuning assistant when selecting an item, holding
 * the FineTuningAssistantPath value supplied by the caller. The event adds nothing else apart from
 * its fixed version.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class FineTuningAssistantItemSelectionEvent : UsageLoggingSessionEventBase
    {
        public FineTuningAssistantItemSelectionEvent(string sessionId, FineTuningAssistantPath fineTuningAssistantPath) : base(sessionId)
        {
            // The path is stored as passed, without any check.
            this.FineTuningAssistantPath = fineTuningAssistantPath;
        }

        [DataDictionary(ValidFrom = "21.2")]
        public FineTuningAssistantPath FineTuningAssistantPath { get; }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
