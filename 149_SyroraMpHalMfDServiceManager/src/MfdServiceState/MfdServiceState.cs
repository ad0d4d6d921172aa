namespace Syrora.MpHal.MfDServiceManager.MfdServiceState
{
    /// <summary>
    /// Base of the connection states; every operation throws NotSupportedException unless a state
    /// overrides it.
    /// </summary>
    public abstract class MfdServiceState
    {
        /// <summary>
        /// Private protected so only derived states in this assembly can read the pair.
        /// </summary>
        private protected readonly string sessionId;
        private protected readonly string port;

        protected MfdServiceState(string sessionId, string port)
        {
            this.sessionId = sessionId;
            this.port = port;
        }

        /// <summary>
        /// Event triggered when the activation state changes for the session/port pair
        /// </summary>
        public event EventHandler<ActivationStateChangedEventArgs>? ActivationStateChanged;

        /// <summary>
        /// Event triggered when a MfD event is received for the session/port pair
        /// </summary>
        public event EventHandler<EventReceivedEventArgs>? MfDEventReceived;

        /// <summary>
        /// Event triggered when a communication error occurs for the session/port pair
        /// </summary>
        public event EventHandler<CommunicationErrorEventArgs>? CommunicationError;

        /// <summary>
        /// Activates the state for the current sessionId and port
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown if the method is not supported by the current state.</exception>
        public virtual Task<MfdServiceState> ActivateAsync()
        {
            // Each transition returns the state to use next; callers must replace their reference
            // with the result.
            throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
        }

        /// <summary>
        /// Deactivates the current state for the sessionId and port
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown if the method is not supported by the current state.</exception>
        public virtual MfdServiceState Deactivate()
        {
            throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
        }

        /// <summary>
        /// Gets whether the current state is activated
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown if the method is not supported by the current state.</exception>
        public virtual bool IsActivated()
        {
            throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
        }

        /// <summary>
        /// Gets the IMfDServiceCatalog for services available on the chip
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown if the method is not supported by the current state.</exception>
        public virtual IMfDServiceCatalog? ServiceCatalog => throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");

        /// <summary>
        /// Create service operation Package Builder
        /// </summary>
        /// <returns>IMfDServiceOperationPackageBuilder</returns>
        public virtual IMfDServiceOperationPackageBuilder CreateServiceOperationPackageBuilder()
        {
            throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
        }

        /// <summary>
        /// Executes operations (events and service commands) on the chip asynchronously
        /// </summary>
        /// <param name="operationPackage">The operation package.</param>
        /// <exception cref="NotSupportedException">Thrown if the method is not allowed by the current state.</exception>
        public virtual Task ExecuteAsync(IMfDServiceOperationPackage operationPackage)
        {
            throw new NotSupportedException($"Method not allowed for sessionId: {sessionId}, port: {port} in {GetType()}");
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread.
        /// </summary>
        protected void OnActivationStateChanged(ActivationStateChangedEventArgs e)
        {
            ActivationStateChanged?.Invoke(this, e);
        }

        protected void OnMfDEventReceived(EventReceivedEventArgs e)
        {
            MfDEventReceived?.Invoke(this, e);
        }

        protected void OnCommunicationError(CommunicationErrorEventArgs e)
        {
            CommunicationError?.Invoke(this, e);
        }
    }
}
