// Stand-in for Prism.Core (Prism.Events): only the members the project calls.
namespace Prism.Events
{
    /// <summary>Hands out one instance of each event type.</summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        // The context of the thread that creates the aggregator, used for UIThread subscriptions.
        private readonly SynchronizationContext syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existingEvent))
                {
                    var newEvent = new TEventType { SynchronizationContext = syncContext };
                    events[typeof(TEventType)] = newEvent;
                    return newEvent;
                }

                return (TEventType)existingEvent;
            }
        }
    }
}
