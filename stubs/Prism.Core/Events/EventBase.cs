// Stand-in for Prism.Core (Prism.Events): only the members the project calls.
namespace Prism.Events
{
    /// <summary>Keeps the subscriptions of one event and calls them on publish.</summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<IEventSubscription> Subscriptions => subscriptions;

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            if (eventSubscription == null)
            {
                throw new ArgumentNullException(nameof(eventSubscription));
            }

            eventSubscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);
            lock (Subscriptions)
            {
                Subscriptions.Add(eventSubscription);
            }

            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            foreach (var executionStrategy in PruneAndReturnStrategies())
            {
                executionStrategy(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                var subscription = Subscriptions.FirstOrDefault(s => s.SubscriptionToken == token);
                if (subscription != null)
                {
                    Subscriptions.Remove(subscription);
                }
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                return Subscriptions.Any(s => s.SubscriptionToken == token);
            }
        }

        /// <summary>Removes the subscriptions whose subscriber is gone.</summary>
        public virtual void Prune()
        {
            lock (Subscriptions)
            {
                subscriptions.RemoveAll(s => s.GetExecutionStrategy() == null);
            }
        }

        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            var returnList = new List<Action<object[]>>();
            lock (Subscriptions)
            {
                for (var i = subscriptions.Count - 1; i >= 0; i--)
                {
                    var listItem = subscriptions[i].GetExecutionStrategy();
                    if (listItem == null)
                    {
                        subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        returnList.Add(listItem);
                    }
                }
            }

            // Subscribers run in the order they subscribed here; Prism.Core returns this list as
            // gathered, newest subscription first, so its subscribers run in reverse order.
            returnList.Reverse();
            return returnList;
        }
    }
}
