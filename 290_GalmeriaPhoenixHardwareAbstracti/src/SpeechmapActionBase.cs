/*
 * Shared wait machinery for speechmap requests. Subclass constructors subscribe to a reply event
 * and send a request. The reply handler, or one of the three exception handlers, stores
 * executionResult and signals autoResetEvent, and WaitForExecutionResult waits up to TimeoutWait.
 * Dispose and WaitForExecutionResult are virtual, and UnsubscribeEventHandlers is the hook
 * subclasses use to detach their own handlers.
 */
using Gallavia.Speechmap;
using Gallavia.Exceptions;
using System;
using System.Threading;
using ApplicationException = Gallavia.Exceptions.ApplicationException;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal abstract class SpeechmapActionBase : IDisposable
    {
        private bool disposed;
        protected AutoResetEvent autoResetEvent;
        protected ISpeechmap speechmap;
        protected ExecutionResult executionResult;
        /// <summary>
        /// In milliseconds; subclasses may lower it, as CancelAction sets 10000.
        /// </summary>
        protected int TimeoutWait { get; set; } = 30000;

        protected SpeechmapActionBase(ISpeechmap speechmap)
        {
            autoResetEvent = new AutoResetEvent(false);
            this.speechmap = speechmap;
            this.speechmap.onApplicationException += OnApplicationException;
            this.speechmap.onServerException += OnServerException;
            this.speechmap.onUnknownException += OnUnkownException;
        }

        /// <summary>
        /// The exception handlers are protected, so subclasses can reach them. Each translates the
        /// error code with ToExecutionResult and keeps the message.
        /// </summary>
        protected void OnUnkownException(object sender, UnknownException e)
        {
            executionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            SetAutoResetEvent();
        }

        protected void OnServerException(object sender, ServerException e)
        {
            executionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            SetAutoResetEvent();
        }

        protected void OnApplicationException(object sender, ApplicationException e)
        {
            executionResult = new ExecutionResult { Value = e.Error.ToExecutionResult(), ErrorDetails = e.Message };
            SetAutoResetEvent();
        }

        public virtual void Dispose()
        {
            if (disposed) { return; }

            this.speechmap.onApplicationException -= OnApplicationException;
            this.speechmap.onServerException -= OnServerException;
            this.speechmap.onUnknownException -= OnUnkownException;
            // Subclass handlers are detached before the wait handle is disposed.
            UnsubscribeEventHandlers();

            autoResetEvent.Dispose();

            disposed = true;
        }

        protected virtual void UnsubscribeEventHandlers()
        {
        }

        public virtual ExecutionResult WaitForExecutionResult()

        {
            // WaitOne returning false means no signal within TimeoutWait, which is reported as
            // SpeechmapMeasurementTimedOut.
            return !autoResetEvent.WaitOne(TimeoutWait) ? new ExecutionResult { Value = ExecutionResultValue.SpeechmapMeasurementTimedOut } : executionResult;
        }

        private void SetAutoResetEvent()
        {
            // Skips Set once disposed, since setting a disposed AutoResetEvent throws
            // ObjectDisposedException.
            if (!disposed)
                autoResetEvent.Set();
        }
    }
}
