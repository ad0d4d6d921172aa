/*
 * Serves the public device data update operations by keeping one controller per session id and
 * port pair in a concurrent cache. Each call is delegated to that controller inside a logging
 * scope. Queries reuse a cached controller or lazily create a plain one. An apply call attaches
 * the shared event handler to the cached controller, or creates a controller with it, and removes
 * the entry once the apply ends. Status and error events travel from controllers through the
 * shared handler into OnStatusChanged and OnError, which re-raise them on this class's public
 * events; Dispose detaches those two subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate
{
    internal sealed class DeviceDataUpdateManagerImplementation : IDeviceDataUpdateManager, IDisposable
    {
        public event EventHandler<DeviceDataUpdateErrorEventArgs> DeviceDataUpdateError;

        public event EventHandler<DeviceDataUpdateStatusChangedEventArgs> DeviceDataUpdateStatusChanged;

        /// <summary>
        /// Tuple keys compare by value, so a fresh Tuple with the same session and port finds an
        /// existing entry. ConcurrentDictionary can invoke its value factories more than once under
        /// contention, so the Lazy wrappers make sure the controller factory runs at most once per
        /// stored entry.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<string, string>, Lazy<IDeviceDataUpdateController>> controllers = new ConcurrentDictionary<Tuple<string, string>, Lazy<IDeviceDataUpdateController>>();
        private readonly IDeviceDataUpdateControllerFactory deviceDataUpdateControllerFactory;
        private readonly IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler;
        private bool disposedValue;

        private readonly ILogger logger;

        public DeviceDataUpdateManagerImplementation(IDeviceDataUpdateControllerFactory deviceDataUpdateControllerFactory, IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler, ILogger<DeviceDataUpdateManagerImplementation> logger)
        {
            this.deviceDataUpdateControllerFactory = deviceDataUpdateControllerFactory ?? throw new ArgumentNullException(nameof(deviceDataUpdateControllerFactory));
            this.deviceDataUpdateEventCallbackHandler = deviceDataUpdateEventCallbackHandler ?? throw new ArgumentNullException(nameof(deviceDataUpdateEventCallbackHandler));
            this.logger = logger;

            // Controllers for applies are given this shared handler, so these subscriptions are
            // how their status and error events reach clients.
            this.deviceDataUpdateEventCallbackHandler.DeviceDataUpdateStatusChanged += this.OnStatusChanged;
            this.deviceDataUpdateEventCallbackHandler.DeviceDataUpdateError += this.OnError;
        }

        public async Task ApplyDeviceDataUpdatePackageAsync(string mediumSessionId, string port, Guid updateToken, DeviceDataUpdatePackage package, PackageCategory packageCategory)
        {
            // Called outside the logging scope; it builds or updates the controller before the
            // apply starts.
            var deviceDataUpdateController = this.AddOrUpdateDeviceDataUpdateController(mediumSessionId, port, this.deviceDataUpdateEventCallbackHandler);

            // With no logger, SetScopedContext is not called; using on a null value is valid and
            // disposes nothing.
            using (this.logger?.SetScopedContext(new LoggingScope($"{nameof(IDeviceDataUpdateManager)}.{nameof(ApplyDeviceDataUpdatePackageAsync)}", port)))
            {
                try
                {
                    await deviceDataUpdateController.ApplyDeviceDataUpdatePackageAsync(updateToken, package, packageCategory).ConfigureAwait(false);
                }
                finally
                {
                    // The entry is removed after success or failure, so the next query for this
                    // pair builds a fresh controller through the query-only factory overload.
                    this.RemoveDeviceDataUpdateController(mediumSessionId, port);
                }
            }
        }

        public async Task<int> GetKeyIdAsync(string mediumSessionId, string port)
        {
            // Query paths never pass a handler, so a new entry here gets a query-only controller;
            // an entry left by a running apply is reused as it is.
            var deviceDataUpdateController = this.GetOrCreateDeviceDataUpdateController(mediumSessionId, port);

            using (this.logger?.SetScopedContext(new LoggingScope($"{nameof(IDeviceDataUpdateManager)}.{nameof(GetKeyIdAsync)}", port)))
            {
                return await deviceDataUpdateController.GetKeyIdAsync().ConfigureAwait(false);
            }
        }

        public async Task<IReadOnlyDictionary<string, object>> GetCurrentDeviceDataUpdatePackageAsync(string mediumSessionId, string port, PackageCategory packageCategory)
        {
            var deviceDataUpdateController = this.GetOrCreateDeviceDataUpdateController(mediumSessionId, port);

            using (this.logger?.SetScopedContext(new LoggingScope($"{nameof(IDeviceDataUpdateManager)}.{nameof(GetCurrentDeviceDataUpdatePackageAsync)}", port)))
            {
                return await deviceDataUpdateController.GetCurrentDeviceDataUpdatePackageAsync(packageCategory).ConfigureAwait(false);
            }
        }

        public async Task<DeviceDataStatus> GetDeviceDataUpdateStatusAsync(string mediumSessionId, string port)
        {
            var deviceDataUpdateController = this.GetOrCreateDeviceDataUpdateController(mediumSessionId, port);

            using (this.logger?.SetScopedContext(new LoggingScope($"{nameof(IDeviceDataUpdateManager)}.{nameof(GetDeviceDataUpdateStatusAsync)}", port)))
            {
                return await deviceDataUpdateController.GetDeviceDataUpdateStatusAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Devices using MPHAL library are multi device aware. As such, one IDFU controller per device is operating
        ///
        /// Controllers are added the first time we need to perform an action against a specific device
        /// </summary>
        /// <returns>Device data update Controller specific for the chosen device</returns>
        private IDeviceDataUpdateController GetOrCreateDeviceDataUpdateController(string mediumSessionId, string port)
        {
            this.logger?.Debug("Create device data update controller.");
            var tuple = new Tuple<string, string>(mediumSessionId, port);

            // With ExecutionAndPublication, concurrent callers on the same key share one Lazy and
            // block until its single Create call finishes. A Lazy that loses the GetOrAdd race is
            // discarded without its factory ever running.
            var deviceDataUpdateLazyController =
            this.controllers.GetOrAdd(tuple, _ =>
                                             new Lazy<IDeviceDataUpdateController>(() => this.deviceDataUpdateControllerFactory.Create(mediumSessionId, port),
                                                 LazyThreadSafetyMode.ExecutionAndPublication));

            return deviceDataUpdateLazyController.Value;
        }

        private IDeviceDataUpdateController AddOrUpdateDeviceDataUpdateController(string mediumSessionId, string port, IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler)
        {
            this.logger?.Debug("Create device data update controller.");
            var tuple = new Tuple<string, string>(mediumSessionId, port);

            // For a new key, the Lazy creates a controller that already has the handler. For an
            // existing key, the stored Lazy is replaced by one that takes the old controller and
            // attaches the handler through GetControllerWithEventCallbackHandler, which returns
            // the same instance.
            var deviceDataUpdateLazyController =
            this.controllers.AddOrUpdate(tuple,
                                              _ =>
                                                  new Lazy<IDeviceDataUpdateController>(() => this.deviceDataUpdateControllerFactory.Create(mediumSessionId, port, deviceDataUpdateEventCallbackHandler),
                                                      LazyThreadSafetyMode.ExecutionAndPublication),
                                              (_, c) => new Lazy<IDeviceDataUpdateController>(
                                                  () => c.Value.GetControllerWithEventCallbackHandler(deviceDataUpdateEventCallbackHandler),
                                                  LazyThreadSafetyMode.ExecutionAndPublication));

            // Reading Value here forces the creation or the handler swap before the apply runs.
            return deviceDataUpdateLazyController.Value;
        }

        private void RemoveDeviceDataUpdateController(string mediumSessionId, string port)
        {
            this.logger?.Debug("Remove device data update controller.");
            var tuple = new Tuple<string, string>(mediumSessionId, port);

            // A missing key is ignored, so a second removal for the same pair does nothing.
            this.controllers.TryRemove(tuple, out _);
        }

        /// <summary>
        /// Both handlers log the event fields and forward the original sender and arguments, so
        /// clients see the event handler, not this manager, as the sender.
        /// </summary>
        private void OnError(object sender, DeviceDataUpdateErrorEventArgs e)
        {
            this.logger?.Debug($"Triggering {nameof(this.OnError)} event for client at MediumSessionId: {e.MediumSessionId}, Port: {e.Port}, ErrorId: {e.ErrorId}, InfoMessage: {e.InfoMessage}");

            this.RaiseEventToClient(() => this.DeviceDataUpdateError?.Invoke(sender, e), nameof(this.DeviceDataUpdateError));
        }

        private void OnStatusChanged(object sender, DeviceDataUpdateStatusChangedEventArgs e)
        {
            this.logger?.Debug($"Triggering {nameof(this.OnStatusChanged)} event for client at MediumSessionId: {e.MediumSessionId}, Port: {e.Port}, Status: {e.Status}");

            this.RaiseEventToClient(() => this.DeviceDataUpdateStatusChanged?.Invoke(sender, e), nameof(this.DeviceDataUpdateStatusChanged));
        }

        private void RaiseEventToClient(Action action, string eventName)
        {
            try
            {
                // Exceptions from client subscribers are logged here and not rethrown, so a
                // failing subscriber does not abort the code that raised the event.
                action.Invoke();
            }
            catch (Exception exception)
            {
                this.logger?.Error($"An error occurred when triggering event '{eventName}'.", exception);
            }
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing. Only the two event subscriptions
            // are released; cached controllers stay in the dictionary.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.deviceDataUpdateEventCallbackHandler.DeviceDataUpdateStatusChanged -= this.OnStatusChanged;
                    this.deviceDataUpdateEventCallbackHandler.DeviceDataUpdateError -= this.OnError;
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
