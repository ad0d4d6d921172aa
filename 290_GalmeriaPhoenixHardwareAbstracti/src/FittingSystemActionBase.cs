/*
 * Shared wait machinery for fitting-system requests. A subclass constructor subscribes to its
 * reply event and sends a request. That reply handler, or one of the three exception handlers
 * here, stores an ExecutionResult and sets the AutoResetEvent, and WaitForExecutionResult blocks
 * until that signal or TimeoutWait. Dispose detaches the exception handlers, lets the subclass
 * detach its own, then disposes the event.
 */
using Gallavia.Exceptions;
using Gallavia.FittingSystem;
using System;
using System.Threading;
using ApplicationException = Gallavia.Exceptions.ApplicationException;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal abstract class FittingSystemActionBase : IDisposable
    {
        private bool disposed;
        /// <summary>
        /// Created unsignaled. A Set that comes before the wait stays pending, so a reply raised
        /// during the constructor is not lost.
        /// </summary>
        protected AutoResetEvent autoResetEvent;
        protected IFittingSystem fittingSystem;
        protected ExecutionResult executionResult;
        /// <summary>
        /// Milliseconds passed to WaitOne; 30000 is a 30 second limit.
        /// </summary>
        protected int TimeoutWait { get; set; } = 30000;

        public FittingSystemActionBase(IFittingSystem fittingSystem)
        {
            autoResetEvent = new AutoResetEvent(false);
            this.fittingSystem = fittingSystem;
            this.fittingSystem.onApplicationException += OnApplicationException;
            this.fittingSystem.onServerException += OnServerException;
            this.fittingSystem.onUnknownException += OnUnkownException;
        }

        private void OnApplicationException(object sender, ApplicationException e)
        {
            // The error code is translated by ToExecutionResult, and the exception text is kept in
            // ErrorDetails.
            executionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            autoResetEvent.Set();
        }

        private void OnUnkownException(object sender, UnknownException e)
        {
            executionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            autoResetEvent.Set();
        }

        private void OnServerException(object sender, ServerException e)
        {
            executionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            autoResetEvent.Set();
        }

        public void Dispose()
        {
            if (!disposed)
            {
                fittingSystem.onApplicationException -= OnApplicationException;
                fittingSystem.onServerException -= OnServerException;
                fittingSystem.onUnknownException -= OnUnkownException;
                // Runs after the base handlers are detached and before the wait handle is
                // disposed.
                OnDisposeManaged();

                autoResetEvent.Dispose();

                disposed = true;
            }
        }

        protected virtual void OnDisposeManaged()
        {
        }

        public ExecutionResult WaitForExecutionResult()
        {
            // WaitOne returns false on timeout, which gives SpeechmapMeasurementTimedOut whatever
            // the request was.
            return !autoResetEvent.WaitOne(TimeoutWait)
                ? new ExecutionResult { Value = ExecutionResultValue.SpeechmapMeasurementTimedOut }
                : executionResult;
        }
    }
}
