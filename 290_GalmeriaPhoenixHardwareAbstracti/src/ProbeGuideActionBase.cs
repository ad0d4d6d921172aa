/*
 * Shared wait machinery for ProbeGUIDE requests. Subclass constructors attach a reply handler and
 * send a request. That handler, or one of three exception handlers, stores ExecutionResult and
 * sets AutoResetEvent, and WaitForExecutionResult blocks on it for up to TimeoutWait milliseconds.
 * Dispose detaches the exception handlers, calls OnDisposeManaged for subclass handlers, then
 * disposes the event once.
 */
using System;
using System.Threading;
using Gallavia.ProbeGUIDE;
using Gallavia.Exceptions;
using ApplicationException = Gallavia.Exceptions.ApplicationException;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal abstract class ProbeGuideActionBase : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Starts unsignaled. Because it auto-resets, one Set releases one wait, and a Set made
        /// before the wait is kept until then.
        /// </summary>
        protected AutoResetEvent AutoResetEvent { get; set; }

        protected IProbeGUIDE ProbeGuide { get; set; }

        protected ExecutionResult ExecutionResult { get; set; }

        protected int TimeoutWait { get; set; } = 30000;

        public ProbeGuideActionBase(IProbeGUIDE probeGuide)
        {
            AutoResetEvent = new AutoResetEvent(false);
            this.ProbeGuide = probeGuide;
            this.ProbeGuide.onApplicationException += OnApplicationException;
            this.ProbeGuide.onServerException += OnServerException;
            this.ProbeGuide.onUnknownException += OnUnkownException;
        }

        private void OnApplicationException(object sender, ApplicationException e)
        {
            // Maps the exception's error code through ToExecutionResult and keeps its message as
            // ErrorDetails.
            this.ExecutionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            AutoResetEvent.Set();
        }

        private void OnUnkownException(object sender, UnknownException e)
        {
            this.ExecutionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            AutoResetEvent.Set();
        }

        private void OnServerException(object sender, ServerException e)
        {
            this.ExecutionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            AutoResetEvent.Set();
        }

        public void Dispose()
        {
            // A second call returns here, so the handle is disposed only once.
            if (disposed) { return; }

            this.ProbeGuide.onApplicationException -= OnApplicationException;
            this.ProbeGuide.onServerException -= OnServerException;
            this.ProbeGuide.onUnknownException -= OnUnkownException;
            OnDisposeManaged();

            AutoResetEvent.Dispose();

            disposed = true;
        }

        protected virtual void OnDisposeManaged()
        {
        }

        public ExecutionResult WaitForExecutionResult()
        {
            // A timeout yields SpeechmapMeasurementTimedOut, the same value the speechmap actions
            // use.
            return !AutoResetEvent.WaitOne(TimeoutWait) ? new ExecutionResult { Value = ExecutionResultValue.SpeechmapMeasurementTimedOut } : this.ExecutionResult;
        }
    }
}
