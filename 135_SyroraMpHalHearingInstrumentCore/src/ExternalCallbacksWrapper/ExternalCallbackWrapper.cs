/*
 * Runs externally supplied callbacks one at a time per queue id. Each id gets its own ActionBlock
 * with a parallelism of 1, so actions for one id run on the thread pool in the order they were
 * posted, while different ids run side by side. The caller's logging scope is captured when an
 * action is posted and restored while it runs. ProcessOutgoingCallbacks removes a queue and waits
 * for it to drain, and a later RaiseCallbacks with that id creates a fresh queue.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper
{
    public class ExternalCallbackWrapper : IExternalCallbackWrapper
    {
        /// <summary>
        /// The key is the queue id, with null stored as the empty string.
        /// </summary>
        private readonly ConcurrentDictionary<string, ActionBlock<(Action action, string methodName, LoggingScope scope)>> callbackQueues;
        private readonly ILogger logger;

        public ExternalCallbackWrapper(ILoggerProvider loggerProvider)
        {
            logger = loggerProvider?.GetLogger<ExternalCallbackWrapper>();
            callbackQueues = new ConcurrentDictionary<string, ActionBlock<(Action action, string methodName, LoggingScope scope)>>();
        }

        public ExternalCallbackWrapper(ILogger logger)
        {
            this.logger = logger;
            callbackQueues = new ConcurrentDictionary<string, ActionBlock<(Action action, string methodName, LoggingScope scope)>>();
        }

        public void RaiseCallbacks(string callbackQueueId, Action actionToQueue, [CallerMemberName] string methodName = null)
        {
            // GetOrAdd's factory may run more than once when calls race, but only one block is
            // kept for each id.
            var callbackQueue = callbackQueues.GetOrAdd(callbackQueueId ?? string.Empty, _ => new ActionBlock<(Action action, string methodName, LoggingScope scope)>(
                (input) =>
                {
                    (Action actionToRun, string methodNameFromInput, LoggingScope scope) = input;
                    // The scope is applied around this one action and disposed afterwards.
                    using var _ = logger?.SetScopedContext(scope);
                    try
                    {
                        actionToRun();
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed, so one failing callback does not
                        // stop later ones in the same queue.
                        logger?.Warn($"An error occurred when raising the callbacks for method '{methodNameFromInput}'.", e);
                    }
                }, new ExecutionDataflowBlockOptions() { TaskScheduler = TaskScheduler.Default, MaxDegreeOfParallelism = 1 }));

            // The scope is read on the posting thread, so the callback logs under the context of
            // the code that raised it.
            callbackQueue.Post((actionToQueue, methodName, logger?.GetScope()));
        }

        /// <summary>
        /// Removes the queue and waits until all items from it have been executed.
        /// </summary>
        public async Task ProcessOutgoingCallbacks(string callbackQueueId)
        {
            // An unknown id returns at once. Null maps to the empty string, as it does in
            // RaiseCallbacks.
            if (callbackQueues.TryRemove(callbackQueueId ?? string.Empty, out var callbackQueue))
            {
                logger?.Debug(() => $"Waiting fo items to process on callbackQueue: {callbackQueue}.");
                // Complete stops the block from taking new items. Completion then finishes once
                // every item already queued has run.
                callbackQueue.Complete();
                await callbackQueue.Completion.ConfigureAwait(false);
                logger?.Debug(() => $"Items processed on callbackQueue: {callbackQueue}.");
            }
        }
    }
}
