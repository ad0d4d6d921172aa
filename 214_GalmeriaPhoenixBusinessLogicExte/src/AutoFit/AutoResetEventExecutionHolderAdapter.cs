/*
 * Wraps an AutoResetEvent behind IExecutionHolder, so a step can block in Hold until another
 * thread calls Continue. Reset clears a pending signal before new work starts.
 */
using System;
using System.Threading;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class AutoResetEventExecutionHolderAdapter : IExecutionHolder, IDisposable
    {
        private AutoResetEvent autoResetEvent;
        private bool disposed;

        public AutoResetEventExecutionHolderAdapter(AutoResetEvent autoResetEvent)
        {
            this.autoResetEvent = autoResetEvent;
        }

        public void Hold()
        {
            this.autoResetEvent.WaitOne();
        }

        public void Continue()
        {
            this.autoResetEvent.Set();
        }

        public void Reset()
        {
            this.autoResetEvent.Reset();
        }

        public void Dispose()
        {
            // Later calls return at once through the disposed flag, so the event is disposed at
            // most once and its reference is cleared.
            if (this.disposed)
            {
                return;
            }

            this.autoResetEvent?.Dispose();
            this.autoResetEvent = null;
            this.disposed = true;
        }
    }
}
