/*
 * Logs one preference as a name and value pair for a session. The constructor hands the session id
 * to UsageLoggingSessionEventBase and stores both strings exactly as given. No check is made, so a
 * null or empty name or value is logged unchanged.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public class PreferenceValueEvent : UsageLoggingSessionEventBase
    {
        public PreferenceValueEvent(string sessionId, string preferenceName, string preferenceValue)
            : base(sessionId)
        {
            PreferenceName = preferenceName;
            PreferenceValue = preferenceValue;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string PreferenceName { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string PreferenceValue { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
