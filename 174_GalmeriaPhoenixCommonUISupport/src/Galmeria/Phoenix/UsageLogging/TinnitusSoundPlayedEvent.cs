/*
 * Logs a tinnitus sound being played. The event holds the sound name and the sound program, both
 * as strings.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class TinnitusSoundPlayedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Both strings are stored unchanged with no check. How the name relates to the program is
        /// left to the caller.
        /// </summary>
        public TinnitusSoundPlayedEvent(string sessionId, string soundName, string soundProgram)
            : base(sessionId)
        {
            SoundName = soundName;
            SoundProgram = soundProgram;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string SoundName { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string SoundProgram { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
