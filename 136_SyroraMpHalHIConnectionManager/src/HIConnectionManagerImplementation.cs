/*
 * Exposes hearing-instrument session, detection, connection, bonding and command operations to a
 * client. It forwards each call to a chip service, a bonding service client, a state validation
 * controller or a per-session detection controller. Callbacks coming back from those services are
 * re-raised as this class's own events through RaiseEventToClient, so an exception thrown by a
 * client handler is logged rather than thrown back into the service that raised it. Session events
 * are wired between CreateSession and CloseSessionAsync. Detection events are wired only for the
 * length of each DetectAsync call, and that call shares one reference-counted detection controller
 * per session id, guarded by a single semaphore. Most public methods open a logging scope, log
 * their steps, and log and rethrow any failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using Syrora.MpHal.HearingInstrumentCore.Extensions;
using Syrora.MpHal.HIConnectionManager.HIStateValidation;
using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Keeps two kinds of per-session state. The first is the callback handler maps, which
    /// CreateSession fills and CloseSessionAsync empties. The second is the detection controller
    /// table, filled and emptied by EnterControllerAsync and ReleaseControllerAsync. A client must
    /// create a session before the session-level events (communication, connection, program, BLE)
    /// can be relayed for it.
    /// </summary>
    public class HIConnectionManagerImplementation : IHIConnectionManager
    {
        /// <summary>
        /// Target of most calls: session creation and closing, medium assignment, connect,
        /// disconnect, chip commands, connection state and BLE reconnection.
        /// </summary>
        private readonly IChipService chipService;
        private readonly ILogger logger;
        private readonly IHiConnectionEventCallbackHandlerFactory hiConnectionEventCallbackHandlerFactory;
        private readonly IDetectionControllerFactory detectionControllerFactory;
        private readonly IExternalCallbackWrapper externalCallbackWrapper;
        private readonly IDetectionEventCallbackHandlerFactory detectionEventCallbackHandlerFactory;
        /// <summary>
        /// Supplies the service contract that GetCompatibleDetectCatalogAsync parses into detect
        /// operations.
        /// </summary>
        private readonly IUtlServiceContractProvider utlServiceContractProvider;
        /// <summary>
        /// Used for the bonded streaming device calls: subscribe, list, remove and unsubscribe.
        /// </summary>
        private readonly IBondingServiceClient bondingServiceClient;
        /// <summary>
        /// Used only by ValidateHIStateAsync.
        /// </summary>
        private readonly IHIStateValidationController hiStateValidationController;

        /// <summary>
        /// Initial count of 1, so it works as an async lock around controllers. Dispose tries to
        /// take it with a 2000 ms wait and disposes it only if that succeeds.
        /// </summary>
        private readonly SemaphoreSlim controllerMutex = new(1);
        /// <summary>
        /// Per-session detection controllers with their use counts. This is a plain Dictionary, so
        /// every read and write goes through controllerMutex.
        /// </summary>
        private readonly Dictionary<string, ControllerItem> controllers = [];

        /// <summary>
        /// One relay handler per session id. TryAdd means a second CreateSession with the same id
        /// keeps the first handler and wires nothing new.
        /// </summary>
        private readonly ConcurrentDictionary<string, IHiConnectionEventCallbackHandler>
            hiConnectionCallbacksSessionMapInternal = [];

        /// <summary>
        /// Holds the chip callback object built around each handler, keyed by that handler. The
        /// entry is removed together with the session's handler in
        /// UnsubscribeHiConnectionManagerEvents.
        /// </summary>
        private readonly ConcurrentDictionary<IHiConnectionEventCallbackHandler, HIConnectionManagerChipCallbacks>
            chipConnectionCallbacksImplementationMap = [];

        /// <summary>
        /// Read outside the lock by the controller helpers to decide whether the semaphore may
        /// still be released. Marking it volatile makes Dispose's write visible to other threads.
        /// </summary>
        private volatile bool disposed;

        public event EventHandler<InstrumentDetectedEventArgs>? InstrumentDetected;
        public event EventHandler<InstrumentDetectErrorEventArgs>? DetectError;
        public event EventHandler<DetectStateChangedEventArgs>? DetectStateChanged;
        public event EventHandler<CommunicationStatesChangedEventArgs>? CommunicationStateChanged;
        public event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;
        public event EventHandler<CommunicationErrorEventArgs>? CommunicationError;
        public event EventHandler<ProgramChangedEventArgs>? ProgramChanged;
        public event EventHandler<BleConnectionStateChangedEventArgs>? BleConnectionStateChanged;
        public event EventHandler<BleBondingStateChangedEventArgs>? BleBondingStateChanged;

        /// <summary>
        /// Only detectionEventCallbackHandlerFactory is null-checked here. The other dependencies
        /// are stored as given, and the logger is always reached through null-conditional calls.
        /// </summary>
        public HIConnectionManagerImplementation(
            IChipService chipService,
            IHiConnectionEventCallbackHandlerFactory hiConnectionEventCallbackHandlerFactory,
            IDetectionControllerFactory detectionControllerFactory,
            IExternalCallbackWrapper externalCallbackWrapper,
            IDetectionEventCallbackHandlerFactory detectionEventCallbackHandlerFactory,
            IUtlServiceContractProvider utlServiceContractProvider,
            IBondingServiceClient bondingServiceClient,
            ILogger<HIConnectionManagerImplementation> logger,
            IHIStateValidationController hiStateValidationController)
        {
            this.chipService = chipService;
            this.hiConnectionEventCallbackHandlerFactory = hiConnectionEventCallbackHandlerFactory;
            this.detectionControllerFactory = detectionControllerFactory;
            this.externalCallbackWrapper = externalCallbackWrapper;
            this.detectionEventCallbackHandlerFactory = detectionEventCallbackHandlerFactory ??
                                                        throw new ArgumentNullException(nameof(detectionEventCallbackHandlerFactory));
            this.utlServiceContractProvider = utlServiceContractProvider;
            this.bondingServiceClient = bondingServiceClient;
            this.logger = logger;
            this.hiStateValidationController = hiStateValidationController;
        }

        /// <summary>
        /// Creates a handler and wires it only if the session id is new. In that case its six
        /// events are routed to this class's relays, and a chip callback object built around the
        /// handler is registered with the chip service for the session. If the id is already
        /// mapped, the handler just created is dropped and neither the relays nor the chip service
        /// subscription change.
        /// </summary>
        private void SubscribeHiConnectionManagerEvents(string sessionId)
        {
            var messageHandler = hiConnectionEventCallbackHandlerFactory.Create(externalCallbackWrapper);
            if (hiConnectionCallbacksSessionMapInternal.TryAdd(sessionId, messageHandler))
            {
                messageHandler.HiCommunicationError += OnCommunicationError;
                messageHandler.HiCommunicationStateChanged += OnCommunicationStateChanged;
                messageHandler.HiConnectionStateChanged += OnConnectionStateChanged;
                messageHandler.HiConnectionProgramChanged += OnProgramChanged;
                messageHandler.HiBleConnectionStateChanged += OnBleConnectionStateChanged;
                messageHandler.HiBleBondingStateChanged += OnBleBondingStateChanged;

                // The chip service receives this wrapper, not the handler itself. The wrapper is
                // stored under the handler so both can be dropped together when the session is
                // unsubscribed.
                var chipCallbacksImplementation = new HIConnectionManagerChipCallbacks(messageHandler);
                chipConnectionCallbacksImplementationMap.TryAdd(messageHandler, chipCallbacksImplementation);
                chipService.Subscribe(sessionId, chipCallbacksImplementation);
            }
        }

        /// <summary>
        /// Reverses the wiring for a session whose handler is found; an unknown id does nothing. It
        /// detaches the six relays and drops the stored wrapper, but makes no chip service call of
        /// its own.
        /// </summary>
        private void UnsubscribeHiConnectionManagerEvents(string sessionId)
        {
            if (hiConnectionCallbacksSessionMapInternal.TryRemove(sessionId, out var messageHandler))
            {
                messageHandler.HiCommunicationError -= OnCommunicationError;
                messageHandler.HiCommunicationStateChanged -= OnCommunicationStateChanged;
                messageHandler.HiConnectionStateChanged -= OnConnectionStateChanged;
                messageHandler.HiConnectionProgramChanged -= OnProgramChanged;
                messageHandler.HiBleConnectionStateChanged -= OnBleConnectionStateChanged;
                messageHandler.HiBleBondingStateChanged -= OnBleBondingStateChanged;

                chipConnectionCallbacksImplementationMap.TryRemove(messageHandler, out _);
            }
        }

        /// <summary>
        /// Session relays raise the event with this manager as sender, so clients see the manager
        /// as the source and not the session's handler.
        /// </summary>
        private void OnCommunicationStateChanged(object? sender, CommunicationStatesChangedEventArgs e)
            => RaiseEventToClient(() => CommunicationStateChanged?.Invoke(this, e), nameof(CommunicationStateChanged));

        /// <summary>
        /// Logs every error field at debug level before relaying. FormattableString.Invariant
        /// formats the interpolated values with the invariant culture, so log text does not vary
        /// with the machine's locale.
        /// </summary>
        private void OnCommunicationError(object? sender, CommunicationErrorEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(CommunicationError)} event for client at sessionId: {e.SessionId}, port: {e.Port}, errorId: {e.ErrorId}, infoMessage: {e.InfoMessage}, recoverable: {e.Recoverable}, additional info: {e.AdditionalErrorInformation}"));
            RaiseEventToClient(() => CommunicationError?.Invoke(this, e),
                nameof(CommunicationError));
        }

        /// <summary>
        /// Logs the new connection state with session and port, then relays the event with this
        /// manager as sender.
        /// </summary>
        private void OnConnectionStateChanged(object? sender, ConnectionStateChangedEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(ConnectionStateChanged)} event for client at sessionId: {e.SessionId}, port: {e.Port}, state: {e.ConnectionState}"));
            RaiseEventToClient(() => ConnectionStateChanged?.Invoke(this, e),
                nameof(ConnectionStateChanged));
        }

        /// <summary>
        /// Logs the new BLE connection state for the session and port before relaying.
        /// </summary>
        private void OnBleConnectionStateChanged(object? sender, BleConnectionStateChangedEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(BleConnectionStateChanged)} event for client at sessionId: {e.SessionId}, port: {e.Port}, New state: {e.BleConnectionState}"));
            RaiseEventToClient(() => BleConnectionStateChanged?.Invoke(this, e),
                nameof(BleConnectionStateChanged));
        }

        /// <summary>
        /// Logs the new bonding state for the session and port before relaying.
        /// </summary>
        private void OnBleBondingStateChanged(object? sender, BleBondingStateChangedEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(BleBondingStateChanged)} event for client at sessionId: {e.SessionId}, port: {e.Port}, New state: {e.BondingState}"));
            RaiseEventToClient(() => BleBondingStateChanged?.Invoke(this, e),
                nameof(BleBondingStateChanged));
        }

        /// <summary>
        /// Logs the selected program for the session and port before relaying.
        /// </summary>
        private void OnProgramChanged(object? sender, ProgramChangedEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(ProgramChanged)} event for client at sessionId: {e.SessionId}, port: {e.Port}, program: {e.Program}"));
            RaiseEventToClient(() => ProgramChanged?.Invoke(this, e), nameof(ProgramChanged));
        }

        #region Detection

        /// <summary>
        /// Borrows the session's shared detection controller and creates a fresh detection callback
        /// handler just for this call. The handler's three events are routed to the detection
        /// relays, and then the detection runs. The finally block drains the handler's pending
        /// callbacks, then detaches the relays, then releases the controller. This order means
        /// events raised near the end of detection still reach clients, and the controller's use
        /// count drops even when detection throws or is cancelled. Exceptions, including
        /// cancellation, reach the caller after cleanup.
        /// </summary>
        public async Task DetectAsync(string sessionId, InstrumentScanMode scanMode = InstrumentScanMode.Undefined,
            CancellationToken cancellationToken = default)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(DetectAsync)}", new SessionIdWrapper(sessionId)));
            logger?.Debug(() => $"scanMode= {scanMode}");
            // Entered before the try on purpose: if acquiring the controller throws, nothing was
            // counted, so the finally block that releases it must not run.
            var controller = await EnterControllerAsync(sessionId).ConfigureAwait(false);

            var handler = detectionEventCallbackHandlerFactory.Create(externalCallbackWrapper);
            handler.DetectErrorEvent += OnDetectError;
            handler.InstrumentDetectedEvent += OnInstrumentDetected;
            handler.DetectStateChangedEvent += OnDetectStateChanged;

            try
            {
                LogStep("Detect", "Started", $"sessionId = {sessionId}, scanMode = {scanMode}");
                // The scan mode is passed through unchanged, including the Undefined default.
                await controller.DetectAsync(handler, scanMode, cancellationToken).ConfigureAwait(false);
                LogStep("Detect", "Completed", $"session id = {sessionId}, scanMode = {scanMode}");
            }
            finally
            {
                // Wait until the pending callbacks have been sent
                await handler.ProcessOutgoingCallbacks(sessionId).ConfigureAwait(false);

                // Detached only after the drain above, so callbacks still queued in the handler
                // are delivered through these relays first.
                handler.DetectErrorEvent -= OnDetectError;
                handler.InstrumentDetectedEvent -= OnInstrumentDetected;
                handler.DetectStateChangedEvent -= OnDetectStateChanged;
                // Drops this call's use of the session's controller. If no other detection on the
                // session still holds it, the controller entry is removed.
                await ReleaseControllerAsync(sessionId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Follows the same flow as the overload above, but also passes the known BLE ports to the
        /// controller. A TaskCanceledException from the detection is logged and absorbed, so a
        /// cancelled detection completes this task normally instead of faulting it. The drain and
        /// release in the finally block run in both cases.
        /// </summary>
        public async Task DetectAsync(
            string sessionId,
            string[] knownBlePorts,
            InstrumentScanMode scanMode = InstrumentScanMode.Undefined,
            CancellationToken cancellationToken = default)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(DetectAsync)}", new SessionIdWrapper(sessionId)));
            logger?.Debug(() => $"scanMode= {scanMode}; knownBlePorts={string.Join(", ", knownBlePorts)}");
            // Checked before EnterControllerAsync, so a rejected call never takes a controller
            // reference and has nothing to release.
            if (knownBlePorts == null)
            {
                throw new ArgumentException("Known BLE ports can not be null");
            }

            var controller = await EnterControllerAsync(sessionId).ConfigureAwait(false);

            var handler = detectionEventCallbackHandlerFactory.Create(externalCallbackWrapper);
            handler.DetectErrorEvent += OnDetectError;
            handler.InstrumentDetectedEvent += OnInstrumentDetected;
            handler.DetectStateChangedEvent += OnDetectStateChanged;

            try
            {
                try
                {
                    await controller.DetectAsync(handler, scanMode, cancellationToken, knownBlePorts).ConfigureAwait(false);
                }
                catch (TaskCanceledException ex)
                {
                    // Only TaskCanceledException and its subclasses are absorbed here. Any other
                    // exception leaves the method after the finally block has run.
                    logger?.Debug(() => $"DetectAsync was cancelled {ex.Message}");
                }
            }
            finally
            {
                // Wait until the pending callbacks have been sent
                await handler.ProcessOutgoingCallbacks(sessionId).ConfigureAwait(false);

                handler.DetectErrorEvent -= OnDetectError;
                handler.InstrumentDetectedEvent -= OnInstrumentDetected;
                handler.DetectStateChangedEvent -= OnDetectStateChanged;
                await ReleaseControllerAsync(sessionId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Detection relays pass the original sender through, unlike the session relays, which pass
        /// this manager.
        /// </summary>
        private void OnDetectStateChanged(object? sender, DetectStateChangedEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(DetectStateChanged)} event for client at sessionId: {e.SessionId}, DetectState: {e.DetectState}"));
            RaiseEventToClient(() => DetectStateChanged?.Invoke(sender, e), nameof(DetectStateChanged));
        }

        /// <summary>
        /// Logs the session and the detected instrument's port, then relays the detection to client
        /// handlers.
        /// </summary>
        private void OnInstrumentDetected(object? sender, InstrumentDetectedEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(InstrumentDetected)} event for client at sessionId: {e.SessionId}, port: {e.Instrument.Port}"));
            RaiseEventToClient(() => InstrumentDetected?.Invoke(sender, e), nameof(InstrumentDetected));
        }

        /// <summary>
        /// Logs the detection error id and message for the session before relaying.
        /// </summary>
        private void OnDetectError(object? sender, InstrumentDetectErrorEventArgs e)
        {
            logger?.Debug(FormattableString.Invariant(
                $"Triggering {nameof(DetectError)} event for client at sessionId: {e.SessionId}, errorId: {e.ErrorId}, infoMessage: {e.InfoMessage}"));
            RaiseEventToClient(() => DetectError?.Invoke(sender, e), nameof(DetectError));
        }

        #endregion

        #region Sessionmanagement

        /// <summary>
        /// Accepts volume levels 0 through 4 inclusive: 0 and 4 pass, while -1 or 5 throw
        /// ArgumentOutOfRangeException before any command is built. The beep command then runs
        /// through the chip service on the given port. A failure is logged with session and port
        /// and rethrown. The logging scope carries the port rather than the session id.
        /// </summary>
        public async Task PlaySideRecognitionBeepsAsync(
            string sessionId,
            string port,
            int volume)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(PlaySideRecognitionBeepsAsync)}", port));
            if ((volume < 0) ||
                (volume > 4))
            {
                throw new ArgumentOutOfRangeException(nameof(volume),
                    "The volume level cannot be less than 0 or greater than 4");
            }

            var chipCommand = new SideRecognitionBeepsChipCommand
            {
                Volume = volume
            };

            try
            {
                await this.chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger?.Error($"PlayBeepsAsync failed for sessionId: {sessionId}, port {port}", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates the chip service session first and subscribes the relays second. If the chip
        /// service throws, no handler is registered for the id. The failure is logged and rethrown.
        /// </summary>
        public void CreateSession(string sessionId, SessionInfo sessionInfo)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(CreateSession)}", new SessionIdWrapper(sessionId)));
            try
            {
                // Only the application id, release type and version are carried over from
                // sessionInfo.
                var sessionData = new SessionData
                {
                    ApplicationId = sessionInfo.ApplicationId,
                    ApplicationReleaseType = sessionInfo.ApplicationReleaseType,
                    ApplicationVersion = sessionInfo.ApplicationVersion
                };
                this.chipService.CreateSession(sessionId, sessionData);
                SubscribeHiConnectionManagerEvents(sessionId);
            }
            catch (Exception ex)
            {
                logger?.Error($"{nameof(CreateSession)} failed for sessionId: {sessionId}", ex);
                throw;
            }
        }

        /// <summary>
        /// Unsubscribes in the finally block, so the session's handler and wrapper leave the maps
        /// even when the chip service close fails. That failure is then rethrown after logging.
        /// </summary>
        public async Task CloseSessionAsync(string sessionId)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(CloseSessionAsync)}", new SessionIdWrapper(sessionId)));
            try
            {
                await this.chipService.CloseSessionAsync(sessionId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger?.Error($"{nameof(CloseSessionAsync)} failed for sessionId: {sessionId}", ex);
                throw;
            }
            finally
            {
                UnsubscribeHiConnectionManagerEvents(sessionId);
            }
        }

        #endregion

        #region HearingInstrumentExchange

        /// <summary>
        /// Forwards the connection string and the caller's token to the chip service. Whatever the
        /// outcome, the finally block waits for the shared external callback wrapper to send the
        /// session's pending callbacks before the task completes.
        /// </summary>
        public async Task AssignMediumAsync(string sessionId, string connectionString, CancellationToken cancellationToken = default)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(AssignMediumAsync)}", new SessionIdWrapper(sessionId)));
            try
            {
                LogStep("Assign Medium", "Started", $"session id = {sessionId}, connectionString = {connectionString}");
                await chipService.AssignMediumAsync(sessionId, connectionString, cancellationToken).ConfigureAwait(false);
                LogStep(
                    "Assign Medium",
                    "Completed",
                    $"session id = {sessionId}, connectionString = {connectionString}");
            }
            catch (Exception e)
            {
                logger?.Error($"{nameof(AssignMediumAsync)} failed for sessionId: {sessionId}", e);
                // A failure is still logged as the Completed step, with the message and stack
                // trace in the error field. On success the error field is empty, because
                // exceptionInfo is null.
                LogStep("Assign Medium", "Completed", $"session id = {sessionId}", e.Message + " " + e.StackTrace);
                throw;
            }
            finally
            {
                await this.externalCallbackWrapper.ProcessOutgoingCallbacks(sessionId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Derives a session type and connection options from connectionOption, then connects
        /// through the chip service with the caller's serial number. An unsupported option throws
        /// inside the try, so it is logged and recorded as a failed step like any chip service
        /// error. The rethrown exception reaches the caller.
        /// </summary>
        public async Task ConnectAsync(
            string sessionId,
            string port,
            string serialNumber,
            ConnectionOption connectionOption = ConnectionOption.Maintenance)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(ConnectAsync)}", port));
            using var perfSensor = logger?.CreatePerformanceSensor(nameof(IHIConnectionManager), nameof(ConnectAsync));
            try
            {
                logger?.Debug("Called from client");
                // Maintenance and the fitting recovery's reboot map to a maintenance session, and
                // DetectAndConnect maps to session type One. Any other option is rejected before
                // the chip service is called.
                var sessionType = connectionOption switch
                {
                    ConnectionOption.Maintenance or ConnectionOption.Reboot => SessionType.Maintenance,
                    ConnectionOption.DetectAndConnect => SessionType.One,
                    _ => throw new ArgumentOutOfRangeException(nameof(connectionOption), connectionOption, null)
                };

                // Only Maintenance sets locked entry and high-speed programming mode. For example,
                // Reboot yields SessionType.Maintenance with default ConnectionOptions, and
                // DetectAndConnect yields SessionType.One with default options as well.
                var connectionOptions = connectionOption switch
                {
                    ConnectionOption.Maintenance => new ConnectionOptions { EnterLocked = true, EnterHighSpeedProgrammingMode = true },
                    _ => new ConnectionOptions()
                };
                // A second performance sensor, named for connection timing, scoped to the try
                // block. The outer perfSensor measures the whole call, including the logging.
                using var hiPerformanceSensor = logger?.CreatePerformanceSensor("HalPerformance.Connection", "HalConnectionSensor");

                LogStep("Connect", "Started", $"session Id = {sessionId}, port = {port}, sessionType = {sessionType}, connectionOptions = {connectionOptions}");
                await chipService.ConnectAsync(sessionId, port, serialNumber, sessionType, connectionOptions).ConfigureAwait(false);
                LogStep("Connect", "Completed", $"session Id = {sessionId}, port = {port}");
            }
            catch (Exception e)
            {
                // Recorded as the Completed step with the error text before the general failure
                // log, so the step trace shows the failure for this session and port.
                LogStep("Connect", "Completed", sessionId + " " + port, e.Message + " " + e.StackTrace);

                this.logger?.Error("Failed", e);
                throw;
            }
        }

        /// <summary>
        /// Delegates entirely to the state validation controller. The call logs the session and
        /// port, then the result's success flag and error message, and logs and rethrows any
        /// exception.
        /// </summary>
        public async Task<ValidateHIStateResult> ValidateHIStateAsync(string sessionId, string port, ValidateHIStateArgs args)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(ValidateHIStateAsync)}", port));
            try
            {
                logger?.Debug(() => $"sessionId={sessionId}, port={port}");
                var result = await hiStateValidationController.ValidateHIStateAsync(sessionId, port, args).ConfigureAwait(false);
                // The ?? "" keeps a missing error message from adding anything after the success
                // flag in the log line.
                logger?.Debug(() => $"HI validation successful: {result.Success}.{result.ErrorMessage ?? ""}");
                return result;
            }
            catch (Exception e)
            {
                logger?.Error("Failed", e);
                throw;
            }
        }

        /// <summary>
        /// Reconnects through the same chip service connect call used by ConnectAsync, always with
        /// SessionType.One and an empty serial number. Only the options change: Verify and Restore
        /// set the matching chip-service reconnect type, and Standard and Online use default
        /// options. Any other value throws ArgumentOutOfRangeException inside the try, so it is
        /// logged and rethrown.
        /// </summary>
        public async Task ReconnectAsync(string sessionId, string port, ReconnectType reconnectType)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(ReconnectAsync)}", port));
            using var perfSensor = logger?.CreatePerformanceSensor(nameof(IHIConnectionManager), nameof(ReconnectAsync));
            try
            {
                logger?.Debug(() => $"Called from client. {nameof(ReconnectType)}: {reconnectType}");
                using var hiPerformanceSensor = logger?.CreatePerformanceSensor("HalPerformance.Connection", "HalConnectionSensor");

                var connectionOption = reconnectType switch
                {
                    ReconnectType.Verify => new ConnectionOptions
                    {
                        ReconnectType = ChipService.ReconnectType.Verify
                    },
                    ReconnectType.Restore => new ConnectionOptions
                    {
                        ReconnectType = ChipService.ReconnectType.Restore
                    },
                    // A standard reconnect (the link came back) and an online one (remote instruments)
                    // connect the known port again, as at first.
                    ReconnectType.Standard or ReconnectType.Online => new ConnectionOptions(),
                    _ => throw new ArgumentOutOfRangeException(nameof(reconnectType), reconnectType, null)
                };
                await this.chipService.ConnectAsync(sessionId, port, string.Empty, SessionType.One, connectionOption)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger?.Error("Failed", e);
                throw;
            }
        }

        /// <summary>
        /// Forwards the close for one port of the session; errors are logged and rethrown.
        /// </summary>
        public async Task CloseAsync(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(CloseAsync)}", port));
            try
            {
                logger?.Debug("called from client");
                await this.chipService.CloseAsync(sessionId, port).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger?.Error("Failed", e);
                throw;
            }
        }

        /// <summary>
        /// Converts the disconnect option to flags before the try, so the conversion is neither
        /// logged as a failure nor recorded as a step. The chip service then receives options built
        /// for a Bluetooth connection type with those flags.
        /// </summary>
        public async Task DisconnectAsync(string sessionId, string port,
            DisconnectOption disconnectOption = DisconnectOption.NoReset)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(DisconnectAsync)}", port));
            using var perfSensor = logger?.CreatePerformanceSensor(nameof(IHIConnectionManager), nameof(DisconnectAsync));
            var options = disconnectOption.ToDisconnectOptions();
            try
            {
                logger?.Debug("called from client");
                var disconnectOptions = new DisconnectOptions(ConnectionTypes.Bluetooth) { DisconnectFlags = options };
                LogStep("Disconnect", "Started", $"session Id = {sessionId}, port = {port}, options = {disconnectOptions}");
                await this.chipService.DisconnectAsync(sessionId, port, disconnectOptions).ConfigureAwait(false);
                LogStep("Disconnect", "Completed", $"sessionId = {sessionId}, port = {port}");
            }
            catch (Exception e)
            {
                this.logger?.Error("Failed", e);
                // Recorded as the Completed step carrying the message and stack trace, after the
                // general failure log.
                LogStep("Disconnect", "Completed", sessionId + " " + port, e.Message + " " + e.StackTrace);
                throw;
            }
        }

        #endregion

        #region HiCommunication

        /// <summary>
        /// Sends an identify command, then a controlled-state timeout command, on the same port.
        /// The instrument is reported present when the identify result has at least one parameter,
        /// so an empty parameter list gives InstrumentPresent false rather than an error. The
        /// second command's result is not read, but if it throws, the whole heartbeat fails and the
        /// exception is rethrown after logging.
        /// </summary>
        public async Task<HeartbeatResult> HeartbeatAsync(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(HeartbeatAsync)}", port));
            try
            {
                logger?.Debug("called from client");
                var result = await this.chipService.ExecuteChipCommandAsync(sessionId, port, new IdentifyChipCommand())
                    .ConfigureAwait(false);
                // The returned command is read as an identify command. A different type would
                // throw InvalidCastException, which is logged and rethrown.
                var identifyCommand = (IdentifyChipCommand)result;
                await this.chipService.ExecuteChipCommandAsync(sessionId, port, new ControlledStateTimeoutChipCommand())
                    .ConfigureAwait(false);
                return new HeartbeatResult { InstrumentPresent = identifyCommand.Parameters.Any(), Parameters = identifyCommand.Parameters };
            }
            catch (Exception e)
            {
                this.logger?.Error("Failed", e);
                throw;
            }
        }

        /// <summary>
        /// Returns the RSSI read back from the chip command. int.MinValue serves as the starting
        /// value on the command and as the result when the command is cancelled with
        /// TaskCanceledException, so callers can take int.MinValue to mean no reading. Other
        /// exceptions are logged and rethrown.
        /// </summary>
        public async Task<int> GetRssiAsync(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(GetRssiAsync)}", port));
            try
            {
                logger?.Debug("called from client");
                var rssiCommand = new GetRssiChipCommand { SessionId = sessionId, Port = port, Rssi = int.MinValue };

                // The command object returned by the chip service, not rssiCommand, is the one
                // whose Rssi is read.
                var command = (GetRssiChipCommand)await this.chipService.ExecuteChipCommandAsync(sessionId, port, rssiCommand)
                    .ConfigureAwait(false);
                return command.Rssi;
            }
            catch (TaskCanceledException ex)
            {
                this.logger?.Error("Get RSSI failed, returning RSSI = int.MinValue", ex);
                return int.MinValue;
            }
            catch (Exception e)
            {
                this.logger?.Error("Failed", e);
                throw;
            }
        }

        /// <summary>
        /// Runs one bonding command for the port through the chip service; errors are logged and
        /// rethrown.
        /// </summary>
        public async Task PerformBondingAsync(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(PerformBondingAsync)}", port));
            try
            {
                logger?.Debug("Called from client");

                // Sends the bonding command with the Bond option (the BLE port controller accepts only Bond and UnBond).
                var chipCommand = new UpdateBondingChipCommand
                {
                    BondingOption = BondingOption.Bond
                };

                await this.chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger?.Error("Failed", e);
                throw;
            }
        }

        /// <summary>
        /// Copies the caller's input pairs into a chip command named after the detect command and
        /// runs it on the port. The result's output pairs are then copied back onto the same
        /// detectCommand object, which is returned, so the caller's object is changed in place.
        /// There is no try/catch, so chip service errors and cast failures reach the caller without
        /// being logged here.
        /// </summary>
        public async Task<DetectCommand> ExecuteDetectCommandAsync(string sessionId, string port,
            DetectCommand detectCommand)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(ExecuteDetectCommandAsync)}", port));
            var command = new DetectChipCommand()
            {
                CommandName = detectCommand.Name,
                Input = detectCommand.Input.ToDictionary(x => x.Key, x => x.Value),
            };

            var result = (DetectChipCommand)await chipService.ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
            // ToDictionary builds a new dictionary, so detectCommand.Output does not share an
            // instance with the chip command's Output.
            detectCommand.Output = result.Output.ToDictionary(x => x.Key, x => x.Value);
            return detectCommand;
        }

        /// <summary>
        /// Builds the detect catalog in three steps. First it queries the instrument on the port
        /// for its detect info service version. Next it asks the contract provider for the contract
        /// compatible with that version, and parses the returned document into command definitions.
        /// Finally it maps each command to an OperationInfo with its name and input and output
        /// parameter definitions. Every call repeats the device query.
        /// </summary>
        public async Task<DetectCatalog> GetCompatibleDetectCatalogAsync(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(GetCompatibleDetectCatalogAsync)}", port));
            var version = await GetDetectInfoServiceVersion(sessionId, port).ConfigureAwait(false);

            var hiCommandxml = utlServiceContractProvider
                .GetCompatibleUtlServiceContract(0x02000004u, version).Document;
            var detectCommandsFactory = new HICommandEventFactory(new XDocument(hiCommandxml));
            var operations = detectCommandsFactory.Commands.Select(command =>
                new OperationInfo
                {
                    Name = command.Name,
                    InputParameters = command.InputParameterDefinitions,
                    OutputParameters = command.OutputParameterDefinitions
                }).ToList();

            return new DetectCatalog { Operations = operations };
        }

        /// <summary>
        /// Each call fetches a new catalog from the instrument and wraps it in a new builder;
        /// nothing is cached between calls.
        /// </summary>
        public async Task<IDetectCommandBuilder> CreateDetectCommandBuilderAsync(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(CreateDetectCommandBuilderAsync)}", port));
            var detectProfile = await GetCompatibleDetectCatalogAsync(sessionId, port).ConfigureAwait(false);

            return new DetectCommandBuilder(detectProfile);
        }

        /// <summary>
        /// Not marked async, so the argument checks throw synchronously to the caller rather than
        /// through a faulted task. The bonding client's task is returned directly. Whitespace-only
        /// ids and ports are rejected as ArgumentNullException. A deviceHandle of 0 passes, while
        /// -1 is rejected. The logging scope ends when this method returns, which can be before the
        /// returned task completes.
        /// </summary>
        public Task RemoveBondedStreamingDeviceAsync(string sessionId, string port, int deviceHandle)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(RemoveBondedStreamingDeviceAsync)}", port));
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrWhiteSpace(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            if (deviceHandle < 0)
            {
                throw new ArgumentException("deviceHandle cannot be a negative value");
            }

            logger?.Debug(
                () => $"At {nameof(HIConnectionManagerImplementation)} {nameof(RemoveBondedStreamingDeviceAsync)} is called " +
                      $"for sessionId: {sessionId} at port: {port}");
            return bondingServiceClient.RemoveBondedStreamingDeviceAsync(sessionId, port, deviceHandle);
        }

        /// <summary>
        /// Maps each bonded device reported by the chip service to an info object carrying only its
        /// port. When debug logging is on, the ports are joined into one line. For example, ports A
        /// and B log as "[A], [B]", and an empty result logs an empty string.
        /// </summary>
        public async Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string sessionId)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(GetMediumBondedDevicesAsync)}", new SessionIdWrapper(sessionId)));
            var bondedPorts = (await chipService.GetMediumBondedDevicesAsync(sessionId).ConfigureAwait(false))
                .Select(x => new MediumBondedDeviceInfo { Port = x.Port }).ToArray();

            // The string is built only when debug is enabled, so nothing is allocated for it
            // otherwise.
            if (logger?.IsDebugEnabled == true)
            {
                var tmp = new List<string>();
                bondedPorts.ForEach(device => tmp.Add("[" + device.Port + "]"));
                var str = string.Join(", ", tmp);
                logger.Debug(str);
            }

            return bondedPorts;
        }

        /// <summary>
        /// Converts the chip service's strategy into this interface's enum by member name: the
        /// value's ToString result is parsed with Enum.TryParse. A name that TryParse cannot map
        /// throws InvalidEnumArgumentException.
        /// </summary>
        public BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string sessionId)
        {
            using var scopedContext =
                logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(GetSupportedBleReconnectionStrategy)}", new SessionIdWrapper(sessionId)));

            var strg = chipService.GetSupportedBleReconnectionStrategy(sessionId);
            logger?.Debug(() => $"SupportedBleReconnectionStrategy: {strg}");
            if (Enum.TryParse<BleReconnectionStrategy>(strg.ToString(), out var result))
            {
                return result;
            }

            throw new InvalidEnumArgumentException($"Unknown BleReconnectionStrategy: {strg}");
        }

        /// <summary>
        /// Converts the strategy into the medium service's enum by member name before starting
        /// reconnection on the given ports. If the name cannot be parsed, the call returns without
        /// starting anything and without an error.
        /// </summary>
        public void StartBleReconnection(string sessionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            using var scopedContext =
                logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(StartBleReconnection)}", (string?)null));
            if (Enum.TryParse<MediumService.BleReconnectionStrategy>(bleReconnectionStrategy.ToString(),
                out var result))
            {
                chipService.StartBleReconnection(sessionId, ports, result);
            }
        }

        /// <summary>
        /// Forwards the stop for the given ports directly. The logging scope carries no port
        /// because several may be involved.
        /// </summary>
        public void StopBleReconnection(string sessionId, string[] ports)
        {
            using var scopedContext =
                logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(StopBleReconnection)}", (string?)null));
            chipService.StopBleReconnection(sessionId, ports);
        }

        /// <summary>
        /// Subscribes a bonding callback object for the session and port, reads the bonded
        /// streaming devices, then unsubscribes. Each failure path tries to unsubscribe first and
        /// ignores any error from that attempt, so the original exception is the one rethrown. A
        /// subscribe failure is also logged, with a hint that the instrument may not be paired.
        /// </summary>
        public async Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(GetBondedStreamingDevicesAsync)}", port));
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrWhiteSpace(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            logger?.Debug(
                () => $"At {nameof(HIConnectionManagerImplementation)} {nameof(GetBondedStreamingDevicesAsync)} is called " +
                      $"for sessionId: {sessionId} at port: {port}");
            try
            {
                await bondingServiceClient
                    .SubscribeAsync(sessionId, port, new BondingServiceChipCallbacks(sessionId, port, logger)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                try
                {
                    await this.bondingServiceClient.UnsubscribeAsync(sessionId, port).ConfigureAwait(false);
                }
                catch
                {
                    // nothing to do
                }
                logger?.Error(
                    $"{nameof(GetBondedStreamingDevicesAsync)} failed. Is HI paired? sessionId: {sessionId}, port: {port}", ex);
                throw;
            }

            // Declared outside the try so the fetched devices are still available after the final
            // unsubscribe.
            BondedDeviceInfo[]? bondedDevices = null;
            try
            {
                bondedDevices = await bondingServiceClient.GetBondedStreamingDevicesAsync(sessionId, port).ConfigureAwait(false);
            }
            catch
            {
                try
                {
                    await this.bondingServiceClient.UnsubscribeAsync(sessionId, port).ConfigureAwait(false);
                }
                catch
                {
                    // nothing to do
                }

                throw;
            }

            // On the success path this unsubscribe is not wrapped: if it throws, that exception
            // replaces the fetched result.
            await this.bondingServiceClient.UnsubscribeAsync(sessionId, port).ConfigureAwait(false);
            return bondedDevices;
        }

        /// <summary>
        /// Reads the chip service's connection state for the port and converts it to this
        /// interface's ConnectionState. Errors are logged and rethrown.
        /// </summary>
        public ConnectionState GetConnectionState(string sessionId, string port)
        {
            using var scopedContext = logger?.SetScopedContext(new($"{nameof(IHIConnectionManager)}.{nameof(GetConnectionState)}", port));
            try
            {
                logger?.Debug("Called from client");
                var connectionState = this.chipService.GetConnectionState(sessionId, port);
                return connectionState.Convert();
            }
            catch (Exception e)
            {
                this.logger?.Error("Failed", e);
                throw;
            }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Suppressing finalization pairs with Dispose(true) having done the cleanup.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            // Runs its cleanup only once; later calls return here. With disposing true, it waits
            // up to 2000 ms to take controllerMutex and disposes the semaphore only if it got it,
            // meaning no controller helper held it at that moment. On timeout it logs and leaves
            // the semaphore undisposed.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.controllerMutex.Wait(2000))
                {
                    this.controllerMutex.Dispose();
                }
                else
                {
                    this.logger?.Error(
                        $"Semaphore not disposed because not all tasks using semaphore are completed within the given timeout");
                }
            }

            // Set whether or not the semaphore was disposed. From here on, the controller helpers
            // stop releasing the semaphore.
            this.disposed = true;
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Under the semaphore, fetches or creates the session's detection controller and
        /// increments its use count. The entry stays in controllers until as many
        /// ReleaseControllerAsync calls have run. For example, two overlapping DetectAsync calls on
        /// one session take the count to 2. After the first releases it the count is 1 and the
        /// entry stays; after the second it is 0 and the entry is removed. A later call then
        /// creates a new controller through the factory.
        /// </summary>
        private async Task<IDetectionController> EnterControllerAsync(string sessionId)
        {
            // Assigned inside the try. If the wait or the factory throws, the exception leaves the
            // method before item is read.
            ControllerItem? item;

            try
            {
                await this.controllerMutex.WaitAsync().ConfigureAwait(false);

                if (!this.controllers.TryGetValue(sessionId, out item))
                {
                    item = new ControllerItem(this.detectionControllerFactory.Create(sessionId));
                    this.controllers.Add(sessionId, item);
                }

                item.Enter();
            }
            finally
            {
                // Release is skipped once disposed is set, because Dispose may already have
                // disposed the semaphore, and releasing a disposed SemaphoreSlim throws
                // ObjectDisposedException.
                if (!this.disposed)
                {
                    this.controllerMutex.Release();
                }
            }

            return item.Controller;
        }

        /// <summary>
        /// Decrements the session's use count under the semaphore and removes the entry once the
        /// count reaches zero or below. A session id with no entry does nothing.
        /// </summary>
        private async Task ReleaseControllerAsync(string sessionId)
        {
            try
            {
                await this.controllerMutex.WaitAsync().ConfigureAwait(false);

                if (this.controllers.TryGetValue(sessionId, out var item))
                {
                    if (item.Release() <= 0)
                    {
                        this.controllers.Remove(sessionId);
                    }
                }
            }
            finally
            {
                if (!this.disposed)
                {
                    this.controllerMutex.Release();
                }
            }
        }

        /// <summary>
        /// Sends a version query carrying an empty Version and returns the Version read from the
        /// command that the chip service returns.
        /// </summary>
        private async Task<Version> GetDetectInfoServiceVersion(string sessionId, string port)
        {
            var command = new DetectInfoServiceVersionChipCommand { Version = new Version() };
            var responseCommand = (DetectInfoServiceVersionChipCommand)await this.chipService
                .ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
            return responseCommand.Version;
        }

        /// <summary>
        /// Invokes a client event and logs any exception instead of letting it propagate, so a
        /// failing subscriber cannot break the chip or detection flow that raised the callback.
        /// Because a multicast delegate stops at the first handler that throws, later subscribers
        /// to that event miss that one raise.
        /// </summary>
        private void RaiseEventToClient(Action action, string eventName)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                this.logger?.Error($"An error occurred on client's side when triggering '{eventName}'.", e);
            }
        }

        /// <summary>
        /// exceptionInfo defaults to null, which the interpolation renders as nothing. The text is
        /// passed as a lambda, so the logger decides whether to format it at all.
        /// </summary>
        private void LogStep(string flowName, string step, string parameters, string exceptionInfo = null!)
        {
            this.logger?.Debug(() => $"Flow: {flowName}; Step: {step}; Arguments: {parameters}; Error: {exceptionInfo}");
        }

        #endregion

        #region Private subclasses

        /// <summary>
        /// Pairs a session's detection controller with its use count. Enter and Release are called
        /// only while controllerMutex is held. Release returns the count after decrementing, which
        /// ReleaseControllerAsync tests against zero to decide removal.
        /// </summary>
        private class ControllerItem
        {
            private int counter;

            public ControllerItem(IDetectionController detectionController)
            {
                this.Controller = detectionController;
            }

            internal IDetectionController Controller
            {
                get;
            }

            internal void Enter()
            {
                Interlocked.Increment(ref this.counter);
            }

            internal int Release()
            {
                return Interlocked.Decrement(ref this.counter);
            }
        }

        #endregion
    }
}
