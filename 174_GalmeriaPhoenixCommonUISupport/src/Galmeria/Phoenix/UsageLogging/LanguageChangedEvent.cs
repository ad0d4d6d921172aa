/*
 * Records a change of language, holding the new language as a string.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class LanguageChangedEvent : UsageLoggingSessionEventBase
    {
        public LanguageChangedEvent(string sessionId, string language) : base(sessionId)
        {
            // The value is stored as given, so its format is whatever the caller passes.
            Language = language;
        }
        
        [DataDictionary(ValidFrom = "20.2")]
        public string Language { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
