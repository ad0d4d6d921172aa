using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>
    ///     This is a test event on how to log the number of users currently connected (no session yet though).
    ///     It is used to test a local dump server, that will log the number of the users that are currently connected.
    ///     The usage monitor dump server test client is written in Java, that will pose as a regular Phoenix
    ///     client.
    /// </summary>
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    [AutoListedUsageLoggingEvent]
    public sealed class DemoUsersCountChangedEvent : UsageLoggingEventBase
    {
        /// <summary>
        /// The version is reported with the event, so a change to the shape of this event needs a
        /// new value here.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(major: 1, minor: 0, build: 0, revision: 0);

        [DataDictionary(ValidFrom = "24.1")]
        public int? UserCount { get; }

        /// <summary>
        /// A null count is kept as given and is not turned into zero.
        /// </summary>
        public DemoUsersCountChangedEvent(int? userCount)
        {
            UserCount = userCount;
        }
    }
}
