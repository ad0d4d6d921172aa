/*
 * Serializes in situ audiometry operations per session and port and keeps at most one registered
 * controller for each session-port key. Each public method waits on its key's semaphore and then
 * works through the controllers map. ActivateAsync adds a controller from the factory,
 * DeactivateAsync removes it, and the tone and talk-over methods need one to be registered
 * already. Calls on different keys run concurrently, while calls on the same key wait for each
 * other. Status changes reported by the callback handler are raised again to this manager's
 * subscribers, and subscriber exceptions are caught and logged.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.InSituAudiometryManager;
using Syrora.MpHal.LoggingInterface;
using static System.FormattableString;

namespace Syrora.MpHal.InSituAudiometryManager
{
    /// <summary>
    /// Audiometry Manager responsible for active in situ processes including acoustic window adjustment, background noise level measurement and hearing instruments validation.
    /// </summary>
    public class InSituAudiometryManager : IInSituAudiometryManager, IDisposable
    {
        /// <summary>
        /// Name of the performance sensor that times GetBackgroundNoiseLevelAsync.
        /// </summary>
        private const string MeasureIsaNoiseSensorName = "HAL:InSituAudiometry:MeasureIsaNoise";
        private readonly IInSituControllerFactory inSituControllerFactory;
        private readonly IInSituEventCallbackHandler inSituEventCallbackHandler;
        private readonly ILogger? logger;
        /// <summary>
        /// One semaphore with a count of one per session-port key, created on first use by
        /// GetSyncLock, so that calls on the same key run one at a time.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> syncLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
        /// <summary>
        /// Controllers activated through ActivateAsync, keyed by GetKey. Whether a key is present
        /// is what marks that session and port as active, and GetInSituController throws for keys
        /// that are not here.
        /// </summary>
        private readonly ConcurrentDictionary<string, IInSituController> controllers = new ConcurrentDictionary<string, IInSituController>();

        /// <inheritdoc/>
        public event EventHandler<InSituStatusChangedEventArgs>? InSituStatusChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="InSituAudiometryManager"/> class.
        /// </summary>
        /// <param name="inSituControllerFactory">The in situ controller factory.</param>
        /// <param name="inSituEventCallbackHandler">The in situ event callback handler.</param>
        /// <param name="logger">The logger instance.</param>
        /// <exception cref="ArgumentNullException">
        ///     When <paramref name="inSituControllerFactory"/> is null.
        ///     When <paramref name="inSituEventCallbackHandler"/> is null.
        /// </exception>
        public InSituAudiometryManager(
            IInSituControllerFactory inSituControllerFactory,
            IInSituEventCallbackHandler inSituEventCallbackHandler,
            ILogger? logger)
        {
            this.inSituControllerFactory = inSituControllerFactory ?? throw new ArgumentNullException(nameof(inSituControllerFactory));
            this.inSituEventCallbackHandler = inSituEventCallbackHandler ?? throw new ArgumentNullException(nameof(inSituEventCallbackHandler));
            // Subscribing here forwards handler status events from construction until Dispose
            // unsubscribes.
            this.inSituEventCallbackHandler.InSituStatusChanged += OnInSituStatusChanged;
            this.logger = logger;
        }

        #region IInSituAudiometryManager

        /// <inheritdoc/>
        public async Task ActivateAsync(string sessionId, string port)
        {
            // The scope tags log entries written during this call with the operation name and
            // port, and it ends when the method returns.
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.ActivateAsync)}", port));
            // The semaphore is fetched before the try block so the finally block can release it.
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // The controller is registered before ActivateAsync runs on it. If activation then
                // throws, it is removed from the map again, so the session and port do not count
                // as active and a later ActivateAsync on the same key can run.
                var inSituController = this.CreateInSituController(sessionId, port);

                try
                {
                    await inSituController.ActivateAsync().ConfigureAwait(false);
                }
                catch
                {
                    this.controllers.TryRemove(GetKey(sessionId, port), out _);
                    throw;
                }
            }
            catch (OperationCanceledException ex)
            {
                // Only cancellation is logged here. Other exceptions pass up unlogged, and both
                // kinds are rethrown to the caller.
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.ActivateAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task DeactivateAsync(string sessionId, string port)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.DeactivateAsync)}", port));
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // The controller is taken out of the map before it is deactivated, so if its
                // DeactivateAsync throws, the key is already free and a later ActivateAsync on it
                // can go ahead.
                var inSituController = this.RemoveInSituController(sessionId, port);
                // A missing controller is not an error: RemoveInSituController logs a warning and
                // returns null, and the call then finishes without doing anything.
                if (inSituController != null)
                {
                    await inSituController.DeactivateAsync().ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.DeactivateAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port)
        {
            // The sensor is created before the lock is awaited, so its timing covers the wait for
            // the lock as well as the measurement. It is null when no logger is set.
            using var sensor = this.Sensor(MeasureIsaNoiseSensorName, nameof(IInSituAudiometryManager.GetBackgroundNoiseLevelAsync));
            var syncLock = this.GetSyncLock(sessionId, port);
            // Unlike the other methods, the logging scope is opened after the semaphore is
            // fetched, but it is still in place before the lock is awaited.
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.GetBackgroundNoiseLevelAsync)}", port));
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // Unlike the tone methods, measuring does not need prior activation. If no
                // controller is registered, a new one from the factory is used for this call only
                // and is never added to the map, so it does not make the key active.
                if (!this.TryGetInSituController(sessionId, port, out IInSituController? inSituController))
                {
                    inSituController = this.inSituControllerFactory.Create(sessionId, port);
                }

                // Guards against a null controller, which can come from the factory.
                if (inSituController == null)
                {
                    throw new InvalidOperationException($"In Situ controller is not obtained on session: {sessionId}, port: {port}");
                }

                var noiseLevel = await inSituController.GetBackgroundNoiseLevelAsync().ConfigureAwait(false);

                return noiseLevel;
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.GetBackgroundNoiseLevelAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task StartPureToneAsync(string sessionId, string port, double signalLevel, double frequency)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.StartPureToneAsync)}", port));
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // Throws InvalidOperationException unless ActivateAsync has succeeded for this
                // session and port, so a tone can only be started on an active key.
                var inSituController = this.GetInSituController(sessionId, port);

                await inSituController.StartPureToneAsync(signalLevel, frequency).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.StartPureToneAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task StartPulsedTonesAsync(string sessionId, string port, double signalLevel, double frequency)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.StartPulsedTonesAsync)}", port));
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // Needs an active controller, as in StartPureToneAsync.
                var inSituController = this.GetInSituController(sessionId, port);

                await inSituController.StartPulsedTonesAsync(signalLevel, frequency).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.StartPulsedTonesAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task StartSinglePulsedToneAsync(string sessionId, string port, double signalLevel, double frequency)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.StartSinglePulsedToneAsync)}", port));
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // Needs an active controller, as in StartPureToneAsync.
                var inSituController = this.GetInSituController(sessionId, port);

                await inSituController.StartSinglePulsedToneAsync(signalLevel, frequency).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.StartSinglePulsedToneAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task StopTonesAsync(string sessionId, string port)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.StopTonesAsync)}", port));
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // Stopping also needs a registered controller, so after DeactivateAsync this call
                // throws InvalidOperationException instead of doing nothing.
                var inSituController = this.GetInSituController(sessionId, port);

                await inSituController.StopTonesAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.StopTonesAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task StartTalkOverAsync(string sessionId, string port)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.StartTalkOverAsync)}", port));
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // Talk-over follows the same rule and throws if the key was never activated.
                var inSituController = this.GetInSituController(sessionId, port);

                await inSituController.StartTalkOverAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.StartTalkOverAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task StopTalkOverAsync(string sessionId, string port)
        {
            using var scope = this.logger?.SetScopedContext(new LoggingScope($"{nameof(IInSituAudiometryManager)}.{nameof(IInSituAudiometryManager.StopTalkOverAsync)}", port));
            var syncLock = this.GetSyncLock(sessionId, port);
            try
            {
                await syncLock.WaitAsync().ConfigureAwait(false);

                // Needs a registered controller, so it throws after DeactivateAsync just as
                // StopTonesAsync does.
                var inSituController = this.GetInSituController(sessionId, port);

                await inSituController.StopTalkOverAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Error("failed", ex, nameof(IInSituAudiometryManager.StopTalkOverAsync));
                throw;
            }
            finally
            {
                syncLock.Release();
            }
        }

        #endregion IInSituAudiometryManager

        #region private

        private SemaphoreSlim GetSyncLock(string sessionId, string port)
        {
            var key = GetKey(sessionId, port);
            // GetOrAdd returns the existing semaphore for the key, or stores a new one with an
            // initial count of one. If two threads race, the factory may run twice, but only one
            // semaphore is kept and both callers receive that one.
            var syncLock = this.syncLocks.GetOrAdd(key, _ => new SemaphoreSlim(1));
            return syncLock;
        }

        /// <summary>
        /// Builds the map key from both parts, so session "s1" with port "left" gives
        /// "s1-port:left". The same port in another session gets its own lock and controller.
        /// </summary>
        private static string GetKey(string sessionId, string port) => $"{sessionId}-port:{port}";

        /// <summary>
        /// The factory is called before the map is checked. If the key is already present, TryAdd
        /// fails, the new controller is not registered, and the exception leaves the running
        /// controller untouched.
        /// </summary>
        private IInSituController CreateInSituController(string sessionId, string port)
        {
            this.logger?.Debug("Create in situ controller.");

            var inSituController = this.inSituControllerFactory.Create(sessionId, port);
            if (!this.controllers.TryAdd(GetKey(sessionId, port), inSituController))
            {
                throw new InvalidOperationException($"In Situ is already running on session: {sessionId}, port: {port}");
            }

            return inSituController;
        }

        /// <summary>
        /// Used by the tone and talk-over methods. It throws when the key is absent instead of
        /// returning null, which turns a call on an inactive key into an InvalidOperationException.
        /// </summary>
        internal IInSituController GetInSituController(string sessionId, string port)
        {
            this.logger?.Debug("Get in situ controller.");

            var key = GetKey(sessionId, port);
            if (!this.controllers.TryGetValue(key, out IInSituController? result))
            {
                throw new InvalidOperationException($"In Situ is not activated on session: {sessionId}, port: {port}");
            }

            return result;
        }

        /// <summary>
        /// Returns false and a null result when the key is absent. Only
        /// GetBackgroundNoiseLevelAsync uses it, so that it can fall back to the factory.
        /// </summary>
        internal bool TryGetInSituController(string sessionId, string port, out IInSituController? result)
        {
            this.logger?.Debug("Try Get in situ controller.");

            var success = this.controllers.TryGetValue(GetKey(sessionId, port), out result);
            return success;
        }

        /// <summary>
        /// Returns the removed controller, or null with a warning when the key was not active.
        /// Removal happens whether or not the caller later deactivates the controller successfully.
        /// </summary>
        internal IInSituController? RemoveInSituController(string sessionId, string port)
        {
            this.logger?.Debug("Remove in situ controller.");

            var key = GetKey(sessionId, port);
            if (!this.controllers.TryRemove(key, out IInSituController? result))
            {
                this.logger?.Warn($"In Situ is not activated on session: {sessionId}, port: {port}");
            }

            return result;
        }

        #region InSituEventCallbackHandler related

        /// <summary>
        /// This function handles the status change event triggered by <see cref="InSituEventCallbackHandler"/>
        /// and invokes the <see cref="InSituStatusChanged"/> event in the client.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="InSituStatusChangedEventArgs"/> event args.</param>
        private void OnInSituStatusChanged(object? sender, InSituStatusChangedEventArgs e)
        {
            // Invariant formats the message with the invariant culture, so the logged values do
            // not depend on the current culture.
            this.logger?.Debug(Invariant($"Triggering {nameof(InSituStatusChanged)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Status: {e.Status}"));
            // New event args are built from the incoming SessionId, Port and Status, and this
            // manager is passed as the sender, so clients see the manager rather than the callback
            // handler as the source. When there are no subscribers, the null-conditional invoke
            // does nothing.
            this.RaiseEventToClient(() => InSituStatusChanged?.Invoke(this, new InSituStatusChangedEventArgs(e.SessionId, e.Port, e.Status)), nameof(InSituStatusChanged));
        }

        /// <summary>
        /// Catching any exceptions that may be thrown by the <paramref name="action"/> via the subscribers to <paramref name="eventName"/>.
        /// </summary>
        /// <param name="action">Invokes the raised event of <paramref name="eventName"/> on the client side.</param>
        /// <param name="eventName">The name of the event the is about to be raised.</param>
        private void RaiseEventToClient(Action action, string eventName)
        {
            try
            {
                // An exception thrown by a subscriber is caught here and logged, so it does not
                // propagate back into the callback handler that raised the original event.
                action.Invoke();
            }
            catch (Exception ex)
            {
                this.logger?.Error($"An error occurred when triggering event '{eventName}'.", ex);
            }
        }

        #endregion InSituEventCallbackHandler related

        /// <summary>
        /// Returns null when there is no logger. Otherwise the logger is cast to ISensorLogging to
        /// create the sensor, which the caller disposes to end the measurement.
        /// </summary>
        private IPerformanceSensor? Sensor(string name, string description) => ((ISensorLogging?)this.logger)?.CreatePerformanceSensor(name, description);

        #endregion private

        /// <inheritdoc/>
        public void Dispose()
        {
            // Suppressing finalization tells the runtime that no finalizer work remains for this
            // object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called with true from Dispose. With false it does nothing, because the only work is
        /// unsubscribing from a managed event.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After this, status changes from the callback handler no longer reach this
                // manager's InSituStatusChanged subscribers. Registered controllers and semaphores
                // are not touched here.
                this.inSituEventCallbackHandler.InSituStatusChanged -= OnInSituStatusChanged;
            }
        }
    }
}
