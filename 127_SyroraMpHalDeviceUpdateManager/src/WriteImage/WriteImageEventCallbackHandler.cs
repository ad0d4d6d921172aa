using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;

namespace Syrora.MpHal.DeviceUpdateManager.WriteImage
{
    /// <summary>
    /// Class for handling events from manager child class.
    /// </summary>
    internal sealed class WriteImageEventCallbackHandler : IWriteImageEventCallbackHandler
    {
        /// <summary>
        /// Every event is raised through this wrapper keyed by session id rather than invoked
        /// directly, so delivery follows the wrapper's per-session handling.
        /// </summary>
        private readonly IExternalCallbackWrapper externalCallbackWrapper;

        /// <summary>
        /// Event to notify clients of subscribed events.
        /// </summary>
        public event EventHandler<WriteImageErrorEventArgs>? WriteImageErrorEventHandler;

        /// <summary>
        /// Event to notify clients of subscribed events.
        /// </summary>
        public event EventHandler<WriteImageStatusChangedEventArgs>? WriteImageStatusChangedEventHandler;

        /// <summary>
        /// Event to notify clients of subscribed events.
        /// </summary>
        public event EventHandler<WriteImageProgressChangedEventArgs>? WriteImageProgressChangedEventHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteImageEventCallbackHandler"/> class.
        /// </summary>
        /// <param name="externalCallbackWrapper">Specifies the external callback wrapper.</param>
        public WriteImageEventCallbackHandler(IExternalCallbackWrapper externalCallbackWrapper)
        {
            this.externalCallbackWrapper = externalCallbackWrapper;
        }

        /// <inheritdoc />
        public void WriteImageError(string sessionId, string port, string errorId, string infoMessage)
        {
            // The event args are built inside the callback, so nothing is allocated if the wrapper
            // does not run it.
            this.externalCallbackWrapper.RaiseCallbacks(sessionId, () =>
            {
                var writeImageErrorEventArgs = new WriteImageErrorEventArgs(sessionId, port, errorId, infoMessage);
                // The null-conditional invoke makes raising with no subscribers a no-op instead of
                // a NullReferenceException.
                this.WriteImageErrorEventHandler?.Invoke(this, writeImageErrorEventArgs);
            });
        }

        /// <inheritdoc />
        public void WriteImageStatusChanged(string sessionId, string port, UpdateStatus status)
        {
            this.externalCallbackWrapper.RaiseCallbacks(sessionId, () =>
            {
                var writeImageErrorEventArgs = new WriteImageStatusChangedEventArgs(sessionId, port, status);
                WriteImageStatusChangedEventHandler?.Invoke(this, writeImageErrorEventArgs);
            });
        }

        /// <inheritdoc />
        public void WriteImageProgressChanged(string sessionId, string port, int progress)
        {
            this.externalCallbackWrapper.RaiseCallbacks(sessionId, () =>
            {
                var writeImageErrorEventArgs = new WriteImageProgressChangedEventArgs(sessionId, port, progress);
                WriteImageProgressChangedEventHandler?.Invoke(this, writeImageErrorEventArgs);
            });
        }
    }
}
