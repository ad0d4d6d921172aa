/*
 * Base for usage logging events. Each instance is built with an anonymous privacy context and
 * names itself after the full name of its runtime type. It can take a logical session id from an
 * IUsageLoggingSessionProvider, and subclasses must supply EventVersion.
 */
using Galmeria.DataDriven.Analytics.Base;
using System;
using Galmeria.Phoenix.DataDictionary;
using Sensitivity = Galmeria.Phoenix.DataDictionary.Sensitivity;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [DataDictionary(Type = DataDictionaryPurpose.Event,
        Service = ServiceType.Godzilla,
        DataSensitivity = Sensitivity.NoPII)]
    public abstract class UsageLoggingEventBase : EventBase
    {
        protected UsageLoggingEventBase() : base(EventPrivacyContext.CreateAnonymousContext(null))
        {
            // GetType returns the concrete subclass, so ApplicationPerformanceEvent gets its own
            // full name, the same string the whitelist uses.
            EventName = GetType().FullName!;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public override string EventName { get; }

        public void AttachSession(IUsageLoggingSessionProvider provider)
        {
            // A null provider throws ArgumentException. The session id is read once, so later
            // changes to the provider's session do not reach this event.
            if (provider == null)
            {
                throw new ArgumentException("provider should not be null");
            }

            LogicalSessionId = provider.SessionId;
        }

        /// <summary>
        /// Stays null until AttachSession is called.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2", Comment = "Anonymized identifier for the usage logging session")]
        public Guid? LogicalSessionId { get; private set; }

        [DataDictionary(ValidFrom = "20.2")]
        public abstract override Version EventVersion { get; }
    }
}
