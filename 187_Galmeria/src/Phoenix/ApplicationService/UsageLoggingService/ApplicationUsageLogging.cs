/*
 * Filters, anonymizes and stores usage events. Events tracked before Initialize, or after
 * Uninitialize, are kept in a list. Initialize creates the storage and replays those events
 * through TrackEvent, so the whitelist, session and anonymizing steps apply to them just as to
 * live events. One lock guards the storage, the configuration and the deferred list, and each save
 * runs under that lock.
 */
using Galmeria.DataDriven.Analytics;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /// <summary>
    /// Collects the usage events: only events on the configuration's whitelist are kept, anonymous
    /// events are anonymized, and each is saved to the event storage chosen at initialization.
    /// Events tracked or deferred before that wait until it has happened.
    /// </summary>
    internal sealed class ApplicationUsageLogging : IApplicationUsageLogging, IUsageLoggingSessionProvider, ILoggable
    {
        private readonly IEventStorageFactory eventStorageFactory;
        private readonly IAnonymizer anonymizer;
        private readonly Lazy<ILogging<ApplicationUsageLogging>> logging;
        private readonly object syncRoot = new();
        /// <summary>
        /// Filled while no storage exists and emptied by Initialize.
        /// </summary>
        private readonly List<UsageLoggingEventBase> deferredEvents = new();
        private IEventStorage eventStorage;
        private AnalyticsConfiguration configuration;
        private Guid? sessionId;

        public ApplicationUsageLogging(IEventStorageFactory eventStorageFactory, IAnonymizer anonymizer, Lazy<ILogging<ApplicationUsageLogging>> logging = null)
        {
            this.eventStorageFactory = eventStorageFactory;
            this.anonymizer = anonymizer;
            this.logging = logging;
        }

        public ILogging Logging => logging?.Value;

        public bool IsInitialized => eventStorage != null;

        /// <summary>
        /// When false, TrackEvent drops events, including deferred ones being replayed.
        /// </summary>
        public bool IsLoggingEnabled { get; set; } = true;

        public bool IsInSession => sessionId.HasValue;

        public Guid SessionId => sessionId ?? Guid.Empty;

        public Guid? CorrelationId { get; private set; }

        public void Initialize(AnalyticsConfiguration configuration, string country, UsageLoggingEventBase? initialEvent = null)
        {
            UsageLoggingEventBase[] waiting;
            lock (syncRoot)
            {
                this.configuration = configuration;
                eventStorage = eventStorageFactory.CreateStorageByConfiguration(configuration, country);
                // The list is copied and cleared under the lock and replayed outside it; events
                // arriving in the meantime go straight to the storage.
                waiting = deferredEvents.ToArray();
                deferredEvents.Clear();
            }

            foreach (var deferred in waiting)
            {
                TrackEvent(deferred);
            }

            // The initial event is tracked after all deferred ones.
            if (initialEvent != null)
            {
                TrackEvent(initialEvent);
            }
        }

        public void Uninitialize()
        {
            // After this, TrackEvent defers events again until the next Initialize.
            lock (syncRoot)
            {
                eventStorage?.Dispose();
                eventStorage = null;
            }
        }

        public void SetDefaultRegion(string region)
        {
            // Does nothing before Initialize.
            eventStorage?.SetDefaultRegion(region);
        }

        public void StartLogicalSession()
        {
            // Each call starts a new session id, and events tracked from then on without a session
            // id are tied to it.
            sessionId = Guid.NewGuid();
        }

        public void EndLogicalSession()
        {
            sessionId = null;
        }

        public void TrackEvent<TEvent>(TEvent eventToLog) where TEvent : UsageLoggingEventBase
        {
            // Null events are ignored.
            if (!IsLoggingEnabled || eventToLog == null)
            {
                return;
            }

            lock (syncRoot)
            {
                // Deferred events are kept as they are; filtering and anonymizing wait until the
                // replay.
                if (eventStorage == null)
                {
                    deferredEvents.Add(eventToLog);
                    return;
                }

                if (!IsWhitelisted(eventToLog))
                {
                    this.Log().Debug($"Usage logging: {eventToLog.EventName} {eventToLog.EventVersion} is not on the event whitelist, not saved");
                    return;
                }

                // An event that already carries a session id keeps it.
                if (IsInSession && eventToLog.LogicalSessionId == null)
                {
                    eventToLog.AttachSession(this);
                }

                if (eventToLog.PrivacyContext.IsAnonymous)
                {
                    // Anonymizing changes the event object itself before it is saved.
                    anonymizer.Anonymize(eventToLog);
                }

                eventStorage.Save(eventToLog);
            }
        }

        /// <summary>
        /// Unlike TrackEvent, queueing here checks neither IsLoggingEnabled nor null; both are
        /// checked when Initialize replays the event. After Initialize, the event is simply
        /// tracked.
        /// </summary>
        public void DeferEvent<TEvent>(TEvent eventToLog) where TEvent : UsageLoggingEventBase
        {
            lock (syncRoot)
            {
                if (eventStorage == null)
                {
                    deferredEvents.Add(eventToLog);
                    return;
                }
            }

            // Called outside the lock, since TrackEvent takes the lock itself.
            TrackEvent(eventToLog);
        }

        public void TrackNavigation(string fromView, string toView, ViewActivationSource source)
        {
            TrackEvent(new NavigationEvent(fromView, toView, source));
        }

        public void TrackException(Exception exception)
        {
            TrackEvent(new ExceptionOccuredEvent(exception));
        }

        public void TrackSuspiciousException(SuspiciousApplicationBehaviourCategory category, SuspiciousApplicationBehaviourUseCase useCase, Exception exception)
        {
            // Only the type and the stack trace go along, as with tracked exceptions; messages may hold personal data.
            var breadcrumbs = new List<string> { exception.GetType().FullName };
            // StackTrace is null for an exception that was never thrown, which leaves only the
            // type name.
            if (exception.StackTrace != null)
            {
                // Each stack line becomes one breadcrumb after the type name.
                breadcrumbs.AddRange(exception.StackTrace.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
            }

            TrackSuspiciousApplicationBehaviour(category, useCase, breadcrumbs);
        }

        public void TrackSuspiciousApplicationBehaviour(SuspiciousApplicationBehaviourCategory category, SuspiciousApplicationBehaviourUseCase useCase, IEnumerable<string> breadcrumbs)
        {
            TrackEvent(new SuspiciousApplicationBehaviourEvent(category, useCase, breadcrumbs));
        }

        public void SetCorrelationId(Guid? correlationId)
        {
            CorrelationId = correlationId;
        }

        private bool IsWhitelisted(UsageLoggingEventBase usageEvent)
        {
            var whitelist = configuration?.EventWhitelist;
            // A null whitelist lets every event through. Otherwise name and version must both
            // match, so a NavigationEvent passes only when its name is listed with version 1.0.0.
            return whitelist == null || whitelist.Contains((usageEvent.EventName, usageEvent.EventVersion));
        }
    }
}
