/*
 * Records that an info sheet was launched, naming it by both its logical name and its file name.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class LaunchInfoSheetEvent : UsageLoggingSessionEventBase
    {
        public LaunchInfoSheetEvent(string sessionId, string logicalName, string fileName) : base(sessionId)
        {
            // The two names are stored independently, and nothing checks that the file name
            // belongs to the logical name.
            LogicalName = logicalName;
            FileName = fileName;
        }
        
        [DataDictionary(ValidFrom = "20.2")]
        public string LogicalName { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string FileName { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
