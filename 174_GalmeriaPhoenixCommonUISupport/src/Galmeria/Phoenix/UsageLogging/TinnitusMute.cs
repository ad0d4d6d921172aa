/*
 * Logs the state of the tinnitus mute button as a single flag for the session. The class name has
 * no Event suffix, and the class is not sealed.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW, Purpose = "Allows to log state of TinnitusMute button")]
    public class TinnitusMute : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The flag is stored as given; a false value is logged as well as a true one, so the event
        /// records both states.
        /// </summary>
        public TinnitusMute(string sessionId, bool isMuted)
                : base(sessionId)
        {
            IsMuted = isMuted;
        }

        [DataDictionary(ValidFrom = "24.2")]
        public bool IsMuted { get; }

        [DataDictionary(ValidFrom = "24.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
