/*
 * Marks a session as invalid. It carries only the session id.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(
        Description = "Upload usage counter data to Godzilla",
        Type = DataDictionaryValues.DataDictionaryClasses.Event,
        Service = DataDictionaryValues.Services.Godzilla,
        DataSensitivity = DataDictionaryValues.Sensitivity.LOW
        )]
    public sealed class SessionInvalidEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The argument is named fittingSessionId but goes to the same base session id as every
        /// other event here.
        /// </summary>
        public SessionInvalidEvent(string fittingSessionId)
            : base(fittingSessionId)
        {
        }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
