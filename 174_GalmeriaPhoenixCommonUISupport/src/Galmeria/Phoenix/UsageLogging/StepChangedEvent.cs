/*
 * Logs a move to a named step in a session. The step name is kept as a plain string.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class StepChangedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The step name is stored without checks, so null or empty names pass through unchanged.
        /// </summary>
        public StepChangedEvent(string sessionId, string stepName) : base(sessionId)
        {
            StepName = stepName;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string StepName { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
