/*
 * Tracks which conditions must be invalidated when a given event type is published.
 * RegisterInvalidateOn keys each (condition, filter) pair by the event type and subscribes to the
 * event aggregator the first time that type appears. OnPhoenixEvent receives every such event,
 * finds the list by the event's runtime type, invalidates each condition whose filter accepts the
 * event, and publishes a refresh-suggested event carrying that condition's Id. The dictionary is
 * shared by registration and the subscription callbacks.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.Conditions.Common
{
    [Export (typeof(IConditionInvalidatingEventHandler), IsSingleton = true)]
    public class ConditionInvalidatingEventHandler : IConditionInvalidatingEventHandler
    {
        /// <summary>
        /// One list per event type; each entry pairs a condition with an untyped filter that casts
        /// back to the registered event type.
        /// </summary>
        private Dictionary<Type, List<(ConditionBase ConditionId, Func<object, bool> Evaluate)>> allSubscribers;
        private IEventAggregator eventAggregator;

        [ImportingConstructor]
        public ConditionInvalidatingEventHandler(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;

            allSubscribers = new Dictionary<Type, List<(ConditionBase, Func<object, bool>)>>();
        }

        public void RegisterInvalidateOn<TEvent>(ConditionBase conditionId, Func<TEvent, bool> filter) where TEvent : PhoenixEvent<TEvent>, new ()
        {
            var thisPubsubCondition = typeof(TEvent);
            if (!allSubscribers.TryGetValue(thisPubsubCondition, out var subscriberThisEvent))
            {
                subscriberThisEvent = new List<(ConditionBase ConditionId, Func<object, bool> Evaluate)>();
                allSubscribers.Add(thisPubsubCondition, subscriberThisEvent);

                // Subscribes only when the type is first seen, so a type with five registered
                // conditions still gets one callback that walks all five entries.
                eventAggregator.Subscribe<TEvent>(e => OnPhoenixEvent(e), EventThread.Other);
            }

            // A null filter becomes a predicate that always returns true, so the condition is
            // invalidated on every event of this type.
            subscriberThisEvent.Add((conditionId, o => filter == null || filter((TEvent)o)));
        }

        private void OnPhoenixEvent(object o)
        {
            // The lookup uses the exact runtime type, matching the typeof(TEvent) key stored at
            // registration. The query is lazy and runs the filters only as the foreach walks it.
            var toInvalidate = allSubscribers[o.GetType()].Where(s => s.Evaluate(o)).Select(s => s.ConditionId);

            foreach (var c in toInvalidate)
            {
                c.Invalidate();
                RefreshApplicationStateTransitionsForCondition(c.Id);
            }
        }

        private void RefreshApplicationStateTransitionsForCondition(string conditionId)
        {
            eventAggregator.Publish(new ApplicationStateTransitionsForConditionRefreshSuggestedEvent()
            {
                ConditionId = conditionId
            });
        }
    }
}
