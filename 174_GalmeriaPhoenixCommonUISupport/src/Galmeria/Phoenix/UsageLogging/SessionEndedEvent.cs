namespace Galmeria.Phoenix.UsageLogging
{
    using System.Collections.Generic;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class SessionEndedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The three objects are stored as given, without checks or copying in this constructor.
        /// The list inside Programs therefore stays the caller's list, and later changes to it are
        /// visible here.
        /// </summary>
        public SessionEndedEvent(string sessionId, OverallData overallData, Sideable<InstrumentSettings> instrumentSettings, Sideable<List<Program>> programs)
            : base(sessionId)
        {
            OverallData = overallData;
            InstrumentSettings = instrumentSettings;
            Programs = programs;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public OverallData OverallData { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<InstrumentSettings> InstrumentSettings { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<List<Program>> Programs { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 1, 0, 0);
    }
}
