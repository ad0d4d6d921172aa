/*
 * Records that a new title page template was added in preferences; the event carries only the
 * session id and its fixed version. Unlike its neighbours, its class attribute sets no
 * DataSensitivity.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Description = "", Type = "Event", Comment = "No input to developers given for this event", Service = "Godzilla")]
    public sealed class PreferencesNewTitlePageTemplateAddedEvent : UsageLoggingSessionEventBase
    {
        public PreferencesNewTitlePageTemplateAddedEvent(string sessionId) : base(sessionId)
        {
        }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
