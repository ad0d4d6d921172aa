/*
 * Sends workflow activities to invokers registered by activity type. Each call runs under a lock
 * per session and port, so calls for the same pair run one at a time while other pairs proceed in
 * parallel. Each public entry point opens a logging scope, finds an invoker and passes a delegate
 * to ExecuteAsync. ExecuteAsync takes the pair's semaphore, awaits the delegate and releases the
 * semaphore. A batch holds the lock for the whole sequence, not for each activity.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.WorkflowProcessor
{
    internal class WorkflowProcessorImplementation : IWorkflowProcessor, IDisposable
    {
        /// <summary>
        /// Keyed by each invoker's ActivityType. ToDictionary in the constructor throws
        /// ArgumentException if two invokers report the same type.
        /// </summary>
        private readonly Dictionary<Type, IActivityInvoker> activityInvokers;
        private readonly ILogger logger;
        /// <summary>
        /// Holds one semaphore of count 1 for each sessionId plus port string. A semaphore is added
        /// on first use and only Dispose removes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> locks = new ConcurrentDictionary<string, SemaphoreSlim>();

        public WorkflowProcessorImplementation(IEnumerable<IActivityInvoker> activityInvokers, ILogger<WorkflowProcessorImplementation> logger)
        {
            ArgumentNullException.ThrowIfNull(activityInvokers);
            this.activityInvokers = activityInvokers.ToDictionary(a => a.ActivityType);
            this.logger = logger;
        }

        /// <summary>
        /// Asks the invoker for the activity's runtime type, without taking the session and port
        /// lock.
        /// </summary>
        public bool HasActivity(string sessionId, string port, Activity activity)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IWorkflowProcessor) + "." + nameof(IWorkflowProcessor.HasActivity), port));
            ArgumentNullException.ThrowIfNull(activity);
            var type = activity.GetType();
            // The lookup uses the exact runtime type. A subclass of a registered activity type
            // therefore has no invoker, and the call throws.
            var invoker = this.GetActivityInvoker(type);
            return invoker.HasActivity(sessionId, port, activity);
        }

        public async Task<ActionActivityResult> ExecuteActionActivityAsync(string sessionId, string port, ActionActivity actionActivity)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IWorkflowProcessor) + "." + nameof(IWorkflowProcessor.ExecuteActionActivityAsync) + ":" + actionActivity.Name, port));
            var activityInvoker = this.GetActivityInvoker<ActionActivity, ActionActivityResult>();
            return await this.ExecuteAsync(sessionId, port, () => activityInvoker.InvokeActivityAsync(sessionId, port, actionActivity)).ConfigureAwait(false);
        }

        public async Task<ChipActivityResult> ExecuteChipActivityAsync(string sessionId, string port, ChipActivity chipActivity)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IWorkflowProcessor) + "." + nameof(IWorkflowProcessor.ExecuteChipActivityAsync) + ":" + chipActivity.Name, port));
            var activityInvoker = this.GetActivityInvoker<ChipActivity, ChipActivityResult>();
            return await this.ExecuteAsync(sessionId, port, () => activityInvoker.InvokeActivityAsync(sessionId, port, chipActivity)).ConfigureAwait(false);
        }

        public async Task ExecuteEffectsActivityAsync(string sessionId, string port, EffectsActivity effectsActivity)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IWorkflowProcessor) + "." + nameof(IWorkflowProcessor.ExecuteEffectsActivityAsync) + ":" + effectsActivity.Name, port));
            var activityInvoker = this.GetActivityInvoker<EffectsActivity, ActivityResult>();
            // The effects result is awaited only so that the lock is held until the work finishes.
            // The method returns no value.
            await this.ExecuteAsync(sessionId, port, () => activityInvoker.InvokeActivityAsync(sessionId, port, effectsActivity)).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<ActivityResult>> ExecuteActivitiesAsync(string sessionId, string port, IEnumerable<Activity> activities)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IWorkflowProcessor) + "." + nameof(IWorkflowProcessor.ExecuteActivitiesAsync), port));
            // The lock is taken once around the whole batch, so no other call for this session and
            // port can slip in between the activities.
            return await this.ExecuteAsync(sessionId, port, () => InvokeActivitiesAsync(sessionId, port, activities)).ConfigureAwait(false);
        }

        public void Dispose()
        {
            foreach (var semaphore in this.locks.Values) {
                semaphore.Release();
                semaphore.Dispose();
            }

            this.locks.Clear();
        }

        private IActivityInvoker<TActivity, TResult> GetActivityInvoker<TActivity, TResult>()
           where TResult : ActivityResult
           where TActivity : Activity
        {
            var activityInvoker = this.GetActivityInvoker(typeof(TActivity));
            // Direct cast. The invoker registered for TActivity must implement the generic
            // interface with exactly this TResult, or the cast throws InvalidCastException.
            return (IActivityInvoker<TActivity, TResult>)activityInvoker;
        }

        private IActivityInvoker GetActivityInvoker(Type activityType)
        {
            if (this.activityInvokers.TryGetValue(activityType, out var activityInvoker)) {
                return activityInvoker;
            }
            var message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "The {0} does not have any invoker.", activityType.Name);
            throw new InvalidOperationException(message);
        }

        private async Task<IReadOnlyCollection<ActivityResult>> InvokeActivitiesAsync(string sessionId, string port, IEnumerable<Activity> activities)
        {
            ArgumentNullException.ThrowIfNull(activities);
            var results = new List<ActivityResult>();

            // Activities run in order, and each is awaited before the next starts. An exception
            // stops the batch and no partial results are returned.
            foreach (var activity in activities) {
                var activityType = activity.GetType();
                var invoker = this.GetActivityInvoker(activityType);
                var result = await invoker.InvokeActivityAsync(sessionId, port, activity).ConfigureAwait(false);

                // Results of activities whose exact type is EffectsActivity are dropped, so the
                // returned list can be shorter than the input. An empty input gives an empty
                // collection.
                if (activityType != typeof(EffectsActivity)) {
                    results.Add(result);
                }
            }

            return new ReadOnlyCollection<ActivityResult>(results);
        }

        private async Task<T> ExecuteAsync<T>(string sessionId, string port, Func<Task<T>> activity)
        {
            // A new semaphore starts with one free slot. The first caller enters at once, and
            // later callers with the same key wait until it is released.
            var semaphore = this.locks.GetOrAdd(sessionId + port, _ => new SemaphoreSlim(1));

            try {
                await semaphore.WaitAsync().ConfigureAwait(false);
                return await activity().ConfigureAwait(false);
            }
            finally {
                semaphore.Release();
            }
        }
    }
}
