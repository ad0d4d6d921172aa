/*
 * Keeps one medium controller per connection id: controllers are created through a factory
 * resolver on open, reused by later opens and closed, released and disposed on close. Most
 * operations first take a lock from the ControllerSemaphoreContainer and release it in a finally
 * block. The lock is either medium-wide, keyed by connection id, or per port, keyed by connection
 * id and port, so calls on the same connection or port run one at a time. Port I/O goes through
 * ExecuteAsync, which checks that the controller exists, is open and has the port connected, and
 * reports failures as MediumResponse error statuses. Medium detection, upgrade and availability
 * monitoring are passed on to an optional IMediumDetection, with one CancellationTokenSource per
 * connection id for aborting detection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// State shared by every method is the three concurrent dictionaries keyed by connection id and
    /// the semaphore container. The controller dictionary and the semaphore container are also
    /// handed to GattServiceUtility.
    /// </summary>
    public class MediumService : IMediumService
    {
        private readonly ILogger logger;
        private readonly IMediumControllerFactoryResolver mediumControllerFactoryResolver;
        /// <summary>
        /// Not readonly because Dispose sets it back to default. It is null when no detection
        /// service was injected, and every use goes through a null-conditional call or a null
        /// check.
        /// </summary>
        private IMediumDetection mediumDetection;
        private readonly IMediumPropertiesConfigurationProvider mediumPropertiesConfigurationProvider;
        /// <summary>
        /// One controller per connection id. Entries are added only by the GetOrAdd in OpenAsync
        /// and removed only by CloseAsync. The same instance is given to GattServiceUtility, so
        /// both see the same controllers.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMediumController> mediumControllers = new ConcurrentDictionary<string, IMediumController>();
        /// <summary>
        /// Holds at most one availability callback per connection id, because
        /// StartMonitoringAvailableMediums uses TryAdd and rejects a second one.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMediumAvailabilityCallbackHandler> liveMonitoringCallbacks = new ConcurrentDictionary<string, IMediumAvailabilityCallbackHandler>();
        /// <summary>
        /// Holds the latest detection token source per connection id. DetectMediumsAsync replaces
        /// it and AbortDetectionAsync reads it. Nothing in this class removes entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, CancellationTokenSource> cancellationTokenSources = new ConcurrentDictionary<string, CancellationTokenSource>();

        /// <summary>
        /// Supplies the medium locks and port locks used by the methods below. It is shared with
        /// GattServiceUtility and disposed last in Dispose.
        /// </summary>
        private readonly ControllerSemaphoreContainer controllerSemaphoreContainer;
        /// <summary>
        /// Inclusive upper bound for a DetectionTimeout supplied in the connection string. A larger
        /// value is ignored with a warning.
        /// </summary>
        private const int MaxDetectionTimeout = 60000;
        /// <summary>
        /// Inclusive lower bound for the connection-string DetectionTimeout. For example, 5000 is
        /// below it, so the configured value is kept, while 30000 lies in range and is applied.
        /// </summary>
        private const int MinDetectionTimeout = 10000;
        /// <summary>
        /// Makes Dispose(bool) run its cleanup only once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The detection service is optional. When it is omitted, detection and monitoring calls do
        /// nothing and UpgradeMediumAsync only takes and releases the lock.
        /// </summary>
        public MediumService(ILogger<MediumService> logger,
            IMediumControllerFactoryResolver mediumControllerFactoryResolver,
            IMediumPropertiesConfigurationProvider mediumPropertiesConfigurationProvider,
            IMediumDetection mediumDetection = null)
        {
            this.logger = logger;
            this.mediumControllerFactoryResolver = mediumControllerFactoryResolver;

            this.mediumDetection = mediumDetection;
            this.mediumPropertiesConfigurationProvider = mediumPropertiesConfigurationProvider;

            controllerSemaphoreContainer = new ControllerSemaphoreContainer(logger);

            // The Gatt medium receives this service instance. CreateMedium later hands it to every
            // controller as its GATT notify target.
            this.Gatt = new GattMedium(this);
            this.RemoteMedium = new RemoteMedium();
            // Shares the live controller dictionary and lock container rather than copies, so
            // controllers opened or closed here are seen by the utility too.
            this.GattServiceUtility = new GattServiceUtility(mediumControllers, controllerSemaphoreContainer);
        }

        public IGattMedium Gatt { get; }

        public IRemoteMedium RemoteMedium { get; }

        public IGattServiceUtility GattServiceUtility { get; }

        #region MediumService init / deinit

        /// <summary>
        /// Resolves a factory by the medium name from the connection string, creates the controller
        /// and wires its notify targets and connection id. The `as` casts leave a notify property
        /// null when Gatt or RemoteMedium does not implement the notify interface. It is called
        /// only from inside the GetOrAdd factory in OpenAsync.
        /// </summary>
        protected IMediumController CreateMedium(MediumConnection mediumConnection, string connectionId)
        {
            var mediumFactory = this.mediumControllerFactoryResolver.Resolve(mediumConnection.MediumName);
            var mediumHandler = mediumFactory.Create(mediumConnection);
            mediumHandler.GattNotify = Gatt as IGattMediumNotify;
            mediumHandler.RemoteMediumNotify = this.RemoteMedium as IRemoteMediumNotify;
            mediumHandler.ConnectionId = connectionId;

            return mediumHandler;
        }

        /// <summary>
        /// Gets the detection-specific property set for the medium name. It is used by
        /// InitializeMediumControllerAsync for controllers that do not support high speed.
        /// </summary>
        private IReadOnlyCollection<MediumProperty> LoadDetectionMediumProperties(MediumConnection mediumConnection)
        {
            return this.mediumPropertiesConfigurationProvider
                .ResolveDetectionMediumProperties(mediumConnection.MediumName);
        }

        /// <summary>
        /// Gets the normal property set for the medium name. The result may be null, and
        /// UpdateMediumPropertiesFromMediumConnection turns that into a MediumException.
        /// </summary>
        private IReadOnlyCollection<MediumProperty> LoadMediumProperties(MediumConnection mediumConnection)
        {
            return this.mediumPropertiesConfigurationProvider
                .ResolveMediumProperties(mediumConnection.MediumName);
        }

        #endregion

        #region IMediumService implementation

        /// <inheritdoc />
        public async Task<bool> IsOpenAsync(string connectionId)
        {
            // The wait is attempted only for a connection that already has a lock. When it returns
            // false, no controller is queried and the method answers false.
            var mediumLocked = await controllerSemaphoreContainer.WaitMediumIfExistsAsync(connectionId).ConfigureAwait(false);
            try
            {
                // Short-circuits to false if the lock was not taken, the controller is missing or
                // null, or the controller reports it is closed.
                if (mediumLocked
                    && this.mediumControllers.TryGetValue(connectionId, out var existingController)
                    && existingController != null
                    && await existingController.GetIsOpenAsync().ConfigureAwait(false))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the controller are logged and swallowed, so callers just get
                // false.
                logger?.Error($"Unable to query if connection: {connectionId} is open", ex, nameof(IsOpenAsync));
            }
            finally
            {
                // The release is conditional because the lock may never have been taken. Releasing
                // it anyway would unbalance the semaphore.
                if (mediumLocked)
                {
                    controllerSemaphoreContainer.Release(connectionId);
                }
            }

            return false;
        }

        /// <inheritdoc />
        public async Task ReinitializeAsync(string connectionId, string mediumConnectionString)
        {
            // Unlike IsOpenAsync, this waits on the medium lock unconditionally. If the wait
            // fails, the method only logs a warning and returns.
            var mediumLocked = await controllerSemaphoreContainer.WaitMediumAsync(connectionId).ConfigureAwait(false);
            if (!mediumLocked)
            {
                logger?.Warn(string.Format(CultureInfo.InvariantCulture, "Unable to get medium lock for connection id: {0}.", connectionId), nameof(ReinitializeAsync));
                return;
            }

            try
            {
                // Reinitializing needs an existing controller. A missing one is logged and the
                // method returns without error, and the finally still releases the lock.
                if (!this.mediumControllers.TryGetValue(connectionId, out var existingController))
                {
                    logger?.Warn(string.Format(CultureInfo.InvariantCulture, "Unable to get medium properties. Medium controller not found for connection id: {0}.", connectionId), nameof(ReinitializeAsync));
                    return;
                }

                // The new connection string is parsed inside the try, so a malformed string is
                // logged rather than thrown to the caller.
                var mediumConnection = new MediumConnection(mediumConnectionString);
                logger?.Debug(() => "Connection string parameters: " + mediumConnectionString);

                await existingController.ReinitializeAsync(mediumConnection).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger?.Error($"Unable to query if connection: {connectionId} is open", ex, nameof(ReinitializeAsync));
            }
            finally
            {
                controllerSemaphoreContainer.Release(connectionId);
            }
        }

        /// <inheritdoc />
        public async Task CloseAsync(string connectionId)
        {
            // The performance sensor is disposed at method exit, so its measurement covers the
            // lock wait and the close.
            using var logSensor = logger?.CreatePerformanceSensor(nameof(MediumService), nameof(CloseAsync));
            
            // Takes the medium lock through the closing variant of the wait. If the lock cannot be
            // had, the method returns without touching the controller.
            var mediumLocked = await controllerSemaphoreContainer.CloseAndWaitMediumAsync(connectionId).ConfigureAwait(false);
            if (!mediumLocked)
            {
                return;
            }

            try
            {
                // The controller is removed from the map before it is closed, so later lookups by
                // connection id no longer find it while it shuts down.
                if (this.mediumControllers.TryRemove(connectionId, out var closingController))
                {
                    await closingController.CloseAsync().ConfigureAwait(false);

                    try
                    {
                        // The resolver itself is tested for IReleasableMediumControllerFactory.
                        // Only such resolvers are asked to release the controller after it has
                        // closed.
                        if (this.mediumControllerFactoryResolver is IReleasableMediumControllerFactory releasableFactory)
                        {
                            await releasableFactory.ReleaseAsync(closingController).ConfigureAwait(false);
                        }
                    }
                    finally
                    {
                        // Dispose runs in a finally, so the controller is disposed even when the
                        // factory release throws.
                        closingController.Dispose();
                    }
                }
            }
            finally
            {
                // Removes the connection's medium lock as well as releasing it, so the next
                // OpenAsync for this id creates a fresh one.
                controllerSemaphoreContainer.RemoveAndRelease(connectionId);
            }
        }

        /// <inheritdoc />
        public async Task StartPortScanningAsync(string connectionId, IPortEnumerationCallback callback, InstrumentScanMode scanMode = InstrumentScanMode.CommunicationInterface, CancellationToken token = default, string[] knownBlePorts = null)
        {
            // A null or an empty id both raise ArgumentNullException.
            if (string.IsNullOrEmpty(connectionId)) throw new ArgumentNullException(nameof(connectionId));
            ArgumentNullException.ThrowIfNull(callback);

            // No lock is taken here. The controller is looked up directly and the token is passed
            // to it, and an unknown id only produces a debug log.
            if (this.mediumControllers.TryGetValue(connectionId, out var mediumController) && mediumController != null)
            {
                await mediumController.StartScanningAsync(callback, scanMode, token, knownBlePorts).ConfigureAwait(false);
            }
            else
            {
                logger?.Debug(() => FormattableString.Invariant($"Medium controller for {connectionId} not found."));
            }
        }

        /// <inheritdoc />
        public async Task StopPortScanningAsync(string connectionId)
        {
            if (string.IsNullOrEmpty(connectionId)) throw new ArgumentNullException(nameof(connectionId));

            // Waits only if a lock exists for the connection. The lookup and StopScanning below
            // run whether or not the wait succeeded, and only the release depends on it.
            bool mediumIsOpen = await controllerSemaphoreContainer.WaitMediumIfExistsAsync(connectionId).ConfigureAwait(false);
            try
            {
                this.mediumControllers.TryGetValue(connectionId, out var mediumController);
                if (mediumController != null)
                {
                    // StopScanning is synchronous, so the lock is held only for the duration of
                    // that call.
                    mediumController.StopScanning();
                }
                else
                {
                    logger?.Debug(() => FormattableString.Invariant($"Medium controller for {connectionId} not found."));
                }
            }
            finally
            {
                if (mediumIsOpen)
                {
                    controllerSemaphoreContainer.Release(connectionId);
                }
            }
        }

        /// <inheritdoc />
        public async Task<MediumResponse> SendReceiveAsync(string connectionId, string port, byte[] writeData, int readSize)
        {
            // The sensor label includes the read size and write length. writeData may be null, in
            // which case the length shows as empty.
            using var logSensor = logger?.CreatePerformanceSensor(nameof(MediumService), $"{nameof(SendReceiveAsync)} Read: {readSize} write: {writeData?.Length}");

            // Delegates to ExecuteAsync. Missing, closed or unconnected states come back as error
            // responses, while a failed port lock throws.
            var result = await this.ExecuteAsync(connectionId, port, (mediumController) =>
            {
                return mediumController.SendReceiveAsync(port, writeData, readSize);

            }).ConfigureAwait(false);

            return result;
        }

        /// <inheritdoc />
        public async Task UpdateBondingAsync(string connectionId, string port, BondingOption option)
        {
            using var logSensor = logger?.CreatePerformanceSensor(nameof(MediumService), nameof(UpdateBondingAsync));

            // The port lock must already exist, because WaitPortAsync does not create it. Failing
            // to get it is logged and raised as MediumNotAvailable.
            var portIsOpen = await controllerSemaphoreContainer.WaitPortAsync(connectionId, port).ConfigureAwait(false);

            if (!portIsOpen)
            {
                logger?.Error(FormattableString.Invariant($"Could not obtain lock for connection: {connectionId}, port: {port}."), nameof(UpdateBondingAsync));
                throw new MediumException(ErrorId.MediumNotAvailable, false, $"Could not obtain lock for connection: {connectionId}, port: {port}.");
            }

            try
            {
                // When the lookup fails, the out variable is null and stays in scope for the
                // else-if. The null check there then routes a missing controller to the last
                // branch.
                if (this.mediumControllers.TryGetValue(connectionId, out var mediumController) && await mediumController.IsConnectedAsync(port).ConfigureAwait(false))
                {
                    await mediumController.UpdateBondingAsync(port, option).ConfigureAwait(false);
                }
                else if (mediumController != null && await mediumController.GetIsOpenAsync().ConfigureAwait(false))
                {
                    // The controller is open but the port is not connected, so the error is
                    // MediumInstrumentNotFound.
                    var error_description = CreatePortNotOpenErrorMessage(connectionId, port);
                    throw new MediumException(ErrorId.MediumInstrumentNotFound, false, error_description);
                }
                else
                {
                    // Reached when there is no controller or the medium is closed, giving
                    // MediumNotAvailable.
                    var error_description = CreateMediumNotOpenErrorMessage(connectionId);
                    throw new MediumException(ErrorId.MediumNotAvailable, false, error_description);
                }
            }
            finally
            {
                // Released in the finally, so the port lock is freed on success and on every
                // exception thrown above.
                controllerSemaphoreContainer.Release(connectionId, port);
            }
        }

        /// <inheritdoc />
        public async Task<MediumResponse> ReadIdentificationAsync(string connectionId, string port, int readSize)
        {
            // Reads through ExecuteAsync under the port lock. Failures arrive as response
            // statuses, not exceptions.
            using var logSensor = logger?.CreatePerformanceSensor(nameof(MediumService), $"PifReadIdentificationAsync");

            var result = await this.ExecuteAsync(connectionId, port, (mediumController) =>
                mediumController.ReadIdentificationAsync(port, readSize)).ConfigureAwait(false);

            return result;
        }

        /// <inheritdoc />
        public async Task<MediumResponse> ReadHiidAsync(string connectionId, string port, byte[] data = null)
        {
            using var logSensor = logger?.CreatePerformanceSensor(nameof(MediumService), $"{nameof(ReadHiidAsync)}");

            // data is optional and passed to the controller unchanged, including when it is null.
            var result = await this.ExecuteAsync(connectionId, port, (mediumController) =>
                mediumController.ReadDetectionInfoAsync(port, data)).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Message shared by UpdateBondingAsync and ExecuteAsync when the controller is missing or
        /// closed.
        /// </summary>
        private static string CreateMediumNotOpenErrorMessage(string connectionId)
        {
            var error_description = string.Format(CultureInfo.InvariantCulture, "No media logged in on {0}", connectionId);
            return error_description;
        }

        /// <summary>
        /// Message used when the medium is open but the given port has no connected instrument.
        /// </summary>
        private static string CreatePortNotOpenErrorMessage(string connectionId, string port)
        {
            var error_description = string.Format(CultureInfo.InvariantCulture, "No instrument available on port {0} on {1}", port, connectionId);
            return error_description;
        }

        /// <inheritdoc />
        public async Task<bool> ConnectAsync(string connectionId, string port, ConnectOptions connectOptions = null)
        {
            logger?.Debug(() => "Connect to port:" + port);

            // Up to three attempts to create-or-wait the port lock. With retry counting 1, 2 and 3
            // for the attempts, the fourth pass of the loop throws MediumNotAvailable.
            var retry = 0;
            var gotPlatformLock = false;
            while (!gotPlatformLock)
            {
                if (++retry > 3)
                {
                    throw new MediumException(ErrorId.MediumNotAvailable, false, $"Could not obtain lock for connection: {connectionId}, port: {port}.");
                }
                // Unlike WaitPortAsync, this creates the port lock if needed, which lets a port be
                // connected before any lock for it exists.
                gotPlatformLock = await controllerSemaphoreContainer.GetOrCreateAndWaitPortAsync(connectionId, port).ConfigureAwait(false);
            }

            // controller exists?
            try
            {
                // The lock loop sits outside the try, so a lock failure throws without a release.
                // Once locked, a missing controller returns false, and the finally releases the
                // port.
                if (!this.mediumControllers.TryGetValue(connectionId, out var mediumController))
                {
                    return false;
                }

                return await mediumController.ConnectAsync(port, connectOptions).ConfigureAwait(false);
            }
            finally
            {
                controllerSemaphoreContainer.Release(connectionId, port);
            }
        }

        /// <inheritdoc />
        public async Task<bool> DisconnectAsync(string connectionId, string port)
        {
            logger?.Debug(() => "Disconnect mediumService on port:" + port);
            var portLocked = false;
            try
            {
                // The closing wait is inside the try, so if it throws, portLocked stays false and
                // nothing is released. The controller disconnect below runs whether or not the
                // lock was obtained.
                portLocked = await controllerSemaphoreContainer.CloseAndWaitPortAsync(connectionId, port).ConfigureAwait(false);
                if (this.mediumControllers.TryGetValue(connectionId, out var mediumController))
                {
                    logger?.Debug(() => "Disconnect mediumController on port:" + port );
                    return await mediumController.DisconnectAsync(port).ConfigureAwait(false);
                }

                return false;
            }
            finally
            {
                if (portLocked)
                {
                    logger?.Debug(() => "Remove and release on port:" + port);
                    // Runs only when the lock was obtained. It removes the port's lock entirely,
                    // so the next ConnectAsync for this port creates a new one.
                    controllerSemaphoreContainer.RemoveAndReleaseAllPort(connectionId, port);
                    logger?.Debug(() => "MediumService disconnected on port:" + port);
                }
            }
        }
        
        /// <inheritdoc />
        public async Task<bool> IsConnectedAsync(string connectionId, string port)
        {
            // Only waits if a lock exists for this port. A port that was never connected, or was
            // disconnected, returns false without asking the controller.
            var portIsOpen = await controllerSemaphoreContainer.WaitPortIfExistsAsync(connectionId, port).ConfigureAwait(false);
            if (!portIsOpen)
            {
                return false;
            }

            try
            {
                if (this.mediumControllers.TryGetValue(connectionId, out var mediumController))
                {
                    return await mediumController.IsConnectedAsync(port).ConfigureAwait(false);
                }

                return false;
            }
            finally
            {
                controllerSemaphoreContainer.Release(connectionId, port);
            }
        }

        /// <inheritdoc />
        public async Task<MediumConnectionResponse> OpenAsync(string connectionId, string mediumConnectionString, int applicationId = -1, CancellationToken cancellationToken = default)
        {
            using var logSensor = logger?.CreatePerformanceSensor(nameof(MediumService), nameof(OpenAsync));

            // Same three-attempt pattern as ConnectAsync. The lock failure is thrown before the
            // try, so it surfaces as an exception rather than a MediumConnectionResponse.
            var retry = 0;
            var mediumLockResult = false;
            while (mediumLockResult is false)
            {
                if (++retry > 3)
                {
                    throw new MediumException(ErrorId.MediumNotAvailable, false, $"Could not obtain lock for connection: {connectionId}.");
                }
                (mediumLockResult, _) = await controllerSemaphoreContainer.GetOrCreateAndWaitMediumAsync(connectionId).ConfigureAwait(false);
            }

            try
            {
                // Starts true and is set to false only inside the GetOrAdd factory, that is, only
                // when this call builds a new controller.
                bool isReused = true;
                IMediumController mediumController = null;
                try
                {
                    var mediumConnection = new MediumConnection(mediumConnectionString);
                    
                    logger?.Debug(() => "Connection string parameters: " + mediumConnectionString);

                    // The factory must be synchronous, so initialization is forced to completion
                    // inside it. If the factory throws, GetOrAdd adds nothing and the connection
                    // id stays free for a later open.
                    mediumController = mediumControllers.GetOrAdd(connectionId, _ => {
                        var mediumProperties = LoadMediumProperties(mediumConnection);
                        UpdateMediumPropertiesFromMediumConnection(mediumProperties, mediumConnection);
                        IMediumController mc = CreateMedium(mediumConnection, connectionId);
                        try
                        {
                            isReused = false;
                            // Blocking on Task.Run wraps initialization failures in an
                            // AggregateException. The catch below unwraps it after closing and
                            // disposing the half-built controller.
                            Task.Run(async () => await InitializeMediumControllerAsync(mc, mediumProperties, mediumConnection, applicationId, cancellationToken).ConfigureAwait(false)).Wait();
                        }
                        catch (Exception original_exception)
                        {
                            try
                            {
                                // Close and dispose run before the error is rethrown, so a failed
                                // initialization leaves no open resources behind.
                                mc.CloseAsync().GetAwaiter().GetResult();
                            }
                            finally
                            {
                                mc.Dispose();
                            }
                            // Cancellation is checked before unwrapping. A cancelled token
                            // therefore yields MediumOperationCanceled whatever the initializer
                            // actually threw.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                throw new MediumException(ErrorId.MediumOperationCanceled, false, "Opening medium connection was cancelled");
                            }
                            // Rethrows the inner exception so that the MediumException filters
                            // further down can match its ErrorId instead of seeing the
                            // AggregateException wrapper.
                            if (original_exception is AggregateException && original_exception.InnerException != null)
                            {
                                throw original_exception.InnerException;
                            }
                            else
                            {
                                throw;
                            }
                        }

                        return mc;
                            });

                    // Medium is reused. Reopen if not open
                    if (isReused && !await mediumController.GetIsOpenAsync().ConfigureAwait(false))
                    {
                        // A reused controller found closed gets fresh properties with the
                        // connection-string overrides and is initialized again. This path awaits
                        // directly instead of blocking.
                        var reopenProperties = LoadMediumProperties(mediumConnection);
                        UpdateMediumPropertiesFromMediumConnection(reopenProperties, mediumConnection);
                        await InitializeMediumControllerAsync(
                            mediumController,
                            reopenProperties, mediumConnection, applicationId,
                            cancellationToken).ConfigureAwait(false);
                    }
                }
                catch
                {
                    // Medium is newly created; Close controller. Reused mediums must not be closed here.
                    if (!isReused && mediumController != null)
                    {
                        // When the GetOrAdd factory itself threw, mediumController is still null,
                        // so this block is skipped; the factory has already closed and disposed
                        // its controller.
                        await mediumController.CloseAsync().ConfigureAwait(false);
                        mediumController.Dispose();
                    }
                    throw;
                }

                // The status text tells the caller whether an existing controller was reused or a
                // new one was opened.
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionOk, isReused ? "Connection successfully reused" : "Connection successfully opened", connectionId);
            }
            catch (MediumException ex) when (ex.CommunicationErrorId == ErrorId.MediumInstrumentNotFound)
            {
                // Each MediumException filter maps one ErrorId to a ConnectionError response with
                // a matching ErrorCondition, and the exception text is appended to the message.
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionError, "Unable to open port - " + ex, connectionId, ErrorCondition.AdapterNotPresent);
            }
            catch (MediumException ex) when (ex.CommunicationErrorId == ErrorId.MediumNotAccessible)
            {
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionError, "Medium is not accessible - " + ex, connectionId, ErrorCondition.AdapterMissingPresentOrComPortLocked);
            }
            catch (MediumException ex) when (ex.CommunicationErrorId == ErrorId.MediumKeyNotFoundOrHasInvalidValue)
            {
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionError, "Medium connection key is missing or has invalid value - " + ex, connectionId, ErrorCondition.ConnectionKeyMissingOrHasInvalidValues);
            }
            catch (MediumException ex) when (ex.CommunicationErrorId == ErrorId.MediumTimeout)
            {
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionError, "Connecting to medium failed due to time out - " + ex, connectionId, ErrorCondition.OpenTimeout);
            }
            catch (MediumException ex) when (ex.CommunicationErrorId == ErrorId.MediumOperationCanceled)
            {
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionError, "Connecting to medium was cancelled - " + ex, connectionId, ErrorCondition.Cancelled);
            }
            catch (MediumException ex) when (ex.CommunicationErrorId == ErrorId.MediumDetectionFailed)
            {
                // Detection failure is also reported with ErrorCondition.Cancelled.
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionError, "Detecting medium failure - " + ex, connectionId, ErrorCondition.Cancelled);
            }
            catch (Exception ex)
            {
                // Any other exception, including an OperationCanceledException from the reuse
                // path, gives a ConnectionError response without an ErrorCondition.
                return new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionError, "Unable to open port - " + ex, connectionId);
            }
            finally
            {
                // Runs on every path out of the try, including the returned error responses, so
                // the medium lock taken by the retry loop is always released.
                controllerSemaphoreContainer.Release(connectionId);
            }
        }

        /// <summary>
        /// Writes connection-string overrides into the loaded property objects in place. A null
        /// collection raises MediumException, and SingleOrDefault throws if two properties share
        /// one of these names.
        /// </summary>
        private void UpdateMediumPropertiesFromMediumConnection(IReadOnlyCollection<MediumProperty> mediumProperties, MediumConnection mediumConnection)
        {
            if (mediumProperties == null)
            {
                throw new MediumException("No medium properties configuration found for " + mediumConnection.MediumName);
            }

            var serialNumber = mediumProperties.SingleOrDefault(mp => mp.Name == "SerialNumber");
            // The serial number is overridden only when the connection string gives a non-empty
            // value and the configuration defines the property.
            if (!string.IsNullOrEmpty(mediumConnection.SerialNumber) && serialNumber != null)
            {
                serialNumber.Value = mediumConnection.SerialNumber;
            }

            var deviceId = mediumProperties.SingleOrDefault(mp => mp.Name == "DeviceId");
            // The device id follows the same rule: it needs a non-empty value and an existing
            // property.
            if (!string.IsNullOrEmpty(mediumConnection.DeviceId) && deviceId != null)
            {
                deviceId.Value = mediumConnection.DeviceId;
            }

            var detectionTimeout = mediumProperties.SingleOrDefault(mp => mp.Name == "DetectionTimeout");
            // The timeout is overridden only when it is supplied and the property exists and is
            // writable. A read-only timeout keeps its configured value silently.
            if (mediumConnection.DetectionTimeout != null && detectionTimeout != null && detectionTimeout.IsReadOnly == false)
            {
                // For example, 70000 exceeds the maximum, so a warning names the configured value
                // that stays in effect.
                if (mediumConnection.DetectionTimeout < MinDetectionTimeout || mediumConnection.DetectionTimeout > MaxDetectionTimeout)
                {
                    logger?.Warn($"Medium connection DetectionTimeout must be a number between {MinDetectionTimeout} and {MaxDetectionTimeout} both inclusive. Continuing with {detectionTimeout.Value}", nameof(UpdateMediumPropertiesFromMediumConnection));
                }
                else
                {
                    detectionTimeout.Value = mediumConnection.DetectionTimeout;
                }
            }
        }

        /// <summary>
        /// Applies the application id, initializes the controller, then loads detection properties
        /// if it lacks high speed, then checks the medium version. The cancellation checks raise
        /// OperationCanceledException between these steps.
        /// </summary>
        private async Task InitializeMediumControllerAsync(IMediumController mediumController, IEnumerable<MediumProperty> mediumProperties, MediumConnection mediumConnection, int applicationId, CancellationToken cancellationToken)
        {
            mediumController.SetApplicationId(applicationId);
            await mediumController.InitializeAsync(mediumConnection, mediumProperties, cancellationToken).ConfigureAwait(false);
            // Checked after InitializeAsync so that a cancelled open does not go on to push
            // properties or check the version.
            cancellationToken.ThrowIfCancellationRequested();
            if (!mediumController.SupportsHighSpeed)
            {
                // Controllers without high-speed support additionally receive the detection
                // property set, and only its writable entries are applied.
                mediumProperties = LoadDetectionMediumProperties(mediumConnection);
                if (mediumProperties == null)
                {
                    throw new MediumException("No medium properties configuration found for " + mediumConnection.MediumName);
                }
                mediumController.UpdateMediumProperties(mediumProperties.Where(mp => !mp.IsReadOnly).ToArray());
            }
            // Runs for every controller after properties are in place. Exceptions from it
            // propagate to OpenAsync's error mapping.
            mediumController.CheckMediumVersion();
            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <inheritdoc />
        public async Task<IReadOnlyDictionary<string, MediumProperty>> GetMediumPropertiesAsync(string connectionId, params string[] propertyNames)
        {
            IEnumerable<KeyValuePair<string, MediumProperty>> properties;
            bool mediumIsOpen;
            // This waits on the medium lock and releases it in the finally only when the wait
            // succeeded. Everything else in the method checks mediumIsOpen before using the
            // controller.
            mediumIsOpen = await controllerSemaphoreContainer.WaitMediumAsync(connectionId).ConfigureAwait(false);
            // controller exists?
            try
            {
                if (mediumIsOpen && 
                    this.mediumControllers.TryGetValue(connectionId, out var mediumController))
                {
                    // A null or empty name list returns all properties. Otherwise only matching
                    // keys are kept, and names with no property are simply absent from the result.
                    properties = (!(propertyNames?.Any() ?? false)) 
                        ? mediumController.MediumProperties
                        : mediumController.MediumProperties.Where(mp => propertyNames.Contains(mp.Key));
                }
                else
                {
                    logger?.Warn(string.Format(CultureInfo.InvariantCulture, "Unable to get medium properties. Medium controller not found for connection id: {0}.", connectionId), nameof(GetMediumPropertiesAsync));
                    properties = Enumerable.Empty<KeyValuePair<string, MediumProperty>>();
                }
            }
            finally
            {
                if (mediumIsOpen)
                {
                    controllerSemaphoreContainer.Release(connectionId);
                }
            }
            // The filtered sequence is deferred, so it is enumerated and copied here, after the
            // lock has been released. The caller receives its own read-only copy.
            return new ReadOnlyDictionary<string, MediumProperty>(
                    properties.ToDictionary(kv => kv.Key, kv => kv.Value)
                );
        }

        /// <inheritdoc />
        public async Task<T> WithDetectPropertiesAsync<T>(string connectionId, Func<Task<T>> asyncAction)
        {
            // No lock is taken here. The indexer throws KeyNotFoundException when there is no
            // controller for the id.
            var controller = mediumControllers[connectionId];

            // Snapshots the current properties as new objects, so the finally can restore the
            // values that were in effect before the action.
            var currentProps = controller.MediumProperties.Values
                .Select(prop => new MediumProperty(prop.Name, prop.ValueType, prop.Value, prop.IsReadOnly))
                .ToArray();

            // The controller must have a ProgrammingMediumType property. Its value selects which
            // detection property set is resolved.
            var programmingMediumType = controller.MediumProperties["ProgrammingMediumType"].Value.ToString();

            // Only detection properties whose name, type and value do not all match a current
            // property are applied.
            var detectionPropsWithValueChanged = this.mediumPropertiesConfigurationProvider
                .ResolveDetectionMediumProperties(programmingMediumType)
                .Where(a => !currentProps.Any(b => a.Name == b.Name && a.ValueType == b.ValueType && a.Value == b.Value));

            try
            {
                controller.UpdateMediumProperties(detectionPropsWithValueChanged.ToArray());

                return await asyncAction().ConfigureAwait(false);
            }
            finally
            {
                // Restores the snapshot even when the action throws, so detection settings never
                // outlive the call.
                controller.UpdateMediumProperties(currentProps);
            }
        }

        #endregion
        /// <inheritdoc />
        public Task DetectMediumsAsync(string connectionId,
            IMediumDetectionCallbackHandler mediumDetectionCallbackHandler,
            ScanMethod scanMethod, params string[] mediums)
        {
            // Each call gets a new token source. One already stored for this id is disposed and
            // replaced, so AbortDetectionAsync only cancels the latest detection.
            var cancellationTokenSource = new CancellationTokenSource();
            
            this.cancellationTokenSources.AddOrUpdate(
                connectionId,
                cancellationTokenSource, 
                (_, oldValue) =>
                {
                    oldValue.Dispose();
                    return cancellationTokenSource;
                });

            // This returns a completed Task when no detection service was injected.
            return this.mediumDetection?.DetectMediumsAsync(mediumDetectionCallbackHandler, scanMethod,
                cancellationTokenSource, mediums) ?? Task.CompletedTask;
        }

        /// <inheritdoc />
        public async Task AbortDetectionAsync(string connectionId)

        {
            // Cancels the stored token source for the id on a thread-pool thread, so cancellation
            // callbacks do not run on the caller's thread. An unknown id does nothing.
            using var logSensor = logger?.CreatePerformanceSensor(nameof(MediumService), $"{nameof(AbortDetectionAsync)}");
            if (cancellationTokenSources.TryGetValue(connectionId, out var cancellationTokenSource))
            {
                await Task.Run(() => 
                    {
                        cancellationTokenSource.Cancel();
                    }).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler,
            string mediumConnectionString)
        {
            // The medium lock is keyed by the connection string rather than a connection id, and
            // only one attempt is made before throwing MediumNotAvailable.
            var (mediumLockResult, newMediumLockCreated) = await controllerSemaphoreContainer.GetOrCreateAndWaitMediumAsync(mediumConnectionString).ConfigureAwait(false);
            if (!mediumLockResult)
            {
                throw new MediumException(ErrorId.MediumNotAvailable, false, $"Could not obtain lock for connection: {mediumConnectionString}.");
            }

            try
            {
                if (this.mediumDetection != null)
                {
                    await this.mediumDetection.UpgradeMediumAsync(mediumUpgradeCallbackHandler, mediumConnectionString)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Upgrade failures are logged and swallowed, so the caller sees success either
                // way.
                logger?.Error(ex.Message, ex, nameof(UpgradeMediumAsync));
            }
            finally
            {
                // A lock created just for this upgrade is removed again. A lock that already
                // existed is only released, leaving it in place for its connection.
                if (newMediumLockCreated)
                {
                    controllerSemaphoreContainer.RemoveAndRelease(mediumConnectionString);
                }
                else
                {
                    controllerSemaphoreContainer.Release(mediumConnectionString);
                }
            }
            
        }

        #region MediumService Intervals

        /// <inheritdoc />
        public void StartMonitoringAvailableMediums(string connectionId,
            IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
        {
            // Only the first registration per connection id is passed to the detection service. A
            // second one is rejected with a warning.
            if(this.liveMonitoringCallbacks.TryAdd(connectionId, mediumAvailabilityCallbackHandler))
            {
                this.mediumDetection?.StartMonitoringAvailableMediums(mediumAvailabilityCallbackHandler);
            }
            else
            {
                logger?.Warn("Unable to add callback for connectionId: " + connectionId, nameof(StartMonitoringAvailableMediums));
            }
        }
        
        /// <inheritdoc />
        public void StopMonitoringAvailableMediums(string connectionId)
        {
            // The callback removed here is the one passed to the detection service when monitoring
            // started, so it can unregister that same handler.
            if (this.liveMonitoringCallbacks.TryRemove(connectionId, out var callback))
            {
                this.mediumDetection?.StopMonitoringAvailableMediums(callback);
            }
            else
            {
                logger?.Warn("Unable to remove connectionId: " + connectionId + " from callbacks", nameof(StopMonitoringAvailableMediums));
            }
        }
        
        /// <inheritdoc />
        public void BindSideToPort(string connectionId, string port, InstrumentSide side)
        {
            bool success;
            // With no controller for the id, the binding is silently skipped. No lock is taken.
            success = mediumControllers.TryGetValue(connectionId, out var controller);
            if(success)
            {
                controller.BindSideToPort(connectionId, port, side);
            }
        }

        public async Task<bool> IsInstrumentBondedAsync(string connectionId, string port)
        {
            // Returns false for an unknown connection id. No lock is taken.
            bool isBonded = false;
            if(mediumControllers.TryGetValue(connectionId, out var controller))
            {
                isBonded = await controller.IsInstrumentBondedAsync(port).ConfigureAwait(false);
            }
            return isBonded;
        }

        public async Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string connectionId)
        {
            // An unknown connection id yields an empty array rather than null.
            if (mediumControllers.TryGetValue(connectionId, out var controller))
            {
                return await controller.GetMediumBondedDevicesAsync().ConfigureAwait(false);
            }
            else
            {
                return Array.Empty<MediumBondedDeviceInfo>();
            }
        }

        public BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string connectionId)
        {
            // An unknown connection id is logged as an error and answered with
            // BleReconnectionStrategy.Undefined.
            if (mediumControllers.TryGetValue(connectionId, out var controller))
            {
                return controller.GetSupportedBleReconnectionStrategy();
            }

            logger?.Error("Unable to get controller. ConnectionId: " + connectionId, nameof(GetSupportedBleReconnectionStrategy));
            return BleReconnectionStrategy.Undefined;
        }

        public void StartBleReconnection(string connectionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            // Forwards the ports and strategy to the controller. An unknown id is only logged.
            if (mediumControllers.TryGetValue(connectionId, out var controller))
            {
                controller.StartBleReconnection(ports, bleReconnectionStrategy);
            }
            else
            {
                logger?.Error("Unable to get controller. ConnectionId: " + connectionId, nameof(StartBleReconnection));
            }
        }

        public void StopBleReconnection(string connectionId, string[] ports)
        {
            // Stopping on an unknown id is only logged, just like starting.
            if (mediumControllers.TryGetValue(connectionId, out var controller))
            {
                controller.StopBleReconnection(ports);
            }
            else
            {
                logger?.Error("Unable to get controller. ConnectionId: " + connectionId, nameof(StopBleReconnection));
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Shared path for port I/O. The new() constraint lets it build an error response without a
        /// controller, and every failure after the lock becomes a response status.
        /// </summary>
        private async Task<TResult> ExecuteAsync<TResult>(string connectionId, string port, Func<IMediumController, Task<TResult>> func)
            where TResult : MediumResponse, new()
        {
            var response = new TResult();

            // The port lock must already exist, because ConnectAsync creates it. This throw sits
            // before the try, so it is the one failure that reaches the caller as an exception.
            var portIsOpen = await controllerSemaphoreContainer.WaitPortAsync(connectionId, port).ConfigureAwait(false);
            if (!portIsOpen)
            {
                throw new MediumException($"Could not obtain port lock for connectionId: {connectionId} and port: {port}.");
            }

            try
            {
                // Checks run in order: controller present, then medium open, both giving Error;
                // then port connected, giving MediumNotAvailable.
                if (!this.mediumControllers.TryGetValue(connectionId, out var medium))
                {
                    response.Status = MediumResponseStatus.Error;
                    response.StatusDescription = CreateMediumNotOpenErrorMessage(connectionId);
                    return response;
                }

                if (!await medium.GetIsOpenAsync().ConfigureAwait(false))
                {
                    response.Status = MediumResponseStatus.Error;
                    response.StatusDescription = CreateMediumNotOpenErrorMessage(connectionId);
                    return response;
                }

                if (!await medium.IsConnectedAsync(port).ConfigureAwait(false))
                {
                    response.Status = MediumResponseStatus.MediumNotAvailable;
                    response.StatusDescription = CreatePortNotOpenErrorMessage(connectionId, port);
                    return response;
                }

                // The delegate's own response is returned unchanged. The prepared error response
                // is used only by the checks and the catch.
                var result = await func(medium).ConfigureAwait(false);
                return result;
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the delegate becomes an Error status carrying
                // only its message.
                response.Status = MediumResponseStatus.Error;
                response.StatusDescription = ex.Message;
                return response;
            }
            finally
            {
                // The port lock is always released here, because every path through the try
                // follows a successful wait.
                controllerSemaphoreContainer.Release(connectionId, port);
            }
        }

        /// <summary>
        /// Lookup without locking, for derived classes and code in the same assembly.
        /// </summary>
        protected internal bool TryGetMediumController(string connectionId, out IMediumController mediumController)
        {
            return this.mediumControllers.TryGetValue(connectionId, out mediumController);
        }

        /// <summary>
        /// Exposes the port wait without creating the lock. A true result must be paired with one
        /// ReleasePort call.
        /// </summary>
        protected internal Task<bool> WaitPortAsync(string connectionId, string port)
        {
            return controllerSemaphoreContainer.WaitPortAsync(connectionId, port);
        }

        /// <summary>
        /// Must follow a successful WaitPortAsync for the same connection and port, matching how
        /// this class pairs its own waits and releases.
        /// </summary>
        protected internal void ReleasePort(string connectionId, string port)
        {
            controllerSemaphoreContainer.Release(connectionId, port);
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Cleanup runs only once and only when disposing. Each controller is closed if open and
        /// then disposed, and a failure on one is logged so the loop continues with the next.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    foreach (var mediumController in this.mediumControllers.Values)
                    {
                        try
                        {
                            try
                            {
                                // Blocks on the async calls. An AggregateException is flattened
                                // and rethrown to the outer catch, which logs it.
                                if (mediumController.GetIsOpenAsync().Result)
                                {
                                    Task.Run(async () => await mediumController.CloseAsync().ConfigureAwait(false)).Wait();
                                }
                            }
                            catch (AggregateException original_exception)
                            {
                                throw original_exception.Flatten();
                            }
                            finally
                            {
                                // Runs even when the open check or the close fails, so every
                                // controller is disposed.
                                mediumController.Dispose();
                            }
                        }
                        catch(Exception exception)
                        {
                            logger?.Warn("Medium dispose failed.", exception, nameof(Dispose));
                        }
                    }

                    // The field is reset to default after disposal, so later null-conditional
                    // calls on it do nothing.
                    this.mediumDetection?.Dispose();
                    this.mediumDetection = default;

                    //dispose factory if disposable
                    if (this.mediumControllerFactoryResolver is IDisposable disposableFactory)
                    {
                        disposableFactory.Dispose();
                    }
                    
                    // The lock container is disposed after the controllers, since closing them
                    // above does not take locks.
                    controllerSemaphoreContainer.Dispose();
                }
                
                disposed = true;
            }
        }

        public void Dispose()
        {
            // Standard dispose pattern: subclasses extend cleanup by overriding Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
