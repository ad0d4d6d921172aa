using System.Collections.Generic;
using System.Linq;
using Prism.Events;
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// The base class for all application events.
    /// </summary>
    /// <typeparam name="TEvent"></typeparam>
    public abstract class PhoenixEvent<TEvent> : PubSubEvent<TEvent>
    {
        /// <summary>
        /// Publishes the specified payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void Publish(TEvent payload)
        {
            // Subscribers run before the system notification, so listeners to the system event see
            // it only after every subscriber has finished.
            InternalPublish(payload);
            // The system event carries only the concrete event's type name; it is skipped while no
            // aggregator has been assigned.
            PhoenixSystemEvent.EventAggregator?.GetEvent<PhoenixSystemEvent>().Publish(GetType().Name);
        }

        /// <summary>
        /// Collects the strategies under the lock and invokes them after releasing it, so a
        /// subscriber that subscribes or unsubscribes during publishing does not deadlock or change
        /// the list being iterated.
        /// </summary>
        protected override void InternalPublish(params object[] arguments)
        {
            // Runs before the snapshot, so subscriptions whose targets were collected are not
            // invoked.
            TryToPrune();

                var strategies = new List<System.Action<object[]>>();

                lock (Subscriptions)
                {
                    // Snapshot taken inside the lock, so both passes work on the same set of
                    // subscriptions.
                    var ts = Subscriptions.ToArray();

                    // First pass: every subscription that is not dispatcher-based, so these run
                    // before the UI-thread ones.
                    foreach (var s in ts.Except(ts.OfType<DispatcherEventSubscription<TEvent>>()))
                    {
                        AddStrategy(s.GetExecutionStrategy(), ref strategies);
                    }
                    // Second pass: dispatcher subscriptions, which hand the call to the UI thread
                    // after the others have been invoked.
                    foreach (var s in ts.OfType<DispatcherEventSubscription<TEvent>>())
                    {
                        AddStrategy(s.GetExecutionStrategy(), ref strategies);
                    }
                }

                foreach (var s in strategies)
                {
                    s.Invoke(arguments);
                }
        }

        private static void AddStrategy(System.Action<object[]> s, ref List<System.Action<object[]>> strategies)
        {
            // A null strategy means the subscription's target is gone, and it is left out.
            if (s != null)
            {
                strategies.Add(s);
            }
        }



        /// <summary>
        /// Check if it is time to clear leftover subscriptions
        /// </summary>
        public virtual bool TryToPrune()
        {
            // Default behaviour prunes on every publish; derived events may override this to prune
            // less often.
            Prune();
            return true;
        }
    }


    /// <summary>
    /// An event type aggregating the event system used by the application.
    /// </summary>
    public class PhoenixSystemEvent : PubSubEvent<string>
    {
        /// <summary>
        /// Static and settable by anyone; until it is assigned, Publish sends no system
        /// notification.
        /// </summary>
        public static Prism.Events.IEventAggregator EventAggregator;
    }
}
