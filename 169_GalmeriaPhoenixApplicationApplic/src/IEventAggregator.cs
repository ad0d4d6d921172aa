using Prism.Events;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Interface for publishing events to the rest of the application.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Subscribes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="threadOption">The thread option.</param>
        void SubscribeSystemEvent(System.Action<string> action, EventThread threadOption = EventThread.Publisher);

        /// <summary>
        /// Subscribes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        void Subscribe<TEventType>(System.Action<TEventType> action, EventThread threadOption = EventThread.Publisher) where TEventType : PhoenixEvent<TEventType>, new();

        /// <summary>
        /// Subscribes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        void Subscribe<TEventType>(System.Action<TEventType> action, EventThread threadOption, bool keepSubscriptionAlive) where TEventType : PhoenixEvent<TEventType>, new();

        /// <summary>
        /// Subscribes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        void Subscribe<TEventType, TArgType>(System.Action<TArgType> action, EventThread threadOption) where TEventType : PhoenixEvent<TArgType>, new();


        /// <summary>
        /// Unsubscribes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        void UnsubscribeSystemEvent(System.Action<string> action);

        /// <summary>
        /// Unsubscribes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        void Unsubscribe<TEventType>(System.Action<TEventType> action) where TEventType : PhoenixEvent<TEventType>, new();

        /// <summary>
        /// Unsubscribes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        void Unsubscribe<TEventType, TPayload>(System.Action<TPayload> action) where TEventType : PhoenixEvent<TPayload>, new();

        /// <summary>
        /// Publishes the specified event to publish.
        /// </summary>
        /// <param name="eventToPublish">The event to publish.</param>
        void PublishSystemEvent(string eventToPublish);

        /// <summary>
        /// Publishes the specified event to publish.
        /// </summary>
        /// <param name="eventToPublish">The event to publish.</param>
        void Publish<TEventType>(TEventType eventToPublish) where TEventType : PubSubEvent<TEventType>, new();

        /// <summary>
        /// Publishes the specified event to publish.
        /// </summary>
        /// <param name="eventToPublish">The event to publish.</param>
        void Publish<TEventType, TPayload>(TPayload eventToPublish) where TEventType : PubSubEvent<TPayload>, new();


        /// <summary>
        /// Tries to the prune event (<typeparamref name="TEventType"/>). Pruning means to remove any subscription that have references to a non-existing target object.
        /// </summary>
        /// <typeparam name="TEventType">To <see cref="PhoenixEvent{TEvent}"/> that is already specialized</typeparam>
        bool TryPruneEvent<TEventType>() where TEventType : PhoenixEvent<TEventType>, new();
    }
}
