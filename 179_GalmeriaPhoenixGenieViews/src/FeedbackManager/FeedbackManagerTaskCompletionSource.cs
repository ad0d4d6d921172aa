/*
 * Turns the feedback limit manager's fire-and-forget operations into Tasks that complete when the
 * event aggregator reports a matching completion event. Each operation follows the same steps:
 * reject a second call while one is pending, create a TaskCompletionSource, subscribe a handler,
 * call the manager, and return the task. The handler ignores events for other operation names.
 * When the name matches, it unsubscribes, completes the task and clears the field, which allows
 * the next call.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    /// <summary>
    /// Not exported as a singleton, so the one-pending-call rule applies to each instance
    /// separately.
    /// </summary>
    [Export(typeof(IFeedbackManagerTaskCompletionSource), IsSingleton = false)]
    public class FeedbackManagerTaskCompletionSource : IFeedbackManagerTaskCompletionSource
    {
        private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;
        private readonly Lazy<IEventAggregator> eventAggregator;

        /// <summary>
        /// Each field is non-null only while its operation waits for a completion event, and each
        /// operation is guarded independently of the others.
        /// </summary>
        private TaskCompletionSource<object> discardMeasurement;
        private TaskCompletionSource<object> restoreOriginalGain;
        private TaskCompletionSource<object> reduceGain;

        [ImportingConstructor]
        public FeedbackManagerTaskCompletionSource(Lazy<IFeedbackLimitManager> feedbackLimitManager, Lazy<IEventAggregator> eventAggregator)
        {
            this.feedbackLimitManager = feedbackLimitManager;
            this.eventAggregator = eventAggregator;
        }

        #region DiscardMeasurement
        /// <summary>
        /// All three handlers receive the same event type, so the operation name decides which
        /// pending task an event completes.
        /// </summary>
        private void OnCompletedEventDiscardMeasurement(FeedbackMeasurementOperationCompletedEvent e)
        {
            if (this.discardMeasurement == null)
            {
                throw new InvalidOperationException("Invalid use OnCompletedEventDiscardMeasurement. TaskCompletionSource null");
            }

            if (e.OperationName == "DiscardMeasurement")
            {
                this.UnsubscribeFromEvent<FeedbackMeasurementOperationCompletedEvent>(this.OnCompletedEventDiscardMeasurement);
                // The task's result is always null; only its completion matters.
                this.discardMeasurement.SetResult(null);
                this.discardMeasurement = null;
            }
        }

        public Task DiscardMeasurementAsync(string sessionId, StrictSide[] sides, MeasuredLimitType type)
        {
            // Only one discard may be pending per instance; a second call before the event arrives
            // throws.
            if (this.discardMeasurement != null)
            {
                throw new InvalidOperationException("Invalid use of DiscardMeasurementAsync");
            }

            this.discardMeasurement = new TaskCompletionSource<object>();
            // Subscribing before calling the manager makes sure a completion event raised during
            // or just after the call is not missed.
            this.SubscribeToEvent<FeedbackMeasurementOperationCompletedEvent>(this.OnCompletedEventDiscardMeasurement);
            
            this.feedbackLimitManager.Value.DiscardMeasurement(sessionId, sides, type);
            // Nothing here faults or cancels this task; it completes only when a matching event
            // arrives.
            return this.discardMeasurement.Task;
        }
        #endregion

        #region RestoreOriginalGain
        /// <summary>
        /// Works the same way as the discard handler, matching the "RestoreOriginalGain" operation
        /// name.
        /// </summary>
        private void OnCompletedEventRestoreOriginal(FeedbackMeasurementOperationCompletedEvent e)
        {
            if (restoreOriginalGain == null)
            {
                throw new InvalidOperationException("Invalid use OnCompletedEventRestoreOriginal. TaskCompletionSource null");
            }

            if (e.OperationName == "RestoreOriginalGain")
            {
                this.UnsubscribeFromEvent<FeedbackMeasurementOperationCompletedEvent>(this.OnCompletedEventRestoreOriginal);
                this.restoreOriginalGain.SetResult(null);
                restoreOriginalGain = null;
            }
        }

        /// <summary>
        /// As with DiscardMeasurementAsync: one pending call at most, subscription before the
        /// manager call, and completion on the matching event.
        /// </summary>
        public Task RestoreOriginalGainAsync(string sessionId, StrictSide[] sides)
        {
            if (restoreOriginalGain != null)
            {
                throw new InvalidOperationException("Invalid use of RestoreOriginalGainAsync");
            }

            restoreOriginalGain = new TaskCompletionSource<object>();
            this.SubscribeToEvent<FeedbackMeasurementOperationCompletedEvent>(this.OnCompletedEventRestoreOriginal);
            
            this.feedbackLimitManager.Value.RestoreOriginalGain(sessionId, sides);
            return restoreOriginalGain.Task;
        }

        #endregion

        #region ReduceGain
        /// <summary>
        /// Works the same way as the other handlers, matching the "ReduceGain" operation name.
        /// </summary>
        private void OnCompletedEventReduceGain(FeedbackMeasurementOperationCompletedEvent e)
        {
            if (reduceGain == null)
            {
                throw new InvalidOperationException("Invalid use OnCompletedEventReduceGain. TaskCompletionSource null");
            }

            if (e.OperationName == "ReduceGain")
            {
                this.UnsubscribeFromEvent<FeedbackMeasurementOperationCompletedEvent>(this.OnCompletedEventReduceGain);
                this.reduceGain.SetResult(null);
                this.reduceGain = null;
            }
        }

        /// <summary>
        /// Unlike the other operations, this one takes an ActionScope rather than a side array.
        /// </summary>
        public Task ReduceGainAsync(string sessionId, ActionScope scope, MeasuredLimitType type)
        {
            if (reduceGain != null)
            {
                throw new InvalidOperationException("Invalid use of ReduceGainAsync");
            }

            reduceGain = new TaskCompletionSource<object>();
            this.SubscribeToEvent<FeedbackMeasurementOperationCompletedEvent>(this.OnCompletedEventReduceGain);

            this.feedbackLimitManager.Value.ReduceGain(sessionId, scope, type);
            return reduceGain.Task;
        }

        #endregion

        /// <summary>
        /// Handlers are subscribed for main-thread delivery, so each task completes from the main
        /// thread.
        /// </summary>
        private void SubscribeToEvent<TEventType>(Action<TEventType> action)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            this.eventAggregator.Value.Subscribe(action, EventThread.MainThread);
        }

        private void UnsubscribeFromEvent<TEventType>(Action<TEventType> action)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            this.eventAggregator.Value.Unsubscribe(action);
        }
    }
}
