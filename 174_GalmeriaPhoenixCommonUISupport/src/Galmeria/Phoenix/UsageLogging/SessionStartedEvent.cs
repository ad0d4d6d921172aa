/*
 * Logs the start of a session together with a user id that is held as a Guid. The session id goes
 * to UsageLoggingSessionEventBase, and UserId is the only other data.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using System;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(
        Description = "",
        Type = DataDictionaryValues.DataDictionaryClasses.Event,
        ValidFrom = "20.2",
        Service = DataDictionaryValues.Services.Godzilla
        )]
    public sealed class SessionStartedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// UserId is a Guid value type, so it is never null; whatever Guid the caller passes is
        /// logged as is.
        /// </summary>
        public SessionStartedEvent(string sessionId, Guid userId)
            : base(sessionId)
        {
            UserId = userId;
        }

        /// <summary>
        /// The property's own attribute repeats the Event type and the 20.2 ValidFrom. Its Comment
        /// states that the Guid is anonymous and not linked to a logon.
        /// </summary>
        [DataDictionary(
            Description = "guid",
            Type = DataDictionaryValues.DataDictionaryClasses.Event,
            ValidFrom = "20.2",
            Comment = "Issues were raised regarding this, since it was suspected that logon id of the hcp was used. "
                      + "Investigation clarified that it is only a completely anonym GUID that is sent, with no link or trace to a specific user."
        )]
        public Guid UserId { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
