/*
 * Records the deletion of a title page template, identified by its template id.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class PreferencesTitlePageTemplateDeletedEvent : UsageLoggingSessionEventBase
    {
        public PreferencesTitlePageTemplateDeletedEvent(string sessionId, string templateId) : base(sessionId)
        {
            // The id is stored as given, and nothing here checks that the template existed.
            TemplateId = templateId;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string TemplateId { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
