/*
 * Runs queued work one item at a time on a single thread that is created on the first enqueue.
 * WaitTask wraps an action so a caller can block until the action has run on that thread.
 * TaskQueue keeps tasks in a BlockingCollection, and the worker takes them in FIFO order. An
 * exception from a task is logged and switches the application status to faulted, and the worker
 * then carries on. Dispose stops new additions, waits a bounded time for the worker to drain the
 * queue, then cancels it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    sealed class WaitTask : ILightTask, IDisposable
    {
        private Action action;
        private readonly object completedEventLockObject = new object();
        /// <summary>
        /// Auto-reset: the first Wait after completion returns and clears the signal, so a second
        /// Wait blocks until it times out.
        /// </summary>
        private EventWaitHandle completedEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

        public WaitTask(Action action)
        {
            this.action = action;
            completedEvent.Reset();
        }

        public void Dispose()
        {
            lock (completedEventLockObject)
            {
                if (completedEvent != null)
                {
                    completedEvent.Dispose();
                    completedEvent = null;
                }
            }
        }

        /// <summary>
        /// Runs the action at most once, since it is cleared in finally. The event is signalled
        /// even when the action throws, so a waiter wakes up, while the exception still propagates
        /// to the caller. If the action was null, the event is never set.
        /// </summary>
        public void Execute()
        {
            if (action != null)
            {
                try
                {
                    action();
                }
                finally
                {
                    action = null;

                    // The lock keeps Set from running on a handle that Dispose is releasing at the
                    // same moment.
                    lock (completedEventLockObject)
                    {
                        completedEvent?.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if the action finished within the timeout and false otherwise; throws once
        /// the task has been disposed.
        /// </summary>
        public bool Wait(int millisecondsTimeout = Timeout.Infinite)
        {
            if (completedEvent == null) throw new InvalidOperationException("Cannot wait on a disposed object.");
            return completedEvent.WaitOne(millisecondsTimeout);
        }
    }

    interface ITaskQueue : IDisposable
    {
        void QueueTask(Action task);
        void QueueTask(ILightTask task);
    }

    [Export(typeof(ITaskQueue), IsSingleton = false)]
    class TaskQueue : ITaskQueue
    {
        private Thread taskThread;
        private readonly object taskThreadLockObject = new object();
        private readonly IApplicationStatusController applicationStatusController;
        private readonly ILogging logging;

        /// <summary>
        /// Becomes false after CompleteAdding; QueueTask then returns without adding anything.
        /// </summary>
        private bool CanAdd => !tasks.IsAddingCompleted && !tasks.IsCompleted;

        /// <summary>
        /// With no collection argument, BlockingCollection is backed by a ConcurrentQueue, so tasks
        /// run in the order they were added.
        /// </summary>
        private readonly BlockingCollection<ILightTask> tasks = new BlockingCollection<ILightTask>();
        private CancellationTokenSource cancellationToken = new CancellationTokenSource();

        [ImportingConstructor]
        public TaskQueue(IApplicationStatusController applicationStatusController, ILogging<TaskQueue> logging)
        {
            this.applicationStatusController = applicationStatusController;
            this.logging = logging;
        }

        public void QueueTask(Action task)
        {
            if (!CanAdd) return;
            CheckThread();
            // The action is wrapped in SimpleTask so that it flows through the same ILightTask
            // path.
            tasks.TryAdd(new SimpleTask(task));
        }

        public void QueueTask(ILightTask task)
        {
            if (!CanAdd) return;
            CheckThread();
            tasks.TryAdd(task);
        }

        private void Finish()
        {
            if (taskThread == null) return;

            // After this call the consuming loop in DoWork ends once the remaining tasks have run,
            // so the worker exits on its own.
            tasks.CompleteAdding();

            // Join is tried with attempts from 50 down to 0, which is 51 calls of 100 ms, so the
            // wait lasts up to about 5.1 seconds.
            for (var attempts = 50; !taskThread.Join(100) && attempts > 0; attempts--)
            {
            }

            // If the worker is still running, it returns before its next task; a task already
            // running is not interrupted.
            cancellationToken.Cancel();
        }

        #region IDispose

        public void Dispose()
        {
            if (taskThread != null)
            {
                Finish();

                // The collection is disposed only when the worker has ended; otherwise it is left
                // for the live thread.
                if (!taskThread.IsAlive) tasks.Dispose();

                taskThread = null;
            }

            if (cancellationToken != null)
            {
                cancellationToken.Dispose();
                cancellationToken = null;
            }
        }
        #endregion

        /// <summary>
        /// The lock ensures that concurrent first enqueues start exactly one worker.
        /// </summary>
        private void CheckThread()
        {
            lock (taskThreadLockObject)
            {
                if (taskThread == null)
                {
                    taskThread = new Thread(DoWork);
                    // A new Thread is a foreground thread by default, so it keeps the process
                    // alive until DoWork returns.
                    taskThread.Start(cancellationToken.Token);
                }
            }
        }

        private void DoWork(object par)
        {
            var ct = (CancellationToken)par;

            // Blocks while the queue is empty, and ends once adding is complete and the queue is
            // empty.
            foreach (var task in tasks.GetConsumingEnumerable())
            {
                // Cancellation is checked only between tasks.
                if (ct.IsCancellationRequested)
                {
                    return;
                }
                ExecuteTask(task);
            }
        }

        /// <summary>
        /// The exception is caught so that one failing task does not end the worker; later tasks
        /// still run.
        /// </summary>
        private void ExecuteTask(ILightTask task)
        {
            try
            {
                task.Execute();
            }
            catch (Exception exception)
            {
                logging.Error("During execution of StateMachine task there was exception. This might indicate that there is a problem in View/ViewModel initialization.", exception);
                applicationStatusController.ChangeToFaulted(exception);
            }
        }
    }
}
