/*
 * Create picks one of two processors, and both raise ActionProcessed after each action they
 * handle. The asynchronous one chains each action as a thread-pool continuation of the previous
 * tail task, so actions never overlap. It keeps the newest token source in current and cancels the
 * old one before replacing it, all under the lock. Dispose and Process share that lock, so no new
 * action can be queued once disposal has started.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Creates the processors of cancellable actions: a synchronous one runs each action at once on the calling thread;
/// an asynchronous one runs the actions one after another in the background, and a new action cancels the one
/// still running or waiting (only the latest request matters).
/// </summary>
[Export(typeof(ICancellableActionProcessorFactory), IsSingleton = true)]
public sealed class CancellableActionProcessorFactory : ICancellableActionProcessorFactory
{
    public ICancellableActionProcessor Create(bool isSynchronous)
    {
        return isSynchronous ? new SynchronousProcessor() : new AsynchronousProcessor();
    }

    private sealed class SynchronousProcessor : ICancellableActionProcessor
    {
        private bool disposed;

        public event EventHandler<EventArgs> ActionProcessed;

        public void Process(CancellableAction action)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(ICancellableActionProcessor));
            }

            // The token here is never cancelled. If the action throws, the exception reaches the
            // caller and ActionProcessed is not raised.
            action.Execute(CancellationToken.None);
            ActionProcessed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    private sealed class AsynchronousProcessor : ICancellableActionProcessor
    {
        private readonly object locker = new object();
        private Task tail = Task.CompletedTask;
        private CancellationTokenSource current;
        private bool disposed;

        public event EventHandler<EventArgs> ActionProcessed;

        public void Process(CancellableAction action)
        {
            lock (locker)
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(nameof(ICancellableActionProcessor));
                }

                // Suppose A is running and B is queued when C arrives. B's source is cancelled, so
                // B is skipped, and C runs after A ends. A already saw its own token cancelled
                // when B arrived.
                current?.Cancel();
                var cancellation = current = new CancellationTokenSource();
                // A continuation with no options runs whatever state the previous task ended in,
                // so one failing action does not stop the chain.
                tail = tail.ContinueWith(_ => Run(action, cancellation), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            }
        }

        private void Run(CancellableAction action, CancellationTokenSource cancellation)
        {
            try
            {
                // An action that was superseded while it waited is never started.
                if (!cancellation.IsCancellationRequested)
                {
                    action.Execute(cancellation.Token);
                }
            }
            catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
            {
            }
            finally
            {
                // The event is raised even when the action was skipped, was cancelled or threw.
                ActionProcessed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                disposed = true;
                // Continuations already chained still run, but each one skips its action because
                // its source has been cancelled.
                current?.Cancel();
            }
        }
    }
}
