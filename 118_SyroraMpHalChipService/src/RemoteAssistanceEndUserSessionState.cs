/*
 * Runs a session in remote-assistance end-user mode by wrapping a ready normal session state.
 * InitializeAsync first initializes that inner state. It then builds an end-user transport and
 * hooks its control events, and creates the application layer and chip callbacks on one shared
 * channel selector. It opens the control channels before attaching the package handler and opening
 * the rest. ReleaseAssignedMediumAsync undoes these steps and may release the inner state too.
 * Discovery, connection, chip operation, settings recovery, bonding and BLE members all throw.
 * Packages are dispatched per package by RemoteAssistanceEndUserTransport to an executer chosen by
 * the selector.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Session state for handling state flow for remote assistance in end user mode.
    /// </summary>
    internal class RemoteAssistanceEndUserSessionState : ISessionState, IInstrumentDiscovery, IInstrumentTransitions, IInstrumentOperations, IInstrumentSettingsRecovery, IBondedDevices, IBleReconnectionStrategy, INestedSessionState, IDisposable
    {
        private readonly IRemoteAssistanceTransportFactory remoteAssistanceTransportFactory;
        private readonly IRemoteAssistanceEndUserTransportFactory endUserTransportFactory;
        private readonly IEndUserChipCallbacksFactory chipCallbacksFactory;
        private readonly IMediumSession mediumSession;
        private readonly ILogger logger;

        /// <summary>
        /// InitializeAsync sets these four. ReleaseAssignedMediumAsync clears all of them except
        /// remoteAssistanceId, and it needs the others non-null to run.
        /// </summary>
        private IChipCallbacks endUserChipCallbacks;
        private string remoteAssistanceId;
        private IRemoteAssistanceTransport transport;
        private IRemoteAssistanceEndUserTransport endUserTransport;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteAssistanceEndUserSessionState"/> class.
        /// </summary>
        /// <param name="remoteAssistanceTransportFactory">Remote assistance transport factory instance.</param>
        /// <param name="endUserTransportFactory">Remote assistance transport end user factory instance.</param>
        /// <param name="chipCallbacksFactory">End user chip callbacks factory instance.</param>
        /// <param name="mediumSession">Session for the connected medium.</param>
        /// <param name="normalSessionState">Initialized instance of normal session state.</param>
        /// <param name="loggerProvider">Logger provider instance.</param>
        internal RemoteAssistanceEndUserSessionState(
            IRemoteAssistanceTransportFactory remoteAssistanceTransportFactory,
            IRemoteAssistanceEndUserTransportFactory endUserTransportFactory,
            IEndUserChipCallbacksFactory chipCallbacksFactory,
            IMediumSession mediumSession,
            ISessionState normalSessionState,
            ILoggerProvider loggerProvider = null)
        {
            // The inner state is checked first, so a null normal state is reported ahead of any
            // null factory.
            this.InnerSessionState = normalSessionState ?? throw new ArgumentNullException(nameof(normalSessionState));
            this.remoteAssistanceTransportFactory = remoteAssistanceTransportFactory ?? throw new ArgumentNullException(nameof(remoteAssistanceTransportFactory));
            this.endUserTransportFactory = endUserTransportFactory ?? throw new ArgumentNullException(nameof(endUserTransportFactory));
            this.chipCallbacksFactory = chipCallbacksFactory ?? throw new ArgumentNullException(nameof(chipCallbacksFactory));
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
            // The logger is optional. Its only use is through ?., so a null provider simply
            // disables logging.
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        }

        /// <inheritdoc/>
        public async Task InitializeAsync(
            string mediumConnectionString, MediumKey mediumKey, SessionTransitionMode transitionMode, CancellationToken cancellationToken)
        {
            // lock parameters
            this.remoteAssistanceId = mediumKey.RemoteAssistanceId;

            // always start in NormalSessionState
            await this.InnerSessionState.InitializeAsync(mediumConnectionString, mediumKey, transitionMode, cancellationToken).ConfigureAwait(false);

            // create transport layer
            this.transport = this.remoteAssistanceTransportFactory.Create(this.remoteAssistanceId, ParticipantMode.EndUser);
            // The control handler is attached before any channel is opened.
            this.transport.ReceiveControlAsync += this.ReceiveControlAsync;

            // One selector instance is shared by the end-user transport and the chip callbacks, so
            // both work on the same set of channel ids.
            var channels = new ChannelSelector(RemoteAssistanceParameters.ChannelIds);

            // create application layer
            this.endUserTransport = this.endUserTransportFactory.Create(this.mediumSession, this.InnerSessionState, this.transport, channels);

            // callbacks from medium session
            this.endUserChipCallbacks = this.chipCallbacksFactory.Create(this.transport, channels);
            // From here on the medium session reports chip events to these callbacks, until
            // ReleaseAssignedMediumAsync unsubscribes them.
            this.mediumSession.Subscribe(this.endUserChipCallbacks);

            // open channels
            await this.transport.OpenControlChannelsAsync().ConfigureAwait(false);

            // handle incoming receive packages in end user transport
            this.transport.ReceivePackageAsync += this.endUserTransport.ReceivePackageAsync;

            // The package handler was attached just before this call, so it is already in place
            // when the remaining channels open.
            await this.transport.OpenChannelsAsync().ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public void AbortInitialize()
        {
        }

        /// <inheritdoc/>
        public async Task ReleaseAssignedMediumAsync()
        {
            // The parameterless form always releases the inner state as well.
            await ReleaseAssignedMediumAsync(true).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task ReleaseAssignedMediumAsync(bool releaseNestedState)
        {
            // remoteAssistanceId is the first value InitializeAsync sets, so null here means
            // InitializeAsync was never called.
            if (this.remoteAssistanceId == null)
            {
                throw new InvalidOperationException($"The {nameof(this.remoteAssistanceId)} must be set before. Call {nameof(this.InitializeAsync)} first.");
            }

            // The package handler and chip callbacks are detached before the channels close. From
            // this point no package or chip event is routed to the end-user layer.
            this.transport.ReceivePackageAsync -= this.endUserTransport.ReceivePackageAsync;

            this.mediumSession.Unsubscribe(this.endUserChipCallbacks);
            this.endUserChipCallbacks = null;

            await this.transport.CloseChannelsAsync().ConfigureAwait(false);

            if (releaseNestedState)
            {
                // The inner state is released only when releaseNestedState is true. With false it
                // is left as it is.
                await this.InnerSessionState.ReleaseAssignedMediumAsync().ConfigureAwait(false);
            }

            // The transport is disposed only if it implements IDisposable. The fields are then
            // cleared, so a later Dispose finds no transport to dispose.
            if (this.transport is IDisposable disposable)
            {
                disposable.Dispose();
            }

            this.transport = null;
            this.endUserTransport = null;
        }

        /// <inheritdoc/>
        public ISessionState InnerSessionState { get; }

        /// <inheritdoc/>
        Task<MediumParameters> IInstrumentDiscovery.RetrieveMediumParameterAsync()
        {
            // From here through StopBleReconnection every member throws InvalidOperationException
            // in end-user mode. The explicit interface members are reachable only through their
            // interfaces. GetConnectionState, GetMediumBondedDevicesAsync and the BLE methods are
            // public but throw the same way.
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        bool IInstrumentSettingsRecovery.HasStoredSettingsForInstrument(InstrumentDetails instrumentDetails, bool discardRuntimeMemoryMapVersionCheck)
        {
            throw new InvalidOperationException("The method HasStoredSettingsForInstrument is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentSettingsRecovery.RestoreSettingsAsync(string port)
        {
            throw new InvalidOperationException("The method RestoreSettingsAsync is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentDiscovery.RemoveDetectedInstrumentAsync(string port)
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentDiscovery.AddOrUpdateDetectedInstrumentAsync(string port, InstrumentDetails instrument)
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentDiscovery.StartPortScanningAsync(
            IPortScanningCallback callback,
            PortScanMode scanMode,
            ScanningType scanningType,
            CancellationToken cancellationToken,
            string[] knownBlePorts)
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentDiscovery.StopPortScanningAsync()
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentTransitions.ConnectAsync(string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions)
        {
            throw new InvalidOperationException("The method ConnectAsync is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentTransitions.DisconnectAsync(string port, DisconnectOptions disconnectOptions)
        {
            throw new InvalidOperationException("The method DisconnectAsync is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentTransitions.CloseAsync(string port)
        {
            throw new InvalidOperationException("The method CloseAsync is not available in the end user mode.");
        }

        /// <inheritdoc/>
        public ConnectionState GetConnectionState(string port)
        {
            throw new InvalidOperationException("The method GetConnectionState is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task<ChipCommand[]> IInstrumentOperations.ExecuteChipCommandsAsync(string port, params ChipCommand[] chipCommands)
        {
            throw new InvalidOperationException("The method ExecuteChipCommandsAsync is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task<ChipCommand> IInstrumentOperations.ExecuteChipCommandAsync(string port, ChipCommand chipCommand)
        {
            throw new InvalidOperationException("The method ExecuteChipCommandAsync is not available in the end user mode.");
        }

        /// <inheritdoc/>
        Task IInstrumentOperations.FlushDeviceDataAsync(string port, ChipCommands.HIConfigurationPersistanceOption persistenceOption)
        {
            throw new InvalidOperationException("The method FlushDeviceDataAsync is not available in the end user mode.");
        }

        /// <inheritdoc/>
        public Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync()
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        public BleReconnectionStrategy GetSupportedBleReconnectionStrategy()
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        public void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <inheritdoc/>
        public void StopBleReconnection(string[] ports)
        {
            throw new InvalidOperationException("The method is not available in the end user mode.");
        }

        /// <summary>
        /// Handles control messages from the transport. Only a ReInitialize request, and only with
        /// an inner state implementing INormalSessionState, runs CleanAsync. That task is returned
        /// so the raiser can await it, and every other message completes at once.
        /// </summary>
        private Task ReceiveControlAsync(object sender, ReceiveControlAsyncEventArgs e)
        {
            if (e.ReInitialize && this.InnerSessionState is INormalSessionState sessionState)
            {
                return sessionState.CleanAsync();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Only the disposing path does any work. It disposes the transport if
        /// ReleaseAssignedMediumAsync has not already cleared it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.logger?.Debug("Disposing RemoteAssistanceEndUserSessionState");

                if (this.transport is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Remote assistance end user interface for MP HAL with additional remote assistance functionality.
    /// </summary>
    internal class RemoteAssistanceEndUserTransport : IRemoteAssistanceEndUserTransport
    {
        private readonly RemoteAssistance.IHIConfigurationStorage storage;
        private readonly ILogger logger;
        private readonly RemoteAssistance.IFunctionExecuterSelector<IRemoteAssistanceEndUserTransport> selector;
        private readonly IMediumSession mediumSession;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteAssistanceEndUserTransport"/> class.
        /// </summary>
        /// <param name="storage">Hi configuration storage instance.</param>
        /// <param name="selector">Function executer selector instance.</param>
        /// <param name="mediumSession">Medium session instance.</param>
        /// <param name="sessionState">Session state instance.</param>
        /// <param name="transport">Transport instance.</param>
        /// <param name="channelSelector">Channel selector instance to contain only required channels for end user.</param>
        /// <param name="loggerProvider">Logger provider instance.</param>
        internal RemoteAssistanceEndUserTransport(
            RemoteAssistance.IHIConfigurationStorage storage,
            RemoteAssistance.IFunctionExecuterSelector<IRemoteAssistanceEndUserTransport> selector,
            IMediumSession mediumSession,
            ISessionState sessionState,
            IRemoteAssistanceTransport transport,
            ChannelSelector channelSelector,
            ILoggerProvider loggerProvider = null)
        {
            // Every dependency except the channel selector and the logger provider is mandatory. A
            // null storage passed on by the factory fails here with ArgumentNullException.
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
            this.selector = selector ?? throw new ArgumentNullException(nameof(selector));
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
            this.SessionState = sessionState ?? throw new ArgumentNullException(nameof(sessionState));
            this.Transport = transport ?? throw new ArgumentNullException(nameof(transport));
            this.ChannelSelector = channelSelector;
            this.logger = loggerProvider?.GetLogger<RemoteAssistanceEndUserTransport>();
        }

        /// <inheritdoc />
        public ISessionState SessionState { get; }

        /// <inheritdoc />
        public IRemoteAssistanceTransport Transport { get; }

        /// <inheritdoc />
        public ChannelSelector ChannelSelector { get; }

        /// <inheritdoc />
        public bool StoreSettingsForInstrument(string port, string payload)
        {
            // The port is looked up before the payload is checked, so an unknown port is reported
            // even when the payload is also empty.
            if (!this.mediumSession.SessionData.DetectedInstruments.TryGetValue(port, out InstrumentDetails instrument))
            {
                throw new ArgumentException($"No instrument detected on port {port}", nameof(port));
            }

            // Null, empty and whitespace-only payloads are all rejected with
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(payload))
            {
                throw new ArgumentNullException(nameof(payload));
            }

            // The record is keyed by the instrument's serial number and stores the runtime memory
            // map version as a string next to the payload. The storage's success flag is returned
            // unchanged.
            return this.storage.StoreConfiguration(instrument.GetSerialNumber(), new RemoteAssistance.HIConfigurationRecord
            {
                RuntimeMemoryMapVersion = instrument.GetRuntimeMemoryMapVersion().ToString(),
                ConfigurationPayload = payload
            });
        }

        /// <inheritdoc />
        public bool RemoveSettingsForInstrument(string port)
        {
            if (!this.mediumSession.SessionData.DetectedInstruments.TryGetValue(port, out InstrumentDetails instrument))
            {
                throw new ArgumentException($"No instrument detected on port {port}", nameof(port));
            }

            // The same unknown-port rule applies as in StoreSettingsForInstrument. Whether
            // anything was removed is left to the storage's result.
            return this.storage.TryRemoveConfiguration(instrument.GetSerialNumber());
        }

        /// <inheritdoc />
        public async Task ReceivePackageAsync(object sender, ReceivePackageAsyncEventArgs eventArgs)
        {
            // The selector picks the executer from the received package. Null means none applies,
            // so the method returns with IsHandled still false and no ResponsePackage set.
            var functionExecuter = this.selector.GetFunctionExecuter(eventArgs.ReceivePackage);
            if (functionExecuter == null)
            {
                return;
            }

            LoggingScope loggingScope = null;
            // A logging scope is built only when the trace id is positive and a trigger is
            // present. Otherwise null is passed, and a using over a null value or a null logger
            // disposes nothing.
            if (eventArgs.ReceivePackage.RemoteTraceId > 0 && eventArgs.ReceivePackage.Trigger != null)
            {
                loggingScope = new LoggingScope(
                    eventArgs.ReceivePackage.RemoteTraceId,
                    eventArgs.ReceivePackage.Trigger,
                    eventArgs.ReceivePackage.Port);
            }

            using (this.logger?.SetScopedContext(loggingScope))
            {
                var context = new RemoteAssistance.FunctionContext
                {
                    OriginalPayload = eventArgs.OriginalPayload,
                    OriginalPackage = eventArgs.ReceivePackage,
                };

                // This transport passes itself as the executer's end-user transport argument. If
                // ExecuteAsync throws, the exception propagates and IsHandled stays false.
                var responsePackage = await functionExecuter.ExecuteAsync(context, this).ConfigureAwait(false);
                eventArgs.ResponsePackage = responsePackage;

                // IsHandled is set only after ResponsePackage is assigned, so a handled package
                // always carries whatever the executer returned, even null.
                eventArgs.IsHandled = true;
            }
        }
    }

    /// <summary>
    /// Remote assistance end user transport factory functionality.
    /// </summary>
    internal class RemoteAssistanceEndUserTransportFactory : IRemoteAssistanceEndUserTransportFactory
    {
        private readonly RemoteAssistance.IHIConfigurationStorage storage;
        private readonly RemoteAssistance.IFunctionExecuterSelector<IRemoteAssistanceEndUserTransport> selector;
        private readonly ILoggerProvider loggerProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteAssistanceEndUserTransportFactory"/> class.
        /// </summary>
        /// <param name="selector">Function executer selector instance.</param>
        /// <param name="storage">Storage implementation that handles the persistence of HI configuration records.</param>
        /// <param name="loggerProvider">Logger provider instance.</param>
        public RemoteAssistanceEndUserTransportFactory(
            RemoteAssistance.IFunctionExecuterSelector<IRemoteAssistanceEndUserTransport> selector,
            RemoteAssistance.IHIConfigurationStorage storage = null,
            ILoggerProvider loggerProvider = null)
        {
            // The selector is mandatory and storage is optional here. Because the transport
            // constructor rejects a null storage, Create throws ArgumentNullException when this
            // factory was built without one.
            this.selector = selector ?? throw new ArgumentNullException(nameof(selector));
            this.storage = storage;
            this.loggerProvider = loggerProvider;
        }

        /// <inheritdoc />
        public IRemoteAssistanceEndUserTransport Create(IMediumSession mediumSession, ISessionState sessionState, IRemoteAssistanceTransport transport, ChannelSelector channelSelector)
        {
            // Each call builds a new transport that shares this factory's storage, selector and
            // logger provider.
            return new RemoteAssistanceEndUserTransport(this.storage, this.selector, mediumSession, sessionState, transport, channelSelector, this.loggerProvider);
        }
    }
}
