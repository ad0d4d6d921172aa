/*
 * Runs a medium session in its normal state. The constructor wires a communication queue, a chip
 * controller container and a work item executor to the session, so items queued for a port wake
 * the executor for that port. InitializeAsync subscribes to GATT and remote medium errors, then
 * opens or reinitializes the medium; ReleaseAssignedMediumAsync undoes this in reverse, stopping
 * the executor before cleaning controllers and closing the medium last. Port-level calls go
 * through a controller fetched or created per port, and medium failures surface as
 * ChipServiceException with an ErrorId mapped from the medium error.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using IMediumService = Syrora.MpHal.MediumService.IMediumService;

namespace Syrora.MpHal.ChipService
{
    internal class NormalSessionState : INormalSessionState
    {
        private readonly IAuroraChipControllerContainer auroraChipControllerContainer;
        private readonly IMediumService mediumService;
        private readonly IMediumSession mediumSession;
        private readonly Lazy<IHIConfigurationStorage> configurationStorage;
        private readonly IHalDataSerializer commandSerializer;
        /// <summary>
        /// Not readonly because ReleaseAssignedMediumAsync sets it to null once the executor is
        /// closed.
        /// </summary>
        private IWorkItemExecuter workItemExecutor;
        private readonly ILogger logger;

        /// <summary>
        /// This state wraps no inner state, so it always reports null.
        /// </summary>
        public ISessionState InnerSessionState => null;
        /// <summary>
        /// Set in the constructor and cleared to null on release; CleanAsync and
        /// ReleaseAssignedMediumAsync check it for null before use.
        /// </summary>
        public ICommunicationQueue CommunicationQueue { get; internal set; }

        internal NormalSessionState(
            ICommunicationQueueFactory communicationQueueFactory,
            IAuroraChipControllerContainerFactory auroraChipControllerContainerFactory,
            IWorkItemExecutorFactory workItemExecutorFactory,
            IMediumService mediumService,
            IMediumSession mediumSession,
            Lazy<IHIConfigurationStorage> configurationStorage,
            IHalDataSerializer commandSerializer,
            ILoggerProvider loggerProvider)
        {
            // The three factories are used only during construction, so they are checked here but
            // never stored.
            ArgumentNullException.ThrowIfNull(communicationQueueFactory, nameof(communicationQueueFactory));
            ArgumentNullException.ThrowIfNull(auroraChipControllerContainerFactory, nameof(auroraChipControllerContainerFactory));
            ArgumentNullException.ThrowIfNull(workItemExecutorFactory, nameof(workItemExecutorFactory));

            this.mediumService = mediumService ?? throw new ArgumentNullException(nameof(mediumService));
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
            // Configuration storage and serializer are stored without a null check; a missing
            // storage is handled in HasStoredSettingsForInstrument and RestoreSettingsAsync.
            this.configurationStorage = configurationStorage;
            this.commandSerializer = commandSerializer;
            // One queue per session id; it is registered as a publisher on the session, and the
            // same queue is then handed to the controller container and the executor.
            this.CommunicationQueue = communicationQueueFactory.Create(this.mediumSession.SessionId);
            this.mediumSession.AddPublisher(this.CommunicationQueue);
            this.auroraChipControllerContainer = auroraChipControllerContainerFactory.Create(mediumSession, this.CommunicationQueue);
            // Each NewItemsReady event forwards its port to the executor created on the next line,
            // which is how the executor learns that a port has pending items.
            CommunicationQueue.NewItemsReady += CommunicationQueueOnNewItemsReady;
            this.workItemExecutor = workItemExecutorFactory.Create(mediumSession, this.CommunicationQueue, this.auroraChipControllerContainer, loggerProvider);
            // The logger is null when no provider is given; every logging call uses ?., and a
            // using block over a null sensor is allowed in C#.
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        private void CommunicationQueueOnNewItemsReady(object sender, NewItemsReadyEventArgs e)
        {
            // Only the port from the event is used; the queue carried in the event args is
            // ignored.
            workItemExecutor.AddCommunicationQueue(e.Port);
        }

        /// <summary>
        /// Initialize session by opening medium if not in transfer mode
        /// </summary>
        /// <param name="mediumConnectionString">Medium connection string</param>
        /// <param name="mediumKey">Shared medium key</param>
        /// <param name="transitionMode">Mode of transition to the state</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>A task that represents the asynchronous activate operation.</returns>
        public async Task InitializeAsync(string mediumConnectionString, MediumKey mediumKey, SessionTransitionMode transitionMode, CancellationToken cancellationToken)
        {
            // Subscriptions come before the transition-mode switch, so they are in place for both
            // Normal and Transfer, and they remain in place if opening then throws.
            SubscribeGattErrors();
            SubscribeRemoteMediumErrors();

            switch (transitionMode)
            {
                case SessionTransitionMode.Normal:
                    // A null response makes response?.ErrorCondition null, which matches no case,
                    // so a null response or any unlisted condition falls through without an
                    // exception.
                    var response = await this.mediumService.OpenAsync(this.mediumSession.SessionId, mediumConnectionString, this.mediumSession.SessionData.ApplicationId, cancellationToken).ConfigureAwait(false);
                    switch (response?.ErrorCondition)
                    {
                        // Each listed condition becomes a non-recoverable ChipServiceException
                        // (second argument false) carrying the medium's status description.
                        case ErrorCondition.BluetoothNotEnabled:
                            throw new ChipServiceException(ErrorId.BluetoothMediumNotEnabled, false, response.StatusDescription);
                        case ErrorCondition.BluetoothNoPermission:
                            throw new ChipServiceException(ErrorId.BluetoothMediumNoPermission, false, response.StatusDescription);
                        case ErrorCondition.BluetoothMediumDisabled:
                            throw new ChipServiceException(ErrorId.MediumDisabled, false, response.StatusDescription);
                        case ErrorCondition.BluetoothMediumLocationNoPermission:
                            throw new ChipServiceException(ErrorId.MediumLocationNoPermission, false, response.StatusDescription);
                    }

                    break;
                case SessionTransitionMode.Transfer:
                    // Transfer mode reinitializes the medium for this session id instead of
                    // opening it; the cancellation token is not passed on.
                    await this.mediumService.ReinitializeAsync(this.mediumSession.SessionId, mediumConnectionString).ConfigureAwait(false);
                    break;
                default:
                    // Any value outside the two handled modes, such as an integer cast to the
                    // enum, is rejected.
                    throw new ArgumentOutOfRangeException(nameof(transitionMode), transitionMode, null);
            }
        }

        public async Task ReleaseAssignedMediumAsync()
        {
            logger?.Debug($"called.");
            
            // First of all abort any work items waiting in queues, 
            // unsubscribe from communication queue event streams and signal activity monitor to stop.
            await (this.workItemExecutor?.CloseAsync() ?? Task.CompletedTask).ConfigureAwait(false);
            // With the field cleared, a second release finds null and awaits Task.CompletedTask
            // instead of closing again.
            this.workItemExecutor = null;

            // Only after processing of work items has stopped, we can start to disconnect all chips.
            await this.CleanAsync().ConfigureAwait(false);

            // The queue is disposed only after CleanAsync has cleared and closed each controller's
            // port in it; the handler is detached first so no further port notification reaches
            // the cleared executor.
            if (this.CommunicationQueue != null)
            {
                CommunicationQueue.NewItemsReady -= CommunicationQueueOnNewItemsReady;
                this.CommunicationQueue.Dispose();
                this.CommunicationQueue = null;
            }

            // Error subscriptions are removed only after cleanup, so they stay active while
            // controllers are cleaned.
            UnsubscribeRemoteMediumErrors();
            UnsubscribeGattErrors();
            // The medium is closed last, after every controller has been cleaned and the queue
            // disposed.
            await this.mediumService.CloseAsync(this.mediumSession.SessionId).ConfigureAwait(false);
        }

        public async Task CleanAsync()
        {
            logger?.Debug($"called.");
            // Does nothing once release has cleared the queue. For each controller it clears
            // pending items for the port, cleans the controller, then closes the port in the
            // queue.
            if (this.CommunicationQueue != null)
            {
                foreach (var controller in auroraChipControllerContainer)
                {
                    this.CommunicationQueue.ClearQueue(controller.Port);
                    // The filter marking GATT disconnects as expected lasts only until the using
                    // block exits, even if cleaning throws, so it covers exactly this controller's
                    // cleanup.
                    using (mediumSession.ApplyCommunicationErrorFilter(controller.Port, CommunicationErrorFilters.GattDisconnectsExpected))
                    {
                        await auroraChipControllerContainer.CleanAsync(controller.Port).ConfigureAwait(false);
                    }
                    CommunicationQueue.Close(controller.Port);
                }
            }
        }

        public Task ConnectAsync(string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions)
        {
            // Port operations go through GetOrCreate, so calling them for a port without a
            // controller creates one rather than failing.
            return this.GetAuroraChipController(port).ConnectAsync(serialNumber, sessionType, connectOptions);
        }

        public Task DisconnectAsync(string port, DisconnectOptions disconnectOptions)
        {
            return this.GetAuroraChipController(port).DisconnectAsync(disconnectOptions);
        }

        public Task CloseAsync(string port)
        {
            return this.GetAuroraChipController(port).CloseAsync();
        }

        public ConnectionState GetConnectionState(string port)
        {
            // Like the other port operations, querying an unknown port creates a controller for
            // it.
            return this.GetAuroraChipController(port).GetConnectionState();
        }

        public async Task<MediumParameters> RetrieveMediumParameterAsync()
        {
            try
            {
                // Properties are requested with an empty name list, and only five known keys are
                // read from the result.
                var properties = await this.mediumService.GetMediumPropertiesAsync(this.mediumSession.SessionId, Array.Empty<string>()).ConfigureAwait(false);

                // Defaults for absent keys: both timeout and max connections stay null, the delay
                // is 0, wireless support false and programming medium type null.
                uint? detectionTimeout = null;
                int? maxConnectionsWhileDetecting = null;
                var advertisementProcessDelay = 0u;
                var supportsWireless = false;
                string programmingMediumType = null;

                // The same out variable is reused for each lookup; each found value is converted
                // to the type of its field.
                if (properties.TryGetValue("DetectionTimeout", out var property))
                {
                    detectionTimeout = property.ValueTyped<uint>();
                }

                if (properties.TryGetValue("MaxConnectionsWhileDetecting", out property))
                {
                    maxConnectionsWhileDetecting = property.ValueTyped<int>();
                }

                if (properties.TryGetValue("AdvertisementProcessDelay", out property))
                {
                    advertisementProcessDelay = property.ValueTyped<uint>();
                }

                if (properties.TryGetValue("SupportsWireless", out property))
                {
                    supportsWireless = property.ValueTyped<bool>();
                }

                if (properties.TryGetValue("ProgrammingMediumType", out property))
                {
                    programmingMediumType = property.ValueTyped<string>();
                }

                return new MediumParameters
                {
                    AdvertisementProcessDelay = advertisementProcessDelay,
                    DetectionTimeout = detectionTimeout,
                    SupportsWireless = supportsWireless,
                    MaxConnectionsWhileDetecting = maxConnectionsWhileDetecting,
                    ProgrammingMediumType = programmingMediumType
                };
            }
            catch (MediumException me)
            {
                // Only MediumException is translated: BondRemoved becomes
                // CommunicationErrorInvalidBonding and every other id CommunicationError, keeping
                // the recoverable flag, message and inner exception.
                var communicationErrorId = MapMediumError(me);
                throw new ChipServiceException(communicationErrorId, me.Recoverable, me.Message, me);
            }
        }

        public Task RemoveDetectedInstrumentAsync(string port)
        {
            // Updates the session's instrument list synchronously and returns an already-completed
            // task.
            this.mediumSession.RemoveInstrument(port);
            return Task.CompletedTask;
        }

        public Task AddOrUpdateDetectedInstrumentAsync(string port, InstrumentDetails instrument)
        {
            // Adds or replaces the instrument for the port synchronously; the returned task is
            // already completed.
            this.mediumSession.AddOrUpdateInstrument(port, instrument);
            return Task.CompletedTask;
        }

        public async Task StartPortScanningAsync(IPortScanningCallback callback, PortScanMode scanMode, ScanningType scanningType, CancellationToken cancellationToken,
            string[] knownBlePorts = null)
        {
            try
            {
                // The null check sits inside the try, but ArgumentNullException is not a
                // MediumException, so it passes through unmapped.
                ArgumentNullException.ThrowIfNull(callback, nameof(callback));
                
                // Scanning can start on a closed medium: it is opened here with the connection
                // string stored in the session data and -1 in place of an application id.
                var isMediumOpen = await this.mediumService.IsOpenAsync(this.mediumSession.SessionId).ConfigureAwait(false);
                if (!isMediumOpen)
                {
                    using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", "NormalSessionState.StartPortScanningAsync mediumService.OpenAsync"))
                    {
                        var response = await this.mediumService.OpenAsync(this.mediumSession.SessionId, this.mediumSession.SessionData.MediumConnectionString, -1, cancellationToken).ConfigureAwait(false);
                        // Unlike InitializeAsync, a null response or a ConnectionError status
                        // always fails here; the location-permission condition is not listed, so
                        // it ends as CommunicationError.
                        if (response == null || response.Status == MediumConnectionResponseStatus.ConnectionError)
                        {
                            switch (response?.ErrorCondition)
                            {
                                case ErrorCondition.BluetoothNotEnabled:
                                    throw new ChipServiceException(ErrorId.BluetoothMediumNotEnabled, false, response.StatusDescription);
                                case ErrorCondition.BluetoothNoPermission:
                                    throw new ChipServiceException(ErrorId.BluetoothMediumNoPermission, false, response.StatusDescription);
                                case ErrorCondition.BluetoothMediumDisabled:
                                    throw new ChipServiceException(ErrorId.MediumDisabled, false, response.StatusDescription);
                            }

                            // A null response skips the switch through response?.ErrorCondition
                            // and gets a fixed message; otherwise the medium's status description
                            // is used.
                            throw new ChipServiceException(ErrorId.CommunicationError, false, response == null ? "Medium can't be opened" : response.StatusDescription);
                        }
                    }
                }

                InstrumentScanMode mode;
                switch (scanMode)
                {
                    case PortScanMode.ScanForPorts:
                    case PortScanMode.ScanForNewPorts:
                        // ScanForNewPorts maps to ScanForNewInstruments and ScanForPorts to
                        // ScanForAllInstrument.
                        mode = scanMode == PortScanMode.ScanForNewPorts ? InstrumentScanMode.ScanForNewInstruments : InstrumentScanMode.ScanForAllInstrument;
                        using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", "NormalSessionState.StartPortScanningAsync mediumService.StartPortScanningAsync"))
                        {
                            // The HAL callback is wrapped so the medium service can call it
                            // through its own callback interface.
                            await this.mediumService.StartPortScanningAsync(this.mediumSession.SessionId, new PortScanningCallbackAdapter(callback), mode, cancellationToken, knownBlePorts).ConfigureAwait(false);
                        }
                        break;
                    case PortScanMode.DetectStoredPorts:
                        // No scan is done here: each existing controller whose chip channel
                        // reports connected is reported to the callback, and isMediumOpen is
                        // reused to hold each channel's state.
                        foreach (var controller in auroraChipControllerContainer)
                        {
                            isMediumOpen = await controller.ChipChannel.IsConnectedAsync().ConfigureAwait(false);
                            if (isMediumOpen)
                            {
                                await callback.PortDetected(controller.Port).ConfigureAwait(false);
                            }
                        }
                        break;
                    default:
                        // Any other scan mode is rejected before the medium service is called.
                        throw new ArgumentOutOfRangeException(nameof(scanMode), "Unsupported port scan mode");
                }
            }
            catch (MediumException me) when (me.CommunicationErrorId == MediumService.ErrorId.OperationCancelled)
            {
                // Filters are tried in order: cancellation and detection-timeout medium errors are
                // rethrown unchanged, so callers see the original MediumException.
                throw;
            }
            catch (MediumException me) when (me.CommunicationErrorId == MediumService.ErrorId.DetectionTimeout)
            {
                throw;
            }
            catch (MediumException me)
            {
                // Any other MediumException is converted to ChipServiceException with the mapped
                // ErrorId.
                var communicationErrorId = MapMediumError(me);
                throw new ChipServiceException(communicationErrorId, me.Recoverable, me.Message, me);
            }
        }

        public async Task StopPortScanningAsync()
        {
            try
            {
                await this.mediumService.StopPortScanningAsync(this.mediumSession.SessionId).ConfigureAwait(false);
            }
            catch (MediumException me)
            {
                // As in the other medium calls, only MediumException is converted; other
                // exceptions pass through.
                var communicationErrorId = MapMediumError(me);
                throw new ChipServiceException(communicationErrorId, me.Recoverable, me.Message, me);
            }
        }

        /// <summary>
        ///     This class is used to adapt the HAL <see cref="IPortScanningCallback" /> to the
        ///     Medium <see cref="IPortEnumerationCallback" />.
        /// </summary>
        private class PortScanningCallbackAdapter : IPortEnumerationCallback
        {
            private readonly IPortScanningCallback portScanningCallback;

            public PortScanningCallbackAdapter(IPortScanningCallback portScanningCallback)
            {
                this.portScanningCallback = portScanningCallback;
            }

            public Task PortDetected(string port, string gapDeviceName = null)
            {
                // The GAP device name supplied by the medium is dropped; the HAL callback receives
                // only the port.
                return this.portScanningCallback.PortDetected(port);
            }

            public Task WaitForDetectionCompletion()
            {
                // The completion wait is passed through unchanged.
                return portScanningCallback.WaitForDetectionCompletion();
            }
        }

        public Task<ChipCommand[]> ExecuteChipCommandsAsync(string port, params ChipCommand[] chipCommands)
        {
            // The whole batch must share one mode. Enumerable.All is true for an empty sequence,
            // so zero commands go to Control mode.
            if (chipCommands.All(command => command.IsControlCommand))
            {
                return this.ExecuteChipCommandsAsync(port, CommandMode.Control, chipCommands);
            }

            // Reached only when at least one command is not a control command; every command must
            // then be interactive.
            if (chipCommands.All(command => command.IsInteractiveCommand))
            {
                return this.ExecuteChipCommandsAsync(port, CommandMode.Interactive, chipCommands);
            }

            // NoTransport requires that no command has either flag set.
            if (chipCommands.All(command => !command.IsControlCommand && !command.IsInteractiveCommand))
            {
                return this.ExecuteChipCommandsAsync(port, CommandMode.NoTransport, chipCommands);
            }

            // Example: one control and one interactive command match none of the three checks and
            // throw, listing each command's name and control flag.
            throw new InvalidOperationException(
                $"Mixture of Control and Non-control Chip Commands is not allowed. Chip Commands: {string.Join("; ", chipCommands.Select(command => $"Name: {command.Name}, IsControlCommand:{command.IsControlCommand}"))}.");
        }

        public async Task<ChipCommand> ExecuteChipCommandAsync(string port, ChipCommand chipCommand)
        {
            // The using declaration keeps the sensor alive until the method returns, so it times
            // the whole command execution.
            using var performanceSensor = logger?.CreatePerformanceSensor("HardwareAbstractionDetection",$"{nameof(NormalSessionState)}.{nameof(ExecuteChipCommandAsync)} executing command: {chipCommand?.Name}");
            
            // The mode comes from this single command's own flags, with Control taking priority
            // over Interactive as in the batch checks.
            var commandMode = ResolveCommandMode(chipCommand);
            var commands = await this.ExecuteChipCommandsAsync(port, commandMode, chipCommand).ConfigureAwait(false);
            // Single throws unless the controller returns exactly one command.
            return commands.Single();
        }

        public Task FlushDeviceDataAsync(string port, HIConfigurationPersistanceOption persistenceOption)
        {
            // Completes at once without using the port or the persistence option.
            return Task.FromResult(true);
        }

        public bool HasStoredSettingsForInstrument(InstrumentDetails instrumentDetails, bool discardRuntimeMemoryMapVersionCheck = false)
        {
            // No storage, from a null Lazy or a null value, means no stored settings; reading
            // Value creates the storage on first access.
            if (this.configurationStorage?.Value == null)
            {
                return false;
            }

            var configurationRecord = this.GetHIConfigurationRecord(instrumentDetails, discardRuntimeMemoryMapVersionCheck);

            // True only when a record exists and the version check is discarded, or the stored
            // version parses and matches the instrument's.
            return configurationRecord.Item1;
        }

        public async Task RestoreSettingsAsync(string port)
        {
            if (this.configurationStorage?.Value == null)
            {
                throw new InvalidOperationException($"No storage configured for context {this.GetType().Name}");
            }

            // The instrument must already be in the session's detected instruments for this port.
            if (!this.mediumSession.SessionData.DetectedInstruments.TryGetValue(port, out var instrumentDetails))
            {
                throw new ArgumentException(FormattableString.Invariant($"No instrument detected on port {port}"), nameof(port));
            }

            // The version check is always applied here, so a record with an unparsable or
            // different runtime memory map version is refused.
            var configurationRecord = this.GetHIConfigurationRecord(instrumentDetails);
            if (!configurationRecord.Item1)
            {
                throw new ArgumentException(FormattableString.Invariant($"No stored setting found for instrument detected on port {port}"), nameof(port));
            }

            var configuration = configurationRecord.Item2;
            // The payload must hold exactly one chip command argument, since Single throws
            // otherwise, and its value is cast to HIConfigurationChipCommand.
            var halFunctionPackage = this.commandSerializer.Deserialize<HalFunctionPackage>(configuration.ConfigurationPayload);
            var configurationCommand = (HIConfigurationChipCommand)halFunctionPackage.Arguments.OfType<ChipCommandFunctionArgument>().Select(c => c.Value).Single();

            // If all four info parts are null after deserialization, the payload is read again
            // with DeserializeOld to fill the same command.
            if (configurationCommand.ChipEffectInfo == null && configurationCommand.DetectInfo == null && configurationCommand.FittingSystemDataInfo == null && configurationCommand.HiidData == null)
            {
                HIConfigurationChipCommandDeserializer.DeserializeOld(configuration.ConfigurationPayload, configurationCommand, this.commandSerializer);
            }

            // Restoring always loads into runtime memory only, replacing whatever persistence
            // option was stored.
            configurationCommand.PersistanceOption = HIConfigurationPersistanceOption.LoadToRuntimeMemoryOnly;
            await this.ExecuteChipCommandAsync(port, configurationCommand).ConfigureAwait(false);
            // The record is removed only after the command has run; if execution throws, the
            // stored configuration remains.
            this.configurationStorage.Value.TryRemoveConfiguration(instrumentDetails.GetSerialNumber());
        }

        public async Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync()
        {
            var supportedMediumsWithBondedDevice = await this.mediumService.GetMediumBondedDevicesAsync(this.mediumSession.SessionId).ConfigureAwait(false);
            return supportedMediumsWithBondedDevice;
        }

        private IAuroraChipController GetAuroraChipController(string port)
        {
            // GetOrCreate creates a controller for an unknown port; a null result becomes an
            // exception, so callers never receive null.
            var controller = this.auroraChipControllerContainer.GetOrCreate(port);
            if (controller == null)
            {
                throw new InvalidOperationException(FormattableString.Invariant($"Cannot retrieve an instance of {nameof(IAuroraChipController)}"));
            }

            return controller;
        }

        private Task<ChipCommand[]> ExecuteChipCommandsAsync(string port, CommandMode commandMode, params ChipCommand[] chipCommands)
        {
            var controller = this.GetAuroraChipController(port);
            // All command execution goes through this overload, which passes the already chosen
            // mode to the port's controller.
            return controller.ExecuteChipCommandsAsync(commandMode, chipCommands);
        }

        /// <summary>
        ///     Get the stored HIConfigurationRecord for the specified instrument details.
        /// </summary>
        /// <param name="instrumentDetails">Instrument details</param>
        /// <param name="discardRuntimeMemoryMapVersionCheck">If set to true, discard runtime memory map version check if it differs</param>
        /// <returns>A tuple with item1to indicate if a stored configuration was found along with item2 containing the found configuration</returns>
        private Tuple<bool, HIConfigurationRecord> GetHIConfigurationRecord(InstrumentDetails instrumentDetails, bool discardRuntimeMemoryMapVersionCheck = false)
        {
            // Records are keyed by the instrument's serial number; no record gives (false, null).
            if (!this.configurationStorage.Value.TryGetConfiguration(instrumentDetails.GetSerialNumber(), out var configuration))
            {
                return new Tuple<bool, HIConfigurationRecord>(false, null);
            }

            if (discardRuntimeMemoryMapVersionCheck)
            {
                // With the check discarded, any stored record counts as found, whatever its
                // version.
                return new Tuple<bool, HIConfigurationRecord>(true, configuration);
            }

            // An unparsable stored version yields false but still returns the record.
            if (!Version.TryParse(configuration.RuntimeMemoryMapVersion, out var storedRuntimeMemoryMapVersion))
            {
                // There is a configuration, but the runtime memory map version is invalid.
                return new Tuple<bool, HIConfigurationRecord>(false, configuration);
            }

            // There is a configuration, the record is valid and the required version matches the stored version.
            return new Tuple<bool, HIConfigurationRecord>(storedRuntimeMemoryMapVersion == instrumentDetails.GetRuntimeMemoryMapVersion(), configuration);
        }

        private static CommandMode ResolveCommandMode(ChipCommand chipCommand)
        {
            // Control is checked before Interactive, so a command with both flags runs in Control
            // mode.
            if (chipCommand.IsControlCommand)
            {
                return CommandMode.Control;
            }

            if (chipCommand.IsInteractiveCommand)
            {
                return CommandMode.Interactive;
            }

            return CommandMode.NoTransport;
        }
        
        private void SubscribeGattErrors()
        {
            this.logger?.Debug("Subscribe Gatt errors");
            this.mediumSession.AddGattMediumPublisher(this.mediumService.Gatt);
            // Removing the handler before adding it leaves a single subscription even when
            // InitializeAsync runs more than once on this instance.
            this.mediumSession.GattConnectionError -= this.OnGattError;
            this.mediumSession.GattConnectionError += this.OnGattError;
        }

        private void UnsubscribeGattErrors()
        {
            this.logger?.Debug("Unsubscribe Gatt errors");
            // The same Gatt publisher added at subscribe time is removed here before the handler
            // is detached.
            this.mediumSession.RemoveGattMediumPublisher(this.mediumService.Gatt);
            this.mediumSession.GattConnectionError -= this.OnGattError;
        }

        private void OnGattError(object sender, GattConnectionErrorEventArgs eventArgs)
        {
            // Uses GetOrCreate, so an error for a port with no controller creates one before
            // handing over the error.
            var iac = this.GetAuroraChipController(eventArgs.Port);
            // The event data is wrapped in a non-recoverable AttMediumException; the result of the
            // controller's resolve attempt is not used.
            var attMediumException = new AttMediumException(eventArgs.ErrorId, eventArgs.GattStatusCode, eventArgs.GattErrorDescription, eventArgs.Context, false, "An error occurred in bluetooth communication");
            iac.TryResolveGattError(attMediumException);
        }

        private void SubscribeRemoteMediumErrors()
        {
            this.logger?.Debug("Subscribe remote medium errors");
            // Only the publisher is registered; this class attaches no handler for remote medium
            // errors.
            this.mediumSession.AddRemoteMediumPublisher(this.mediumService.RemoteMedium);
        }

        private void UnsubscribeRemoteMediumErrors()
        {
            this.logger?.Debug("Unsubscribe remote medium errors");
            this.mediumSession.RemoveRemoteMediumPublisher(this.mediumService.RemoteMedium);
        }

        private ErrorId MapMediumError(MediumException me)
        {
            var meErrorId = me.CommunicationErrorId;
            
            // BondRemoved is the only medium error with its own ErrorId; all others become
            // CommunicationError.
            if (meErrorId == MediumService.ErrorId.BondRemoved)
            {
                return ErrorId.CommunicationErrorInvalidBonding;
            }
            
            return ErrorId.CommunicationError;
        }

        public MediumService.BleReconnectionStrategy GetSupportedBleReconnectionStrategy()
        {
            // BLE reconnection calls pass straight to the medium service with this session's id.
            return mediumService.GetSupportedBleReconnectionStrategy(this.mediumSession.SessionId);
        }

        public void StartBleReconnection(string[] ports, MediumService.BleReconnectionStrategy bleReconnectionStrategy)
        {
            // Starts reconnection for the given ports with the given strategy on this session.
            mediumService.StartBleReconnection(this.mediumSession.SessionId, ports, bleReconnectionStrategy);
        }

        public void StopBleReconnection(string[] ports)
        {
            // Stops reconnection for the given ports on this session.
            mediumService.StopBleReconnection(mediumSession.SessionId, ports);
        }
    }
}
