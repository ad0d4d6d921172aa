/*
 * Writes a firmware image to a device on one session and port, and reports status, progress and
 * errors to clients through a shared callback handler. The handler's events come back into this
 * class and are republished as its own public events. The UpdatePackage overload sends a single
 * write command. The DfiPackage overload first validates its input, then connects in a factory
 * session and runs three named actions in order, with an optional delay after the first. It then
 * reads a verification result. During each write, a per-call WriteImageChipCallbacks is subscribed
 * to the chip service so communication errors for that session and port become WriteImageError
 * events; it is unsubscribed in finally.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.Dfi;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.DeviceUpdateManager.WriteImage
{
    /// <summary>
    /// Child class containing write image manager interface methods.
    /// </summary>
    internal class WriteImageManagerImplementation : IWriteImageManager, IDisposable
    {
        /// <summary>
        /// Progress milestones sent to clients. The UpdatePackage path reports only 2 and 100; the
        /// DfiPackage path reports 2, 70, 90, 99 and, on success, 100.
        /// </summary>
        private const int Progress2 = 2;
        private const int Progress70 = 70;
        private const int Progress90 = 90;
        private const int Progress99 = 99;
        private const int Progress100 = 100;
        /// <summary>
        /// Key that must exist in DfiPackage.FlowDelays. Its value is the pause between the image
        /// write and the branding step.
        /// </summary>
        private const string writeImagePostDelayName = "WriteImagePostDelay";

        private readonly SemaphoreSlim controllerMutex = new (1);
        private readonly IChipService chipService;
        private readonly ILogger logger;
        private readonly IWriteImageEventCallbackHandler writeImageEventCallbackHandler;

        /// <summary>
        /// Makes Dispose(bool) run its cleanup once, so the semaphore is disposed and the handlers
        /// are removed only a single time.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Event to notify clients of subscribed events.
        /// </summary>
        public event EventHandler<WriteImageErrorEventArgs>? WriteImageError;

        /// <summary>
        /// Event to notify clients of subscribed events.
        /// </summary>
        public event EventHandler<WriteImageStatusChangedEventArgs>? WriteImageStatusChanged;

        /// <summary>
        /// Event to notify clients of subscribed events.
        /// </summary>
        public event EventHandler<WriteImageProgressChangedEventArgs>? WriteImageProgressChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteImageManagerImplementation"/> class.
        /// </summary>
        /// <param name="chipService">Interface with chip service functionality.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="writeImageEventCallbackHandler">Handler for write image events.</param>
        public WriteImageManagerImplementation(
            IChipService chipService,
            ILogger<WriteImageManagerImplementation> logger,
            IWriteImageEventCallbackHandler writeImageEventCallbackHandler)
        {
            this.chipService = chipService;
            this.logger = logger;

            this.writeImageEventCallbackHandler = writeImageEventCallbackHandler;
            // Each handler event is relayed through an On... method to the matching public event.
            // The handler keeps a reference to this instance until Dispose removes these
            // subscriptions.
            this.writeImageEventCallbackHandler.WriteImageErrorEventHandler += this.OnWriteImageError;
            this.writeImageEventCallbackHandler.WriteImageStatusChangedEventHandler += this.OnWriteImageStatusChanged;
            this.writeImageEventCallbackHandler.WriteImageProgressChangedEventHandler += this.OnWriteImageProgressChanged;
        }

        /// <inheritdoc/>
        public async Task WriteImageAsync(string sessionId, string port, UpdatePackage package)
        {
            // Tags the log entries from this call with the port; the scope is disposed when the
            // method returns.
            using var sc = this.logger?.SetScopedContext(new LoggingScope("IWriteImageManager.WriteImageAsync", port));

            // A new callbacks object is bound to this sessionId and port, so only communication
            // errors for this write are forwarded as WriteImageError.
            var chipCallback = new WriteImageChipCallbacks(this.writeImageEventCallbackHandler, sessionId, port);

            try
            {
                // InProgress and 2% are reported before any chip call, so clients see the start
                // even if the command later fails.
                this.writeImageEventCallbackHandler?.WriteImageStatusChanged(sessionId, port, UpdateStatus.InProgress);
                this.writeImageEventCallbackHandler?.WriteImageProgressChanged(sessionId, port, Progress2);

                var chipCommand = new WriteImageChipCommand()
                {
                    DriverRoute = package.DriverRoute,
                    DriverBytes = package.DriverBytes,
                    ImageBytes = package.FirmwareImage,
                    MagicWord = package.MagicWord,
                    UpdateId = package.UpdateId,
                    Vent = package.Vent,
                };

                // Subscribing before execution lets communication errors raised during the command
                // reach the handler. The finally block unsubscribes this same instance on success
                // and on failure.
                this.chipService.Subscribe(sessionId, chipCallback);

                await this.chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand)
                    .ConfigureAwait(false);

                // Reached only when ExecuteChipCommandAsync completes without throwing.
                this.writeImageEventCallbackHandler?.WriteImageProgressChanged(sessionId, port, Progress100);
                this.writeImageEventCallbackHandler?.WriteImageStatusChanged(sessionId, port, UpdateStatus.Successful);
            }
            catch (Exception ex)
            {
                // Any exception is reported as Failed plus a ServiceCrashed error carrying the
                // exception message, logged, and rethrown with its original stack. Callers
                // therefore get both the events and the exception.
                this.writeImageEventCallbackHandler?.WriteImageStatusChanged(sessionId, port, UpdateStatus.Failed);
                this.writeImageEventCallbackHandler?.WriteImageError(sessionId, port, ErrorId.ServiceCrashed.ToString(), ex.Message);

                this.logger?.Error($"{nameof(this.WriteImageAsync)} failed for sessionId: {sessionId}, port: {port}.", ex, nameof(this.WriteImageAsync));

                throw;
            }
            finally
            {
                this.chipService.Unsubscribe(sessionId, chipCallback);
            }
        }

        /// <inheritdoc/>
        public async Task WriteImageAsync(string sessionId, string port, DfiPackage package)
        {
            using var sc = this.logger?.SetScopedContext(new LoggingScope("IWriteImageManager.WriteImageAsync", port));

            // These checks come before the try block, so invalid input throws without sending
            // InProgress, Failed or error events.
            ArgumentNullException.ThrowIfNull(package);

            // An empty port or session id also raises ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (package.ImageData == null || package.ImageData.Count == 0)
            {
                throw new ArgumentException("ImageData property must have data.", nameof(package));
            }

            if (package.Branding == null || package.Branding.Count == 0)
            {
                throw new ArgumentException("Branding property must have data.", nameof(package));
            }

            // When FlowDelays is null, ?. yields null, so comparing with != true rejects both a
            // null dictionary and a missing key in one test.
            if (package.FlowDelays?.ContainsKey(writeImagePostDelayName) != true)
            {
                throw new ArgumentException("Failed to find WriteImagePostDelay delay name", nameof(package));
            }

            // Each key is checked before its indexer is read, and || stops at the first failing
            // test, so no lookup throws KeyNotFoundException. For the serial number, `as string`
            // gives null for a non-string value, which IsNullOrEmpty then rejects.
            if (package.TargetHiid == null
                || !package.TargetHiid.Properties.ContainsKey("HIID.EIMGenericModelKey.GenericModel")
                || package.TargetHiid.Properties["HIID.EIMGenericModelKey.GenericModel"] is not uint
                || !package.TargetHiid.Properties.ContainsKey("HIID.SerialNumbers.serial_number")
                || string.IsNullOrEmpty(package.TargetHiid.Properties["HIID.SerialNumbers.serial_number"] as string)
                || !package.TargetHiid.Properties.ContainsKey("HIID.EIMProductModelKey.InternalInstrumentModel")
                || package.TargetHiid.Properties["HIID.EIMProductModelKey.InternalInstrumentModel"] is not uint
                || !package.TargetHiid.Properties.ContainsKey("HIID.PlatformVersionInfo.ReleasePackageVersion")
                || package.TargetHiid.Properties["HIID.PlatformVersionInfo.ReleasePackageVersion"] is not Version
                || !package.TargetHiid.Properties.ContainsKey("HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration")
                || package.TargetHiid.Properties["HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration"] is not uint)
            {
                throw new ArgumentException(
                    $@"TargetHiid property must contain required data. The minimal set of properties expected: 
                    GenericModel (uint), 
                    SerialNumber (string), 
                    InternalInstrumentModel (uint),
                    ReleasePackageVersion (Version), 
                    HardwarePlatformConfiguration (uint)", nameof(package));
            }

            // Set only after ConnectAsync completes, so finally disconnects only an established
            // connection. If ConnectAsync throws, this stays false.
            var isConnected = false;
            var chipCallbacks = new WriteImageChipCallbacks(this.writeImageEventCallbackHandler, sessionId, port);

            try
            {
                this.writeImageEventCallbackHandler?.WriteImageStatusChanged(sessionId, port, UpdateStatus.InProgress);
                this.writeImageEventCallbackHandler?.WriteImageProgressChanged(sessionId, port, Progress2);

                var connectionOptions = new ConnectionOptions
                {
                    TargetHiid = package.TargetHiid
                };

                // Opens a DFIMpFactory session that carries TargetHiid in its options. Subscribe
                // follows this call, so errors during the connect surface only as an exception
                // handled by the catch below.
                await this.chipService.ConnectAsync(sessionId, port, string.Empty, SessionType.DFIMpFactory, connectionOptions)
                    .ConfigureAwait(false);

                isConnected = true;

                this.chipService.Subscribe(sessionId, chipCallbacks);

                // Input is a new dictionary holding the same entries as ImageData, so the command
                // does not share the package's dictionary instance.
                DfiActionChipCommand chipCommand = new ()
                {
                    ActionName = "WriteImageDFI",
                    Input = new Dictionary<string, object>(package.ImageData),
                    MinimumRequiredSession = SessionType.DFIMpFactory
                };

                await this.chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand)
                    .ConfigureAwait(false);

                this.writeImageEventCallbackHandler?.WriteImageProgressChanged(sessionId, port, Progress70);

                // A value of 0 or less skips the wait. Otherwise the value goes to Task.Delay as
                // milliseconds; for example, 1500 pauses 1.5 s before branding.
                if (package.FlowDelays[writeImagePostDelayName] > 0)
                {
                    await Task.Delay(package.FlowDelays[writeImagePostDelayName])
                        .ConfigureAwait(false);
                }

                // Branding and verification declare DFIDutFactory as their minimum session, while
                // the write declared DFIMpFactory. All three commands run over the connection
                // opened above.
                DfiActionChipCommand chipCommand2 = new ()
                {
                    ActionName = "SetBrandingAfterDFI",
                    Input = new Dictionary<string, object>(package.Branding),
                    MinimumRequiredSession = SessionType.DFIDutFactory
                };

                await this.chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand2)
                    .ConfigureAwait(false);

                this.writeImageEventCallbackHandler?.WriteImageProgressChanged(sessionId, port, Progress90);

                DfiActionChipCommand finalVerificationChipCommand = new ()
                {
                    ActionName = "ReanalyzePPISignature",
                    Input = new Dictionary<string, object>(),
                    MinimumRequiredSession = SessionType.DFIDutFactory
                };

                // The returned command is cast to ActionChipCommand so that its Output dictionary
                // can be read; the "Success" entry decides the outcome below.
                var result = await this.chipService.ExecuteChipCommandAsync(sessionId, port, finalVerificationChipCommand).ConfigureAwait(false) as ActionChipCommand;

                this.writeImageEventCallbackHandler?.WriteImageProgressChanged(sessionId, port, Progress99);

                // A false result is reported as Failed with FinalVerificationFailed, and the
                // method still returns normally without throwing. Progress stops at 99.
                if ((bool)result.Output["Success"])
                {
                    this.writeImageEventCallbackHandler?.WriteImageProgressChanged(sessionId, port, Progress100);
                    this.writeImageEventCallbackHandler?.WriteImageStatusChanged(sessionId, port, UpdateStatus.Successful);
                }
                else
                {
                    this.writeImageEventCallbackHandler?.WriteImageStatusChanged(sessionId, port, UpdateStatus.Failed);
                    this.writeImageEventCallbackHandler?.WriteImageError(sessionId, port, ErrorId.FinalVerificationFailed.ToString(), "Invalid price point signature.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the connect, the three actions, the delay or the result check
                // end up here. Validation exceptions do not, because they are thrown before the
                // try.
                this.writeImageEventCallbackHandler?.WriteImageStatusChanged(sessionId, port, UpdateStatus.Failed);
                this.writeImageEventCallbackHandler?.WriteImageError(sessionId, port, ErrorId.ServiceCrashed.ToString(), ex.Message);

                this.logger?.Error($"{nameof(this.WriteImageAsync)} failed for sessionId: {sessionId}, port: {port}.", ex, nameof(this.WriteImageAsync));

                throw;
            }
            finally
            {
#pragma warning disable CA1508
                // Disconnects with the debugger connection type, and only when ConnectAsync
                // completed.
                if (isConnected)
                {
                    await this.chipService.DisconnectAsync(sessionId, port, new DisconnectOptions(ConnectionTypes.Debugger))
                        .ConfigureAwait(false);
                }

                // Also runs when the failure happened before Subscribe was reached.
                this.chipService.Unsubscribe(sessionId, chipCallbacks);
#pragma warning restore CA1508
            }
        }

        /// <summary>
        /// Raised by the handler through its external callback wrapper. The same event args object
        /// is republished with this instance as the sender.
        /// </summary>
        private void OnWriteImageError(object? sender, WriteImageErrorEventArgs e)
        {
            this.logger?.Debug(FormattableString.Invariant($"Triggering {nameof(this.OnWriteImageError)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, ErrorId: {e.ErrorId}, InfoMessage: {e.InfoMessage}"));

            this.RaiseEventToClient(() =>
            {
                this.WriteImageError?.Invoke(this, e);
            }, nameof(this.WriteImageError));
        }

        private void OnWriteImageStatusChanged(object? sender, WriteImageStatusChangedEventArgs e)
        {
            this.logger?.Debug(FormattableString.Invariant($"Triggering {nameof(this.OnWriteImageStatusChanged)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Status: {e.Status}"));

            this.RaiseEventToClient(() =>
            {
                this.WriteImageStatusChanged?.Invoke(this, e);
            }, nameof(this.WriteImageStatusChanged));
        }

        private void OnWriteImageProgressChanged(object? sender, WriteImageProgressChangedEventArgs e)
        {
            this.logger?.Debug(FormattableString.Invariant($"Triggering {nameof(this.OnWriteImageProgressChanged)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Progress: {e.Progress}"));

            this.RaiseEventToClient(() =>
            {
                this.WriteImageProgressChanged?.Invoke(this, e);
            }, nameof(this.WriteImageProgressChanged));
        }

        /// <summary>
        /// Exceptions thrown by client subscribers are logged and swallowed, so a subscriber's
        /// failure does not propagate back into the write flow or the handler's dispatch.
        /// </summary>
        private void RaiseEventToClient(Action action, string eventName)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                this.logger?.Error("An error occurred on client's side when triggering '" + eventName + "'.", ex, nameof(this.RaiseEventToClient));
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Performs the managed cleanup and tells the GC that finalization is not needed for
            // this instance.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes instance of launch manager.
        /// </summary>
        /// <param name="disposing">Indicates whether it's called from dispose or finalizer.</param>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            // Removing the three subscriptions stops the shared handler from calling into this
            // instance after it has been disposed.
            if (disposing)
            {
                this.controllerMutex.Dispose();
                this.writeImageEventCallbackHandler.WriteImageProgressChangedEventHandler -= this.OnWriteImageProgressChanged;
                this.writeImageEventCallbackHandler.WriteImageErrorEventHandler -= this.OnWriteImageError;
                this.writeImageEventCallbackHandler.WriteImageStatusChangedEventHandler -= this.OnWriteImageStatusChanged;
            }

            this.disposed = true;
        }
    }
}
