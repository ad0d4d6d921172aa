/*
 * Records that help content was shown, naming the file and the section within that file.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class HelpDataShownEvent : UsageLoggingSessionEventBase
    {
        public HelpDataShownEvent(string sessionId, string fileName, string section) : base(sessionId)
        {
            // The assignments run in a different order from the parameters, which has no effect,
            // because each value goes to its own property and the constructor takes the file name
            // first.
            Section = section;
            FileName = fileName;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string Section { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string FileName { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
