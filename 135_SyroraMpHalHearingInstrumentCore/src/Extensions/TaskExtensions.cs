/*
 * Continuation helpers for tasks. They attach a fault-only handler, swallow and log exceptions,
 * upcast a task's result, and let a caller stop waiting on a task when a token is cancelled. All
 * continuations run on the default scheduler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HearingInstrumentCore.Extensions
{
    public static class TaskExtensions
    {
        public static Task OnFault(this Task task, Action<Task> onFault)
        {
            task.ContinueWith(onFault, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
            // The original task is returned, not the continuation, so callers still see its own
            // result or exception.
            return task;
        }

        public static Task IgnoreExceptions(this Task task, ILogger logger = null)
        {
            // The returned continuation completes successfully whether the source task faulted,
            // was cancelled or succeeded. Reading t.Exception marks the fault as observed, and
            // with no logger it is silent.
            return task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    logger?.Debug(() => $"Ignored exception: {t.Exception}.");
                }
            }, TaskScheduler.Default);
        }

        public static Task<TTo> Cast<TFrom, TTo>(this Task<TFrom> task) where TFrom : TTo
        {
            // A null task gives null. If the source task faulted, reading Result throws, so the
            // cast task faults too.
            return task?.ContinueWith(t => (TTo)t.Result, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Adds cancellation to a task that does not support it on its own...unless it already has completed
        /// </summary>
        public static Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            if (task.IsCompleted)
            {
                return task;
            }

            // When the token is cancelled first, the returned task becomes Canceled at once while
            // the source task keeps running. Otherwise GetResult passes on the source task's value
            // or exception.
            return task.ContinueWith(
                 completedTask => completedTask.GetAwaiter().GetResult(),
                 cancellationToken,
                 TaskContinuationOptions.ExecuteSynchronously,
                 TaskScheduler.Default);
        }

        /// <summary>
        /// Adds cancellation to a task that does not support it on its own...unless it already has completed
        /// </summary>
        public static Task WithCancellation(this Task task, CancellationToken cancellationToken)
        {
            if (task.IsCompleted)
            {
                return task;
            }

            return task.ContinueWith(
                 completedTask => completedTask.GetAwaiter().GetResult(),
                 cancellationToken,
                 TaskContinuationOptions.ExecuteSynchronously,
                 TaskScheduler.Default);
        }
    }
}
