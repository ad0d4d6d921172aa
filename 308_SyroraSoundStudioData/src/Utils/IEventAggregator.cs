using System;
using System.Threading.Tasks;

namespace Syrora.SoundStudio.Data.Utils
{
    /// <summary>
    /// A common interface for event publishing and subscription.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Subscribes to a specific event. When an event of the same
        /// type has been published, passed handler function will be
        /// called with the event data as an argument.
        /// </summary>
        /// <typeparam name="TEvent">Event type to be handled.</typeparam>
        /// <param name="handler">Event handler function.</param>
        /// <returns>A disposable subscription.</returns>
        IDisposable Subscribe<TEvent>(Func<TEvent, Task> handler);

        /// <summary>
        /// Publishes an event. Subscribers with the same event type will
        /// be called with the event data sent by the event publisher.
        /// </summary>
        /// <typeparam name="TEvent">Event type.</typeparam>
        /// <param name="data">Event data.</param>
        Task Publish<TEvent>(TEvent data);
    }
}
