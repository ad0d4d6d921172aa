/*
 * Runs an action once after a delay unless it is cancelled first. The constructor starts a
 * cancellable Task.Delay at once and attaches the action as a continuation. Cancel stops it if the
 * delay has not yet elapsed. Dispose cancels, waits for the completion task, then releases it and
 * the token source; later calls to Dispose do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Android.Schedule
{
    internal sealed class DelayTask : IScheduledTask
    {
        private readonly CancellationTokenSource tokenSource;
        private bool disposed;

        public DelayTask(TimeSpan timeSpan, Action action)
        {
            disposed = false;
            tokenSource = new CancellationTokenSource();

            // OnlyOnRanToCompletion means the action runs only if the delay finished uncancelled.
            // After a cancel, CompletionTask ends Canceled and the action is skipped.
            CompletionTask = Task.Delay(timeSpan, tokenSource.Token).ContinueWith(
                _ =>
                {
                    action();
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.Default);
        }

        /// <summary>
        ///  Signals cancellation of this task.
        /// </summary>
        public void Cancel()
        {
            tokenSource.Cancel();
        }

        public Task CompletionTask { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing || disposed)
            {
                return;
            }

            tokenSource?.Cancel();
            try
            {
                // Blocks until an already running action returns. The AggregateException that a
                // cancelled or faulted task raises here is swallowed.
                CompletionTask?.Wait();
            }
            catch (AggregateException)
            {
            }

            CompletionTask?.Dispose();
            tokenSource?.Dispose();
            disposed = true;
        }
    }
}
