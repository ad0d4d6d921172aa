/*
 * Keeps one device update controller per medium session and port, built on demand by a factory,
 * and forwards each public update call to the controller for that pair. BeginUpdateSessionAsync is
 * the only call that creates a controller. The apply, keep-alive and end calls only look one up
 * and throw InvalidOperationException when none is registered, so begin must come first.
 * EndUpdateSessionAsync always drops the controller, and a failed begin does too. Status, error
 * and progress notifications from the one shared callback handler are re-raised through this
 * manager's own events, and exceptions thrown by subscribers are logged instead of propagated.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.DeviceUpdateManager;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate
{    
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed.")]
    public class DeviceUpdateManagerImplementation : IDeviceUpdateManager, IDisposable
    {
        /// <summary>
        /// Keyed by the (mediumSessionId, port) pair. Tuple compares its items by value, so two
        /// calls with equal strings reach the same entry. The Lazy wrapper lets concurrent GetOrAdd
        /// calls agree on one stored entry without running the controller factory more than once
        /// for it.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<string, string>, Lazy<IDeviceUpdateController>> controllers = new ConcurrentDictionary<Tuple<string, string>, Lazy<IDeviceUpdateController>>();
        private readonly IDeviceUpdateControllerFactory deviceUpdateControllerFactory;
        private readonly IDeviceUpdateEventCallbackHandler deviceUpdateEventCallbackHandler;
        private readonly ILogger logger;
        /// <summary>
        /// Set by the first Dispose so that later calls skip unsubscribing again.
        /// </summary>
        private bool disposedValue;


        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUpdateManagerImplementation" /> class.
        /// </summary>
        /// <param name="deviceUpdateControllerFactory">The device update controller factory.</param>
        /// <param name="deviceUpdateEventCallbackHandler">The device update event callback handler.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="ArgumentNullException">deviceUpdateControllerFactory.</exception>
        public DeviceUpdateManagerImplementation(
            IDeviceUpdateControllerFactory deviceUpdateControllerFactory,
            IDeviceUpdateEventCallbackHandler deviceUpdateEventCallbackHandler,
            ILogger<DeviceUpdateManagerImplementation> logger)
        {
            // Only the factory gets a null check. The logger may be null, which is why every log
            // call below uses the null-conditional operator.
            this.deviceUpdateControllerFactory = deviceUpdateControllerFactory ?? throw new ArgumentNullException(nameof(deviceUpdateControllerFactory));
            this.logger = logger;
            this.deviceUpdateEventCallbackHandler = deviceUpdateEventCallbackHandler;

            // The same handler instance is handed to the factory for every controller, so these
            // three subscriptions carry the notifications of every session and port. Dispose
            // removes them.
            this.deviceUpdateEventCallbackHandler.DeviceUpdateStatusChanged += this.OnDeviceUpdateStatusChanged;
            this.deviceUpdateEventCallbackHandler.DeviceUpdateError += this.OnDeviceUpdateError;
            this.deviceUpdateEventCallbackHandler.DeviceUpdateProgressChanged += this.OnDeviceUpdateProgressChanged;
        }

        /// <inheritdoc/>
        public event EventHandler<UpdateErrorEventArgs>? DeviceUpdateError;

        /// <inheritdoc/>
        public event EventHandler<UpdateStatusChangedEventArgs>? DeviceUpdateStatusChanged;

        /// <inheritdoc/>
        public event EventHandler<UpdateProgressChangedEventArgs>? DeviceUpdateProgressChanged;

        /// <inheritdoc/>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2008:Do not create tasks without passing a TaskScheduler", Justification = "Reviewed.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2025:Do not pass child objects to async methods", Justification = "Reviewed.")]
        public async Task BeginUpdateSessionAsync(string mediumSessionId, string port, Guid token, string serialNumber)
        {
            // Without a logger the scope is null; a using statement accepts null and simply skips
            // disposal.
            using (IDisposable scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IDeviceUpdateManager) + "." + nameof(IDeviceUpdateManager.BeginUpdateSessionAsync), port)))
            {
                try
                {
                    // If a controller is already registered for the pair it is reused, so a second
                    // begin on the same pair calls begin again on that same controller.
                    IDeviceUpdateController controller = this.GetOrCreateDeviceUpdateController(mediumSessionId, port);

                    // If creating or beginning fails, the controller is removed so that a later
                    // call to begin creates a fresh one rather than reusing a failed one.
                    await controller.BeginUpdateSessionAsync(token, serialNumber).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Begin update session failed
                    this.RemoveDeviceUpdateController(mediumSessionId, port);
                    // A bare throw passes the original exception and stack trace on to the caller
                    // after the entry has been removed.
                    throw;
                }
            }
        }

        /// <inheritdoc/>
        public Task ApplyUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage)
        {
            // The task is returned without being awaited, so the logging scope ends as soon as the
            // controller call has started. It covers only the lookup and the synchronous part of
            // that call.
            using (IDisposable scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IDeviceUpdateManager) + "." + nameof(IDeviceUpdateManager.ApplyUpdateAsync), port)))
            {
                // Throws InvalidOperationException before any controller work if no begin has
                // registered a controller for this pair.
                IDeviceUpdateController controller = this.GetDeviceUpdateController(mediumSessionId, port);

                return controller.ApplyUpdateAsync(token, updatePackage);
            }
        }

        /// <inheritdoc/>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2008:Do not create tasks without passing a TaskScheduler", Justification = "Reviewed.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2025:Do not pass child objects to async methods", Justification = "Reviewed.")]
        public async Task EndUpdateSessionAsync(string mediumSessionId, string port, Guid token, TargetConnectionOption targetConnectionOption)
        {
            using (IDisposable scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IDeviceUpdateManager) + "." + nameof(IDeviceUpdateManager.EndUpdateSessionAsync), port)))
            {
                try
                {
                    IDeviceUpdateController controller = this.GetDeviceUpdateController(mediumSessionId, port);
                    await controller.EndUpdateSessionAsync(token, targetConnectionOption).ConfigureAwait(false);
                }
                finally
                {
                    // Runs whether ending succeeds, fails, or the lookup itself throws; in that
                    // last case TryRemove finds nothing. Afterwards, every call on this pair
                    // except begin throws until a new session is begun.
                    this.RemoveDeviceUpdateController(mediumSessionId, port);
                }
            }
        }

        /// <inheritdoc/>
        public Task StartKeepAliveAsync(string mediumSessionId, string port, Guid token)
        {
            // As in ApplyUpdateAsync, the returned task is not awaited, so the scope only covers
            // starting the call.
            using (IDisposable scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IDeviceUpdateManager) + "." + nameof(IDeviceUpdateManager.StartKeepAliveAsync), port)))
            {
                IDeviceUpdateController controller = this.GetDeviceUpdateController(mediumSessionId, port);

                return controller.StartKeepAliveAsync(token);
            }
        }

        /// <inheritdoc/>
        public Task StopKeepAliveAsync(string mediumSessionId, string port)
        {
            using (IDisposable scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IDeviceUpdateManager) + "." + nameof(IDeviceUpdateManager.StopKeepAliveAsync), port)))
            {
                // No token is passed here; the controller is found from the session and port
                // alone.
                IDeviceUpdateController controller = this.GetDeviceUpdateController(mediumSessionId, port);
                return controller.StopKeepAliveAsync();
            }
        }

        /// <inheritdoc/>
        public Task ApplyPrimaryUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage)
        {
            using (IDisposable scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IDeviceUpdateManager) + "." + nameof(IDeviceUpdateManager.ApplyPrimaryUpdateAsync), port)))
            {
                // Forwards the package unchanged to the controller's primary update call. Begin
                // must have registered a controller first.
                IDeviceUpdateController controller = this.GetDeviceUpdateController(mediumSessionId, port);

                return controller.ApplyPrimaryUpdateAsync(token, updatePackage);
            }
        }

        /// <inheritdoc/>
        public Task ApplyMaintenanceUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage)
        {
            using (IDisposable scope = this.logger?.SetScopedContext(new LoggingScope(nameof(IDeviceUpdateManager) + "." + nameof(IDeviceUpdateManager.ApplyMaintenanceUpdateAsync), port)))
            {
                // Same lookup rule as the other forwarders. The package goes unchanged to the
                // controller's maintenance update call.
                IDeviceUpdateController controller = this.GetDeviceUpdateController(mediumSessionId, port);

                return controller.ApplyMaintenanceUpdateAsync(token, updatePackage);
            }
        }

        /// <summary>
        /// Called only from BeginUpdateSessionAsync.
        /// </summary>
        private IDeviceUpdateController GetOrCreateDeviceUpdateController(string mediumSessionId, string port)
        {
            this.logger?.Debug("Create device update controller.");

            // When threads race, GetOrAdd may run this value factory more than once, but it only
            // builds a cheap Lazy. One Lazy is stored, and the factory's Create runs only once for
            // it, when Value is first read.
            Lazy<IDeviceUpdateController> controller = this.controllers.GetOrAdd(
                new Tuple<string, string>(mediumSessionId, port),
                _ =>
                    new Lazy<IDeviceUpdateController>(
                        () =>
                            this.deviceUpdateControllerFactory.Create(mediumSessionId, port, this.deviceUpdateEventCallbackHandler),
                        LazyThreadSafetyMode.ExecutionAndPublication));

            // Reading Value creates the controller on first use. Under ExecutionAndPublication an
            // exception thrown by Create is cached and rethrown on every later read, so a failed
            // begin has to remove the entry.
            return controller.Value;
        }

        private IDeviceUpdateController GetDeviceUpdateController(string mediumSessionId, string port)
        {
            this.logger?.Debug("Get device update controller.");

            // TryGetValue never creates an entry. A missing pair means begin was never called for
            // it, or the session has already ended or failed to begin.
            if (!this.controllers.TryGetValue(new Tuple<string, string>(mediumSessionId, port), out Lazy<IDeviceUpdateController>? controller))
            {
                throw new System.InvalidOperationException("Device update is not activated on session: " + mediumSessionId + ", port: " + port);
            }

            // If another thread's begin is still inside Create, Value blocks until that finishes,
            // because ExecutionAndPublication lets only one thread run the factory.
            return controller.Value;
        }

        private void RemoveDeviceUpdateController(string mediumSessionId, string port)
        {
            this.logger?.Debug("Remove device update controller.");
            // The result is discarded, so removing a pair that is not registered is silently
            // ignored.
            _ = this.controllers.TryRemove(new Tuple<string, string>(mediumSessionId, port), out _);
        }

        /// <summary>
        /// Each of the three handlers logs the event's identifying fields and re-raises the event
        /// unchanged, passing on the original sender rather than this manager.
        /// </summary>
        private void OnDeviceUpdateError(object? sender, UpdateErrorEventArgs e)
        {
            this.logger?.Debug(FormattableString.Invariant($"Triggering {nameof(this.DeviceUpdateError)} event for client at MediumSessionId: {e.MediumSessionId}, Port: {e.Port}, ErrorId: {e.ErrorId}, InfoMessage: {e.InfoMessage}"));

            // The null-conditional Invoke makes raising with no subscribers a no-op.
            this.RaiseEventToClient(() => this.DeviceUpdateError?.Invoke(sender, e), nameof(this.DeviceUpdateError));
        }

        private void OnDeviceUpdateProgressChanged(object? sender, UpdateProgressChangedEventArgs e)
        {
            this.logger?.Debug(FormattableString.Invariant($"Triggering {nameof(this.DeviceUpdateProgressChanged)} event for client at MediumSessionId: {e.MediumSessionId}, Port: {e.Port}, Progress: {e.Progress}"));

            this.RaiseEventToClient(() => this.DeviceUpdateProgressChanged?.Invoke(sender, e), nameof(this.DeviceUpdateProgressChanged));
        }

        private void OnDeviceUpdateStatusChanged(object? sender, UpdateStatusChangedEventArgs e)
        {
            this.logger?.Debug(FormattableString.Invariant($"Triggering {nameof(this.DeviceUpdateStatusChanged)} event for client at MediumSessionId: {e.MediumSessionId}, Port: {e.Port}, Status: {e.Status}"));

            this.RaiseEventToClient(() => this.DeviceUpdateStatusChanged?.Invoke(sender, e), nameof(this.DeviceUpdateStatusChanged));
        }

        /// <summary>
        /// Exceptions from client subscribers are logged here and absorbed, so they never reach the
        /// callback handler that raised the inner event.
        /// </summary>
        private void RaiseEventToClient(Action action, string eventName)
        {
            // DeviceUpdateManager MUST NOT crash because the client has subscribed to the event and caused an unexpected error!
            try
            {
                // If one subscriber throws, the remaining subscribers in that multicast delegate
                // are not called for this occurrence.
                action();
            }
            catch (Exception ex)
            {
                this.logger?.Error("An error occurred when triggering event '" + eventName + "'.", ex);
            }
        }

        /// <summary>
        /// Only the disposing path unsubscribes. The flag turns repeated Dispose calls into no-ops.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // After detaching, the shared callback handler no longer holds a reference to
                    // this manager and no longer raises client events through it.
                    this.deviceUpdateEventCallbackHandler.DeviceUpdateStatusChanged -= this.OnDeviceUpdateStatusChanged;
                    this.deviceUpdateEventCallbackHandler.DeviceUpdateError -= this.OnDeviceUpdateError;
                    this.deviceUpdateEventCallbackHandler.DeviceUpdateProgressChanged -= this.OnDeviceUpdateProgressChanged;
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
