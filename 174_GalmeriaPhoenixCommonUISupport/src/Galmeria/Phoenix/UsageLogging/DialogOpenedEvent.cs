/*
 * Records that a dialog was opened, naming both the dialog's view and the view it was opened from.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class DialogOpenedEvent : UsageLoggingSessionEventBase
    {
        public DialogOpenedEvent(string sessionId, string dialogViewName, string sourceViewName) : base(sessionId)
        {
            // The two names are plain strings taken in argument order, so swapping them at a call
            // site would log the source as the dialog without any error.
            DialogViewName = dialogViewName;
            SourceViewName = sourceViewName;
        }

        [DataDictionary(ValidFrom = "20.2", Comment = "name of UI tool")]
        public string DialogViewName { get; }

        [DataDictionary(ValidFrom = "20.2", Comment = "name of UI tool")]
        public string SourceViewName { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
