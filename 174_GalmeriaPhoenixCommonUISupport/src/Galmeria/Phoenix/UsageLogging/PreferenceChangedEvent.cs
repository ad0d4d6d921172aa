/*
 * Records that a preference changed, passing the preference name and its new value straight to
 * PreferenceValueEvent and adding only the fixed event version 1.0.0.0.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class PreferenceChangedEvent : PreferenceValueEvent
    {
        public PreferenceChangedEvent(string sessionId, string preferenceName, string preferenceValue) : base(sessionId, preferenceName, preferenceValue)
        {
        }
        
        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
