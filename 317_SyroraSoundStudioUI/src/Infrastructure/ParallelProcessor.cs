/*
 * Limits concurrent work with a semaphore of degreeOfParallelism slots. Each ProcessItem call
 * waits for a slot, runs the function on the thread pool and frees the slot when it is done. With
 * 2 slots, a third call waits until one of the first two finishes. After Close, callers still
 * waiting get an OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.SoundStudio.UI.Infrastructure
{
    /// <summary>
    /// Runs a function on queued items, at most a given number at a time.
    /// </summary>
    public sealed class ParallelProcessor<TIn, TOut> : IDisposable
    {
        private readonly Func<TIn, TOut> process;
        private readonly SemaphoreSlim slots;
        private readonly CancellationTokenSource closing = new CancellationTokenSource();

        public ParallelProcessor(Func<TIn, TOut> process, int degreeOfParallelism)
        {
            this.process = process;
            // The count must be at least 1, because SemaphoreSlim rejects a zero or negative
            // maximum.
            slots = new SemaphoreSlim(degreeOfParallelism, degreeOfParallelism);
        }

        public async Task<TOut> ProcessItem(TIn item)
        {
            // A cancelled wait throws here, outside the try, so no slot is released that was never
            // taken.
            await slots.WaitAsync(closing.Token).ConfigureAwait(false);
            try
            {
                // Catches a Close that came while this call was getting its slot.
                closing.Token.ThrowIfCancellationRequested();
                return await Task.Run(() => process(item), closing.Token).ConfigureAwait(false);
            }
            finally
            {
                slots.Release();
            }
        }

        /// <summary>Items still waiting are dropped; running ones finish.</summary>
        public void Close()
        {
            closing.Cancel();
        }

        public void Dispose()
        {
            Close();
            closing.Dispose();
        }
    }
}
