/*
 * Records that the sub-navigation was forced to unpin. The class has no data besides the session
 * id. Unlike most events here, it is not sealed.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public class SubNavigationForcedToUnpinEvent : UsageLoggingSessionEventBase
    {
        public SubNavigationForcedToUnpinEvent(string sessionId)
                : base(sessionId)
        {
        }

        /// <summary>
        /// Its ValidFrom of 25.1 is the latest among these events.
        /// </summary>
        [DataDictionary(ValidFrom = "25.1", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
