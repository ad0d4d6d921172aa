/*
 * Adapts the Prism event aggregator to the application's own IEventAggregator interface. Each call
 * gets the Prism event object by type through GetEvent and forwards the subscribe, unsubscribe or
 * publish call to it, translating the EventThread choice into a Prism ThreadOption. Publishing
 * first writes a debug log entry with the published value's type name when logging is available.
 * System events are plain strings routed through the PhoenixSystemEvent type.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Wrapper class around the Prism.Events.IEventAggregator.
    /// </summary>
    [Export(typeof(IEventAggregator), IsSingleton = true)]
    internal class EventAggregatorWrapper : IEventAggregator, ILoggable
    {
        /// <summary>
        /// Resolved on first use, so the Prism aggregator is not created until an event call is
        /// made.
        /// </summary>
        private readonly Lazy<Prism.Events.IEventAggregator> prismEventAggregator;
        private readonly Lazy<ILogging<EventAggregatorWrapper>> logging;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventAggregatorWrapper"/> class.
        /// </summary>
        /// <param name="prismEventAggregator">
        /// The <see cref="Prism.Events.IEventAggregator"/> from Prism.
        /// </param>
        /// <param name="logging">
        /// Imports a <see cref="Lazy{T}"/> to avoid loading the assembly "Galmeria.Phoenix.ApplicationService.LoggingService"
        /// if the log is not used.
        /// </param>
        [ImportingConstructor]
        public EventAggregatorWrapper(
            Lazy<Prism.Events.IEventAggregator> prismEventAggregator,
            [Instance(IsOptional = true)] Lazy<ILogging<EventAggregatorWrapper>> logging = null)
        {
            this.prismEventAggregator = prismEventAggregator;
            this.logging = logging;
        }

        public ILogging Logging => this.logging?.Value;

        /// <inheritdoc/>
        public void SubscribeSystemEvent(Action<string> action, EventThread threadOption)
        {
            // An EventThread value outside the three known ones makes Convert throw before
            // anything is subscribed.
            this.prismEventAggregator.Value.GetEvent<PhoenixSystemEvent>().Subscribe(action, this.Convert(threadOption));
        }

        /// <inheritdoc/>
        public void Subscribe<TEventType>(Action<TEventType> action, EventThread threadOption)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            // Uses Prism's default subscription, which by the library's rules holds the action by
            // weak reference.
            this.prismEventAggregator.Value.GetEvent<TEventType>().Subscribe(action, this.Convert(threadOption));
        }

        /// <inheritdoc/>
        public void Subscribe<TEventType>(Action<TEventType> action, EventThread threadOption, bool keepSubscriptionAlive)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            // Passing true for keepSubscriptionAlive makes Prism hold a strong reference, so the
            // subscriber stays alive until it unsubscribes.
            this.prismEventAggregator.Value.GetEvent<TEventType>().Subscribe(action, this.Convert(threadOption), keepSubscriptionAlive);
        }

        /// <inheritdoc/>
        public void Subscribe<TEventType, TArgType>(Action<TArgType> action, EventThread threadOption)
            where TEventType : PhoenixEvent<TArgType>, new()
        {
            // Here the event type and its payload type differ, so the action receives TArgType
            // rather than the event object.
            this.prismEventAggregator.Value.GetEvent<TEventType>().Subscribe(action, this.Convert(threadOption));
        }

        /// <inheritdoc/>
        public void UnsubscribeSystemEvent(Action<string> action)
        {
            // Prism removes the subscription whose action equals the given delegate.
            this.prismEventAggregator.Value.GetEvent<PhoenixSystemEvent>().Unsubscribe(action);
        }

        /// <inheritdoc/>
        public void Unsubscribe<TEventType>(Action<TEventType> action)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            this.prismEventAggregator.Value.GetEvent<TEventType>().Unsubscribe(action);
        }

        /// <inheritdoc/>
        public void Unsubscribe<TEventType, TPayload>(Action<TPayload> action)
            where TEventType : PhoenixEvent<TPayload>, new()
        {
            this.prismEventAggregator.Value.GetEvent<TEventType>().Unsubscribe(action);
        }

        /// <inheritdoc/>
        public void PublishSystemEvent(string eventToPublish)
        {
            // Logged under the type name String, since the log names only the generic argument.
            this.LogEventPublish(eventToPublish);

            this.prismEventAggregator.Value.GetEvent<PhoenixSystemEvent>().Publish(eventToPublish);
        }

        /// <inheritdoc/>
        public void Publish<TEventType>(TEventType eventToPublish)
            where TEventType : Prism.Events.PubSubEvent<TEventType>, new()
        {
            this.LogEventPublish(eventToPublish);

            this.prismEventAggregator.Value.GetEvent<TEventType>().Publish(eventToPublish);
        }

        /// <inheritdoc/>
        public void Publish<TEventType, TPayload>(TPayload eventToPublish)
            where TEventType : Prism.Events.PubSubEvent<TPayload>, new()
        {
            // T in LogEventPublish is TPayload here, so the log names the payload type, not
            // TEventType.
            this.LogEventPublish(eventToPublish);

            this.prismEventAggregator.Value.GetEvent<TEventType>().Publish(eventToPublish);
        }

        /// <inheritdoc/>
        public bool TryPruneEvent<TEventType>()
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            TEventType phoenixEvent = this.prismEventAggregator.Value.GetEvent<TEventType>();
            // Returns false when no event object comes back; otherwise the result is whatever the
            // event's TryToPrune reports.
            return phoenixEvent != null && phoenixEvent.TryToPrune();
        }

        private Prism.Events.ThreadOption Convert(EventThread threadOption)
        {
            switch (threadOption)
            {
                case EventThread.CurrentThread:
                    // CurrentThread maps to Prism's PublisherThread: handlers run on the thread
                    // that calls Publish.
                    return Prism.Events.ThreadOption.PublisherThread;

                case EventThread.UIThread:
                    return Prism.Events.ThreadOption.UIThread;

                case EventThread.BackgroundThread:
                    return Prism.Events.ThreadOption.BackgroundThread;

                default:
                    throw new ArgumentOutOfRangeException(nameof(threadOption), threadOption, null);
            }
        }

        private void LogEventPublish<T>(T eventData)
        {
            // A null value is published without a log entry; the message holds only the type name,
            // never the event data.
            if (eventData != null && this.Log().IsDebugEnabled)
            {
                this.Log().Debug($"Publish event: {typeof(T).Name}");
            }
        }
    }
}
