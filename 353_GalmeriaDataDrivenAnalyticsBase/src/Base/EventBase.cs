using System;
using System.Text.Json.Serialization;

namespace Galmeria.DataDriven.Analytics.Base
{
    /// <summary>
    /// An analytics event: its name and version select it in the whitelist, its privacy context
    /// says whether it is recorded anonymously or for a signed-in identity, and its public
    /// properties are its data.
    /// </summary>
    public abstract class EventBase
    {
        protected EventBase(EventPrivacyContext privacyContext)
        {
            PrivacyContext = privacyContext ?? EventPrivacyContext.CreateAnonymousContext();
            Timestamp = DateTimeOffset.UtcNow;
        }

        public abstract string EventName { get; }

        public abstract Version EventVersion { get; }

        [JsonIgnore]
        public EventPrivacyContext PrivacyContext { get; }

        /// <summary>The device the event is about, if any (a hearing instrument, a watch, ...).</summary>
        public Device Device { get; protected set; }

        /// <summary>When the event was created (UTC).</summary>
        public DateTimeOffset Timestamp { get; }
    }
}
