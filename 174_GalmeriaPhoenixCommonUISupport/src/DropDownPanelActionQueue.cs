/*
 * A singleton queue where callers enqueue actions and later run them as a batch.
 * ProcessQueuedActions takes a snapshot, clears the queue, then invokes the snapshot in enqueue
 * order.
 */
using System;
using System.Collections.Concurrent;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IDropDownPanelActionQueue), IsSingleton = true)]
    internal class DropDownPanelActionQueue : IDropDownPanelActionQueue
    {
        private readonly ConcurrentQueue<Action> actionQueue;

        public DropDownPanelActionQueue()
        {
            actionQueue = new ConcurrentQueue<Action>();
        }

        public void EnqueueAction(Action action)
        {
            actionQueue.Enqueue(action);
        }

        /// <summary>
        /// Actions enqueued by a running action land after the clear and wait for the next call. If
        /// an action throws, the rest of the snapshot is not run and not re-queued.
        /// </summary>
        public void ProcessQueuedActions()
        {
            var queuedActions = actionQueue.ToArray();
            ClearQueue();

            foreach (var action in queuedActions)
            {
                action();
            }
        }

        /// <summary>
        /// Dequeues until empty, discarding each item.
        /// </summary>
        private void ClearQueue()
        {
            while (actionQueue.TryDequeue(out _));
        }
    }
}
