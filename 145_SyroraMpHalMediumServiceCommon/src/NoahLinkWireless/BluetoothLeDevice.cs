/*
 * Manages one Bluetooth LE peripheral for the medium service. It connects to the device,
 * negotiates the MTU and discovers its GATT services. After that it offers reads, writes,
 * notifications and bonding on characteristics, looked up by service UUID and characteristic UUID.
 * ConnectAsync runs DoConnectAsync, DoNegotiateAsync and DoDiscoverServicesAsync in that order
 * under a lock, and retries recoverable MediumExceptions for about five seconds. Discovery fills a
 * service map that every later operation reads from, and each data operation gets a new transfer
 * strategy from the injected factory. Peripheral disconnects arrive through OnDisconnect, which
 * resets fitting authentication and raises ConnectionStateChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentCore;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using CommonBluetooth = Syrora.MpHal.MediumService.Common.Bluetooth;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless
{
    /// <summary>
    /// Dispose also disposes the connect lock, so any ConnectAsync call after Dispose fails when it
    /// waits on that disposed event.
    /// </summary>
    public class BluetoothLeDevice : IBluetoothLeDevice, IDisposable
    {
        /// <summary>
        /// The peripheral is switched to this supervision timeout by
        /// UpdateConnectionParametersAsync. That happens only at the end of a successful discovery.
        /// </summary>
        private const int ConnectedSupervisionTimeoutInMilliseconds = 3000;

        /// <summary>
        /// This short supervision timeout is used only while the link is being set up in
        /// DoConnectAsync. The longer connected timeout replaces it once discovery is complete.
        /// </summary>
        private const int ConnectingSupervisionTimeoutInMilliseconds = 480;

        /// <summary>
        /// This is the latency argument sent together with the connected supervision timeout when
        /// the connection parameters are updated after discovery.
        /// </summary>
        private const ushort ConnLatencyMs = 0x0000;

        /// <summary>
        /// SetDeviceType writes this single byte to the device-type characteristic. It is written
        /// whenever the UTL service or the fitting service is present after discovery.
        /// </summary>
        private const int FittingDongle = 0x06;
        /// <summary>
        /// 23 bytes is the default ATT MTU in Bluetooth LE. Mtu starts at this value, and a
        /// negotiated value below it fails the connect.
        /// </summary>
        private const int MinimumMtuAllowed = 23;
        /// <summary>
        /// This identifier is generated per instance and is used only in the creation log message.
        /// </summary>
        private readonly Guid id = Guid.NewGuid();

        private readonly IBleDeviceWrapper currentPeripheral;
        /// <summary>
        /// Maps each service UUID to a lazily built map from characteristic UUID to a wrapper that
        /// remembers the notification state. Service keys are compared case-insensitively. Entries
        /// are added or replaced during discovery and never removed.
        /// </summary>
        private readonly Dictionary<string, Lazy<Dictionary<string, CharacteristicEnabledWrapper>>> characteristicsByServiceUuid = new Dictionary<string, Lazy<Dictionary<string, CharacteristicEnabledWrapper>>>(StringComparer.OrdinalIgnoreCase);
        private readonly ILogger logger;
        private readonly ILoggerProvider loggerProvider;
        private readonly INoahLinkWirelessDriverFacade driverFacade;
        private readonly IBondingManager bondingManager;
        private readonly IDataTransferStrategyFactory dataTransferStrategyFactory;
        /// <summary>
        /// The event starts signalled, so the first ConnectAsync gets through. Later callers block
        /// their thread until the running attempt calls Set in its finally block.
        /// </summary>
        private readonly AutoResetEvent connectLock = new AutoResetEvent(true);
        private IDeviceIdentity deviceIdentity;
        private readonly IMediumConfiguration mediumConfiguration;
        /// <summary>
        /// This flag is true only for the first discovery of this instance. Only that first
        /// discovery makes the peripheral forget its cached services; later reconnects reuse the
        /// cache.
        /// </summary>
        private bool isFullDiscoveryRequired = true;
        /// <summary>
        /// Set only after discovery, device-type setup and the connection parameter update have all
        /// succeeded. Nothing shown here clears it again.
        /// </summary>
        private bool initialized;

        public BluetoothLeDevice(
            INoahLinkWirelessDriverFacade driverFacade,
            IBondingManager bondingManager,
            ILoggerProvider loggerProvider,
            IBleDeviceWrapper peripheral,
            IDataTransferStrategyFactory dataTransferStrategyFactory,
            IMediumConfiguration mediumConfiguration = null)
        {
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
            this.loggerProvider = loggerProvider;
            this.currentPeripheral = peripheral;
            this.driverFacade = driverFacade;
            this.bondingManager = bondingManager;
            this.dataTransferStrategyFactory = dataTransferStrategyFactory;
            this.mediumConfiguration = mediumConfiguration;
            logger?.Debug(() => $"[BluetoothLeDevice] Created new bluetooth le device with id {this.id}");
        }

        /// <summary>
        /// All three events start with an empty handler, so raising them never meets a null
        /// delegate, even with no subscribers.
        /// </summary>
        public event EventHandler<DeviceConnectionStatusChangedEventArgs> ConnectionStateChanged = (_, _) => { };

        public event EventHandler<DeviceGattErrorEventArgs> GattErrorOccurred = (_, _) => { };

        public event EventHandler<NotificationReceivedEventArgs> NotificationReceived = (_, _) => { };
        public IFittingService FittingService { get; private set; }

        /// <summary>
        /// Replaced by the value negotiated in DoNegotiateAsync. It is then reduced by 2 each time
        /// the fitting service initializes, to leave room for the opcode.
        /// </summary>
        public int Mtu { get; set; } = MinimumMtuAllowed;

        public string Port { get; set; }

        public string ConnectionId { get; set; }

        /// <summary>
        /// Ready means the peripheral reports a link and this instance has finished at least one
        /// full connect sequence.
        /// </summary>
        public bool IsReady => this.currentPeripheral.IsConnected && this.initialized;

        /// <summary>
        /// The ConnectOptions argument is not read. Each try of the loop runs the whole connect,
        /// negotiate and discover chain, then raises Connected. Only MediumExceptions can lead to
        /// another try.
        /// </summary>
        public async Task ConnectAsync(ConnectOptions connectionOptions = null)
        {
            // This check runs before the lock is taken, so a caller that arrives while another
            // connect is running still waits on the lock.
            if (this.IsPhysicalConnected)
            {
                return;
            }

            // WaitOne blocks synchronously. It does not await, so the calling thread is held until
            // the lock is free.
            connectLock.WaitOne();

            try
            {
                int retryCount = 0;
                // The retry window is measured from this moment, once per ConnectAsync call, and
                // not per try.
                DateTime beforeRetry = DateTime.UtcNow;
                bool retryConnect;

                do
                {
                    try
                    {
                        await DoConnectAsync().ConfigureAwait(false);
                        await DoNegotiateAsync().ConfigureAwait(false);
                        await DoDiscoverServicesAsync().ConfigureAwait(false);
                        RaiseConnectionStateChanged(ConnectionStatus.Connected);
                        retryConnect = false;
                    }
                    catch (MediumException me)
                    {
                        // The window covers about five seconds of wall-clock time. Example: a
                        // recoverable failure 3 s after the start is retried, while one at 6 s, or
                        // any failure with Recoverable false, is rethrown to the caller.
                        var connectRetives = DateTime.UtcNow - beforeRetry > TimeSpan.FromSeconds(5);
                        retryConnect = me.Recoverable && !connectRetives;
                        if (!retryConnect)
                        {
                            logger?.Debug(() => $"Giving up on connect on Port (timeout exceeded or not recoverable): '{this.Port}', retry count: {++retryCount}");
                            throw;
                        }

                        logger?.Debug(() => $"Retrying connect on Port: '{this.Port}', retry count: {++retryCount}");
                    }
                    catch (Exception e)
                    {
                        // Any other exception type ends the loop at once, with no retry.
                        retryConnect = false;
                        logger?.Debug(() => $"Giving up on connect on Port: '{this.Port}', Exception: " + e.Message);
                        throw;
                    }
                }
                while (retryConnect);
            }
            finally
            {
                // Set runs on success and on every rethrow, so a failed connect never leaves later
                // callers blocked.
                connectLock.Set();
            }
        }

        private bool IsPhysicalConnected => this.currentPeripheral.IsConnected && this.initialized;

        /// <summary>
        /// Returns a completed task if already connected. Otherwise the connect runs on the thread
        /// pool. Each wrapped peripheral exception becomes a MediumException whose Recoverable flag
        /// tells ConnectAsync whether to try again.
        /// </summary>
        private Task DoConnectAsync()
        {
            if (this.IsPhysicalConnected)
            {
                //Already connected
                return Task.CompletedTask;
            }
            logger?.Debug(() => FormattableString.Invariant($"Connecting to Ble Device Address: {this.currentPeripheral.Address}, Encrypted: {this.currentPeripheral.IsBondingEstablished}"));

            return Task.Run(
                async () =>
                {
                    string errorMessage;
                    try
                    {
                        // To avoid hang error - add TimeoutInMilliseconds = ConnectingSupervisionTimeoutInMilliseconds until it is supported better
                        await this.currentPeripheral.ConnectAsync(0, true, ConnectingSupervisionTimeoutInMilliseconds).ConfigureAwait(false);
                        // The disconnect handler is attached only after the connect succeeds.
                        // DisconnectAsync, OnDisconnect and Dispose each detach it again.
                        this.currentPeripheral.OnDisconnect += this.OnDisconnect;
                    }
                    catch (WrappedCPDTimeoutException ccte)
                    {
                        errorMessage = "Timeout during connect.";
                        logger?.Error(errorMessage, exception: ccte);
                        // When the inner exception's full type name matches one of the two names
                        // checked, the stored bond and the peripheral identity are dropped before
                        // the recoverable error is thrown. The retry in ConnectAsync then runs
                        // without them.
                        if (ccte.InnerException?.GetType().FullName == "Nibelung.CPD.Exceptions.InvalidPairingException"
                            || ccte.InnerException?.GetType().FullName == "Nibelung2.CPD.Exceptions.CPDTimeoutException")
                        {
                            this.bondingManager.RemoveBondedDevice(this.currentPeripheral.ActualAddress, this.driverFacade.ResolvedIdentities);
                            await currentPeripheral.ClearIdentityAsync().ConfigureAwait(false);
                        }

                        throw new MediumException(ErrorId.IOREGISTRY_MATCHING_FAILED, true, "Connect failed with CPD Timeout exception: " + ccte.Message, ccte);
                    }
                    catch (WrappedConnectException ce)
                    {
                        errorMessage = "Unable to connect.";
                        logger?.Warn(errorMessage, ce);
                        throw new MediumException(ErrorId.IOREGISTRY_MATCHING_FAILED, true, errorMessage, ce);
                    }
                    catch (WrappedAlreadyConnectedException aee)
                    {
                        // This exception is only logged, not rethrown. The task completes normally
                        // and ConnectAsync goes on to MTU negotiation.
                        errorMessage = $"Already Connected Exception: {aee.Message} IsConnected {this.currentPeripheral.IsConnected}";
                        logger?.Warn(errorMessage, exception: aee);
                    }
                    catch (WrappedUsbNotConnectedException ie)
                    {
                        errorMessage = $"USB not Connected Exception: {ie.Message} IsConnected {this.currentPeripheral.IsConnected}";
                        logger?.Error(errorMessage, ie);
                        // The device is force-closed and the error is marked non-recoverable, so
                        // ConnectAsync rethrows it without retrying.
                        await driverFacade.ForceCloseDeviceAsync(true).ConfigureAwait(false);
                        throw new MediumException(ErrorId.MEDIUM_USB_NOT_CONNECTED, recoverable: false, message: errorMessage, ie);
                    }
                    catch (WrappedCPDException cpde)
                    {
                        errorMessage = $"CPD Exception: {cpde.Message}. IsConnected {this.currentPeripheral.IsConnected} ";
                        logger?.Warn(errorMessage, cpde);
                        // Recoverable, so ConnectAsync retries this failure inside its five-second
                        // window.
                        throw new MediumException(ErrorId.MC_INVALID_ARGUMENT, true, "Connect failed with CPD exception: " + cpde.Message);
                    }
                    catch (WrappedSmpDeviceException sde)
                    {
                        errorMessage = $"SmpDeviceException: {sde.Message} ";
                        logger?.Error(errorMessage);
                        // The bond is removed and the identity cleared. Because the error is
                        // non-recoverable, the caller gets MEDIUM_BOND_LOST at once instead of a
                        // retry.
                        bondingManager.RemoveBondedDevice(this.currentPeripheral.ActualAddress, driverFacade.ResolvedIdentities);
                        await currentPeripheral.ClearIdentityAsync().ConfigureAwait(false);
                        throw new MediumException(ErrorId.MEDIUM_BOND_LOST, recoverable: false, message: "Need to open the battery door for device on port (bonding is lost) " + this.currentPeripheral.Address);
                    }
                });
        }

        public void RaiseConnectionStateChanged(ConnectionStatus newConnectionStatus)
        {
            this.ConnectionStateChanged?.Invoke(this, new DeviceConnectionStatusChangedEventArgs(newConnectionStatus));
        }

        /// <summary>
        /// Runs on the thread pool and requires an existing link. It stores the negotiated MTU in
        /// Mtu. Every failure surfaces as a recoverable MediumException, so ConnectAsync may retry
        /// the whole chain.
        /// </summary>
        private Task DoNegotiateAsync()
        {
            const string methodName = nameof(DoNegotiateAsync);
            string errorMessage = "";

            logger?.Debug(() => $"Negotiating Ble Device Address: {this.currentPeripheral.Address}");

            return Task.Run(
                async () =>
                {
                    if (!this.currentPeripheral.IsConnected)
                    {
                        errorMessage = string.Format(
                            CultureInfo.InvariantCulture,
                            "Ble device {0} is not connected",
                            this.currentPeripheral.Address);
                        logger?.Error(errorMessage, methodName);
                        throw new MediumException(ErrorId.MC_INVALID_ARGUMENT, true, errorMessage);
                    }

                    try
                    {
                        this.Mtu = await this.currentPeripheral.NegotiateMTUAsync().ConfigureAwait(false);
                        logger?.Debug(() => FormattableString.Invariant($"MTU negotiated: {this.Mtu}"));
                        // The MediumException thrown for an MTU below 23 is itself caught by the
                        // general catch below. It is rethrown as a recoverable MediumException
                        // carrying the generic negotiation message.
                        if (this.Mtu < MinimumMtuAllowed)
                        {
                            throw new MediumException(ErrorId.MC_INVALID_ARGUMENT, true, $"Negotiated MTU {this.Mtu} is below 23 which is minimum allowed MTU");
                        }
                    }
                    catch (WrappedCPDTimeoutException ccte)
                    {
                        logger?.Warn("Timeout during MTU negotiation.", ccte);
                        throw new MediumException(ErrorId.MC_INVALID_ARGUMENT, true, errorMessage);
                    }
                    catch (WrappedCPDException cpde)
                    {
                        errorMessage = "WrappedCPDException - Failed during MTU negotiation.";
                        logger?.Warn(errorMessage, cpde);
                        throw new MediumException(ErrorId.MC_INVALID_ARGUMENT, true, errorMessage);
                    }
                    catch (Exception e)
                    {
                        errorMessage = "Exception - Failed during MTU negotiation.";
                        logger?.Warn(errorMessage, e);
                        throw new MediumException(ErrorId.MC_INVALID_ARGUMENT, true, errorMessage);
                    }
                });
        }

        /// <summary>
        /// Discovery, the UTL and fitting-service setup, and the connection parameter update must
        /// all succeed before initialized is set. Any failure is wrapped as a recoverable
        /// MediumException for ConnectAsync to retry.
        /// </summary>
        private Task DoDiscoverServicesAsync()
        {
            return Task.Run(
                async () =>
                {
                    try
                    {
                        logger?.Debug(() => $"DoDiscoverServicesAsync -> Discover GATT Services for peripheral: {this.currentPeripheral.Address}");

                        if (isFullDiscoveryRequired)
                        {
                            currentPeripheral.ForgetServices();
                            isFullDiscoveryRequired = false;
                        }

                        var discoveredServices = await this.currentPeripheral.DiscoverAllServicesAsync().ConfigureAwait(false);

                        // AddService replaces an existing entry for the same UUID. Services seen
                        // on an earlier connection but missing now stay in the map.
                        foreach (var service in discoveredServices)
                        {
                            this.AddService(service);
                        }

                        // Service setup writes to characteristics, so it must come after the map
                        // is filled. Setting initialized last keeps IsReady false until the longer
                        // supervision timeout is in place.
                        await InitializeUtlAsync().ConfigureAwait(false);
                        await InitializeGalmeriaFittingService().ConfigureAwait(false);

                        logger?.Debug(() => "DoDiscoverServicesAsync -> UpdateConnectionParameters()");
                        await this.currentPeripheral.UpdateConnectionParametersAsync(ConnLatencyMs, ConnectedSupervisionTimeoutInMilliseconds)
                                  .ConfigureAwait(false);
                        initialized = true;
                        logger?.Debug(() => "DoDiscoverServicesAsync -> GATT Services discovered and connection initialized.");
                    }
                    catch (Exception e)
                    {
                        string errorMessage = string.Format(
                            CultureInfo.InvariantCulture,
                            "Discovery failed on port {0}",
                            this.Port);
                        logger?.Warn(errorMessage, e);
                        //And leave the device in a pristine state so it can enumerate the next time the OS sees it.
                        if (!e.GetType().FullName.Contains("CPDException"))
                        {
                            await DisconnectAsync().ConfigureAwait(false);
                        }

                        throw new MediumException(ErrorId.MC_INVALID_ARGUMENT, true, errorMessage, e);
                    }
                });
        }

        /// <summary>
        /// Runs only if the UTL service was discovered. Missing services or characteristics end up
        /// in the filtered catch, so they are logged and the connect continues.
        /// </summary>
        private async Task InitializeUtlAsync()
        {
            if (!this.characteristicsByServiceUuid.ContainsKey("BA50125D-0806-42AB-8BF1-22E0B954A8FA"))
            {
                this.logger?.Debug("UTL service not found");
                return;
            }

            try
            {
                this.logger?.Debug("DoDiscoveredServiceAsync() -> SetDeviceType(BluetoothLeDevice.fittingDongle)");
                // SetDeviceType writes to a different service UUID than the one checked above. If
                // that service or characteristic is absent, the dictionary indexer's
                // KeyNotFoundException is caught below.
                await this.SetDeviceType(BluetoothLeDevice.FittingDongle).ConfigureAwait(false);
            }
            catch (Exception ioe) when (ioe is InvalidOperationException || ioe is KeyNotFoundException)
            {
                this.logger?.Debug("Service or characteristic wasn't found: ", ioe.Message);
            }
        }

        /// <summary>
        /// Runs only if the fitting service was discovered. It writes the device type, creates
        /// FittingService once per instance and shrinks Mtu for the opcode. Lookup failures are
        /// logged instead of failing the connect.
        /// </summary>
        private async Task InitializeGalmeriaFittingService()
        {
            if (!this.characteristicsByServiceUuid.ContainsKey("14293049-77D7-4244-AE6A-D3873E4A3184"))
            {
                this.logger?.Debug("GalmeriaFitting service not found");
                return;
            }

            try
            {
                this.logger?.Debug("DoDiscoveredServiceAsync() -> SetDeviceType(BluetoothLeDevice.fittingDongle)");
                await SetDeviceType(FittingDongle).ConfigureAwait(false);
                if (FittingService == null)
                {
                    // The supervision timeout comes from the medium configuration when one is set,
                    // and is 5000 otherwise. On later reconnects the existing FittingService
                    // instance is kept.
                    FittingService = mediumConfiguration != null && mediumConfiguration.SupervisionTimeout != null ? new Bluetooth.FittingService(loggerProvider, this, new CryptoProvider(), (int)mediumConfiguration.SupervisionTimeout) : new Bluetooth.FittingService(loggerProvider, this, new CryptoProvider(), 5000);
                }

                // Two bytes are reserved for the opcode, for example 247 becomes 245. This
                // happens after every MTU negotiation.
                Mtu -= 2; //Take into account that we need room for the opcode 

                this.logger?.Debug("DoDiscoveredServiceAsync() -> ReadPlatformTargetUID()");
            }
            catch (Exception ioe) when (ioe is InvalidOperationException || ioe is KeyNotFoundException)
            {
                this.logger?.Debug("Service or characteristic wasn't found: ", ioe.Message);
            }
        }

        /// <summary>
        /// Characteristics are not read here. They are enumerated on first access to Value.
        /// ExecutionAndPublication makes sure that happens once, even with concurrent readers.
        /// </summary>
        private void AddService(IServiceWrapper service)
        {
            this.characteristicsByServiceUuid[service.Uuid] = new Lazy<Dictionary<string, CharacteristicEnabledWrapper>>(() =>
            {
                this.logger?.Debug(() => $"Discover characteristics for service with UUID: {service.Uuid} on port: {this.Port}.");
                // This inner map uses the default ordinal, case-sensitive comparer, unlike the
                // service map. A service that lists the same characteristic UUID twice makes
                // ToDictionary throw on first access.
                var characteristics = service.Characteristics.ToDictionary(c => c.Uuid, c => new CharacteristicEnabledWrapper(c));
                this.logger?.Debug(() => $"Discovered '{characteristics.Count}' characteristics for service with UUID: {service.Uuid} on port: {this.Port}.");

                return characteristics;
            }, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>
        /// Goes through the public WriteAsync, so a missing service or characteristic throws
        /// KeyNotFoundException. Both callers catch that exception.
        /// </summary>
        private Task SetDeviceType(byte deviceType)
        {
            return this.WriteAsync("0A23AE62-C4C2-43D1-87B1-E8C83839A063", "62DCC92F-59C2-4228-9A11-C85F18773530", new byte[] { deviceType });
        }

        /// <summary>
        /// Does nothing unless the peripheral reports a link. It raises Disconnecting before the
        /// disconnect call, then detaches the handler. Any exception is logged and swallowed, so
        /// callers never see a failed disconnect.
        /// </summary>
        public async Task DisconnectAsync()
        {
            try
            {
                if (this.currentPeripheral != null && this.currentPeripheral.IsConnected)
                {
                    await Task.Run(async () =>
                    {
                        logger?.Debug(() => FormattableString.Invariant($"Disconnect Ble Device Address: {this.currentPeripheral.Address} "));
                        
                        RaiseConnectionStateChanged(ConnectionStatus.Disconnecting);
                        
                        await this.currentPeripheral.DisconnectAsync().ConfigureAwait(false);
                        this.currentPeripheral.OnDisconnect -= this.OnDisconnect;
                        

                    }).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                logger?.Error("Disconnect failed.", e);
            }
        }

        public void Close()
        {
        }

        

        #region Public APIs

        /// <summary>
        /// The service and characteristic must exist, because the indexers throw
        /// KeyNotFoundException otherwise. The IsEnabled flag on the wrapper makes repeated calls
        /// no-ops. If AddService rebuilds a service entry, its flags start false again.
        /// </summary>
        private async Task EnableNotification(string serviceUuid, string characteristicUuid)
        {
            var characteristic = this.characteristicsByServiceUuid[serviceUuid].Value[characteristicUuid];
            //Already enabled
            if (characteristic.IsEnabled)
            {
                return;
            }

            // A new strategy is created for every call. Only the per-characteristic flag carries
            // the notification state between calls.
            var strategy = this.dataTransferStrategyFactory.Create(this.currentPeripheral, characteristic.CharacteristicWrapper);

            await strategy.EnableNotificationsAsync(
                callback =>
                {
                    using (logger?.SetScopedContext(new LoggingScope("BluetoothLeDevice.NotificationReceived", Port)))
                    {
                        logger?.Debug(
                            () =>
                                FormattableString.Invariant($"Received notification data ({BitConverter.ToString(callback.Value).Replace("-", ", 0x")}) for port {Port} and characteristic ({callback.CharacteristicUuid})"));

                        // Handlers receive a copy of the notification bytes made with ToArray, not
                        // the buffer passed in by the strategy.
                        this.NotificationReceived?.Invoke(
                            this,
                            new CommonBluetooth.NotificationReceivedEventArgs(
                                callback.Value?.ToArray(),
                                callback.ServiceUuid,
                                callback.CharacteristicUuid));
                    }
                })
                .ConfigureAwait(false);
            // The flag is set only after EnableNotificationsAsync completes. If enabling throws,
            // the flag stays false and a later call tries again.
            characteristic.IsEnabled = true;
            logger?.Debug(() => FormattableString.Invariant($"Notifications enabled for port {Port} and characteristic {characteristicUuid} in service {serviceUuid}"));
        }

        /// <summary>
        /// Works like EnableNotification in reverse. It needs an existing entry, skips
        /// characteristics already marked disabled, and clears the flag only after the strategy
        /// succeeds.
        /// </summary>
        private async Task DisableNotification(string serviceUuid, string characteristicUuid)
        {
            var characteristic = this.characteristicsByServiceUuid[serviceUuid].Value[characteristicUuid];
            //Already disabled
            if (characteristic.IsEnabled == false)
            {
                return;
            }

            var strategy = this.dataTransferStrategyFactory.Create(this.currentPeripheral, characteristic.CharacteristicWrapper);
            await strategy.DisableNotificationsAsync().ConfigureAwait(false);
            characteristic.IsEnabled = false;
            logger?.Debug(() => FormattableString.Invariant($"Notifications disabled for port {Port} and characteristic {characteristicUuid} in service {serviceUuid}"));
        }

        /// <summary>
        /// Raised by the peripheral after a connect succeeded. It resets fitting authentication
        /// only if the fitting service reports being authenticated, then raises Disconnected.
        /// </summary>
        private void OnDisconnect(object sender, DisconnectEventArgsWrapper e)
        {
            using (logger?.SetScopedContext(new LoggingScope("OnDisconnect", Port)))
            {
                var isAuthenticated = (this.FittingService as CommonBluetooth.FittingService)?.Authenticated ?? false;

                if (isAuthenticated)
                {
                    this.FittingService?.ResetAuthentication();
                }

                // Detaching here means a second disconnect report is not handled until the next
                // successful connect attaches the handler again.
                this.currentPeripheral.OnDisconnect -= this.OnDisconnect;
                this.RaiseConnectionStateChanged(ConnectionStatus.Disconnected);
                logger?.Debug(() => FormattableString.Invariant($"HI is disconnected: Address = {this.currentPeripheral.Address}, Authenticated = {isAuthenticated}, Reason: {e.Reason}, Description: {e.ReasonText}"));
            }
        }

        #endregion

        #region IBleDevice Impl

        /// <summary>
        /// Unlike the dictionary indexers used elsewhere, this lookup throws
        /// InvalidOperationException with the missing UUID. It also forces the service's
        /// characteristic map to be built.
        /// </summary>
        private ICharacteristicWrapper FindCharacteristic(string serviceUuid, string characteristicUuid)
        {
            if (!this.characteristicsByServiceUuid.TryGetValue(serviceUuid, out var service))
            {
                throw new InvalidOperationException(FormattableString.Invariant($"Could not find service {serviceUuid}"));
            }

            if (!service.Value.TryGetValue(characteristicUuid, out var characteristic))
            {
                throw new InvalidOperationException(FormattableString.Invariant($"Could not find characteristic {characteristicUuid}"));
            }


            return characteristic.CharacteristicWrapper;
        }

        /// <summary>
        /// The performance sensor is created only when shouldLogPerformance is true and a logger
        /// exists. The using disposes it after the write.
        /// </summary>
        private async Task WriteWithoutResponseAsync(byte[] data, ICharacteristicWrapper characteristic, bool shouldLogPerformance)
        {
            ArgumentNullException.ThrowIfNull(characteristic, nameof(characteristic));
            var strategy = this.dataTransferStrategyFactory.Create(this.currentPeripheral, characteristic);

            using var sensor = shouldLogPerformance
                ? logger?.CreatePerformanceSensor("MediumService.BLE", $"Write fitting data for port {Port} and characteristic ({characteristic?.Uuid})")
                : null;
            await strategy.WriteValueWithoutResponseAsync(data).ConfigureAwait(false);
            sensor?.Step($"Data for port {Port} and characteristic {characteristic?.Uuid} has been written");
        }

        /// <summary>
        /// ATT error responses are returned as an error result carrying the ATT code, not thrown.
        /// Any other exception is logged and rethrown. A write that completes returns Success.
        /// </summary>
        private async Task<AttResponse> WriteWithResponseAsync(byte[] data, ICharacteristicWrapper characteristic, bool shouldLogPerformance)
        {
            ArgumentNullException.ThrowIfNull(characteristic, nameof(characteristic));
            var strategy = this.dataTransferStrategyFactory.Create(this.currentPeripheral, characteristic);

            using var sensor = shouldLogPerformance
                ? logger?.CreatePerformanceSensor("MediumService.BLE", $"Write fitting data for port {Port} and characteristic ({characteristic?.Uuid})")
                : null;
            try
            {
                await strategy.WriteValueWithResponseAsync(data).ConfigureAwait(false);
            }
            catch (AttErrorResponseException exception)
            {
                logger?.Debug(() => $"{exception}");
                return AttResponse.Error(exception.AttErrorCode);
            }
            catch (Exception exception)
            {
                logger?.Debug(() => $"{exception}");
                throw;
            }

            sensor?.Step($"Data for port {Port} and characteristic {characteristic?.Uuid} has been written");

            return AttResponse.Success();
        }

        /// <summary>
        /// FindCharacteristic throws before any strategy is created if the UUIDs are unknown.
        /// </summary>
        public Task<byte[]> ReadCharacteristicValueAsync(string serviceUuid, string characteristicUuid)
        {
            var characteristic = this.FindCharacteristic(serviceUuid, characteristicUuid);
            var strategy = dataTransferStrategyFactory.Create(this.currentPeripheral, characteristic);
            return strategy.ReadCharacteristicValueAsync();
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Uses dictionary indexers, so unknown UUIDs throw KeyNotFoundException, not the
        /// InvalidOperationException that FindCharacteristic throws. Performance logging is always
        /// off here.
        /// </summary>
        public Task<AttResponse> WriteWithResponseAsync(string serviceUuid, string characteristicUuid, byte[] data)
        {
            return this.WriteWithResponseAsync(data, this.characteristicsByServiceUuid[serviceUuid].Value[characteristicUuid].CharacteristicWrapper, false);
        }

        /// <summary>
        /// Sends a write without response. Lookup failures throw KeyNotFoundException, and no
        /// performance sensor is used.
        /// </summary>
        public Task WriteAsync(string serviceUuid, string characteristicUuid, byte[] data)
        {
            return this.WriteWithoutResponseAsync(data, this.characteristicsByServiceUuid[serviceUuid].Value[characteristicUuid].CharacteristicWrapper, false);
        }

        /// <summary>
        /// A missing service only logs a warning and returns. A missing characteristic inside a
        /// present service still throws from EnableNotification. Characteristics are enabled one at
        /// a time, in order.
        /// </summary>
        public async Task EnsureNotificationsEnabledAsync(string serviceUuid, IEnumerable<string> characteristicUuids)
        {
            if (!this.characteristicsByServiceUuid.ContainsKey(serviceUuid))
            {
                logger?.Warn(() => "Trying to enable notifications, but service with UUID " + serviceUuid + " is missing.");
                return;
            }

            foreach (var characteristicUuid in characteristicUuids)
            {
                await EnableNotification(serviceUuid, characteristicUuid)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Applies the same enable or disable choice to every listed characteristic, one after
        /// another. With no UUIDs given, nothing happens, and a missing service only logs a
        /// warning.
        /// </summary>
        public async Task SetNotificationsAsync(bool enable, string serviceUuid, params string[] characteristicUuids)
        {
            if (!this.characteristicsByServiceUuid.ContainsKey(serviceUuid))
            {
                logger?.Warn(() => $"Trying to enable='{enable}' notifications, but service with UUID {serviceUuid} is missing.");
                return;
            }

            foreach (var characteristicUuid in characteristicUuids)
            {
                if (enable)
                {
                    await EnableNotification(serviceUuid, characteristicUuid)
                        .ConfigureAwait(false);
                }
                else
                {
                    await DisableNotification(serviceUuid, characteristicUuid)
                        .ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns five fixed keys. Values stay empty strings, and the target UID stays "0", when
        /// their service or characteristic was not discovered. The device-information reads are
        /// decoded as UTF-8.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> ReadFittingServiceGattCharacteristicsAsync()
        {
            string serialNumberString = string.Empty;
            string hardwareRevisionString = string.Empty;
            string firmwareRevisionString = string.Empty;
            string gapDeviceName = currentPeripheral.DeviceName;
            uint esPlatformTargetUid = 0; // set 0 as default
            string deviceInformationFull = GattServices.GetDeviceInformationIdentifier("NoahLinkWireless");

            if (characteristicsByServiceUuid.ContainsKey(deviceInformationFull))
            {
                serialNumberString = Encoding.UTF8.GetString(await ReadCharacteristicValueAsync(deviceInformationFull, "00002A28-0000-1000-8000-00805F9B34FB").ConfigureAwait(false));
                hardwareRevisionString = Encoding.UTF8.GetString(await ReadCharacteristicValueAsync(deviceInformationFull, "00002A27-0000-1000-8000-00805F9B34FB").ConfigureAwait(false));
                firmwareRevisionString = Encoding.UTF8.GetString(await ReadCharacteristicValueAsync(deviceInformationFull, "00002A26-0000-1000-8000-00805F9B34FB").ConfigureAwait(false));
            }

            if (characteristicsByServiceUuid.TryGetValue("14293049-77D7-4244-AE6A-D3873E4A3184", out var service) && service.Value.TryGetValue("82E7D06B-65DA-4D78-99CB-BAF9635D8E6F", out var _))
            {
                byte[] rawResult = await ReadCharacteristicValueAsync("14293049-77D7-4244-AE6A-D3873E4A3184", "82E7D06B-65DA-4D78-99CB-BAF9635D8E6F").ConfigureAwait(false);
                // The first four bytes are read big-endian. Example: 01 02 03 04 gives 0x01020304,
                // which is 16909060. A leading byte of 0x80 or more makes the int negative, but
                // the cast keeps its bits as the unsigned value. A reply shorter than four bytes
                // throws.
                esPlatformTargetUid = (uint)((rawResult[0] << 24) | (rawResult[1] << 16) | (rawResult[2] << 8) | rawResult[3]);
            }

            var values = new Dictionary<string, string>
            {
                { "org.bluetooth.characteristic.gap.device_name", gapDeviceName },
                { "org.bluetooth.characteristic.software_revision_string", serialNumberString },
                { "org.bluetooth.characteristic.hardware_revision_string", hardwareRevisionString },
                { "org.bluetooth.characteristic.firmware_revision_string", firmwareRevisionString },
                { "com.syrora.bluetooth.characteristic.ESPlatformTargetUID", esPlatformTargetUid.ToString(CultureInfo.InvariantCulture) }
            };

            return values;
        }

        /// <summary>
        /// Bonds only when no bond exists yet. The identity returned by the peripheral is recorded
        /// with the bonding manager along with the driver's serial number.
        /// </summary>
        private async Task PerformBondingInternal()
        {
            if (!currentPeripheral.IsBondingEstablished)
            {
                deviceIdentity = await currentPeripheral.PerformBondingAsync(string.Empty).ConfigureAwait(false);
                logger?.Debug(() => "BLE device: " + deviceIdentity.Address + " is Bonded");
                this.bondingManager.AddBondedDevice(deviceIdentity, currentPeripheral, driverFacade.CpDeviceSerialNumber);
            }
        }

        /// <summary>
        /// Only two wrapped exceptions are handled, and only when the inner exception's full type
        /// name matches the name checked. Every other failure propagates from the returned task.
        /// </summary>
        public Task CreateBondAsync()
        {
            return Task.Run(async () =>
            {
                try
                {
                    await this.PerformBondingInternal().ConfigureAwait(false);
                }
                catch (WrappedNotConnectedException wsde)
                {
                    // After a not-connected failure the identity and bond are removed, but no new
                    // bonding is tried. The task completes without error.
                    if (wsde.InnerException?.GetType().FullName == "Nibelung2.CPD.Exceptions.NotConnectedException")
                    {
                        // Must be removed to force discovery of services, otherwise CCID commands (ex: APD wake up command) to the device will fail.
                        await this.currentPeripheral.ClearIdentityAsync().ConfigureAwait(false);
                        this.bondingManager.RemoveBondedDevice(this.currentPeripheral.ActualAddress, this.driverFacade.ResolvedIdentities);
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (WrappedSmpDeviceException sde)
                {
                    if (sde.InnerException?.GetType().FullName == "Nibelung2.SMP.Exceptions.SmpDeviceException")
                    {
                        // Must be removed to force discovery of services, otherwise CCID commands (ex: APD wake up command) to the device will fail.
                        await this.currentPeripheral.ClearIdentityAsync().ConfigureAwait(false);
                        this.bondingManager.RemoveBondedDevice(this.currentPeripheral.ActualAddress, this.driverFacade.ResolvedIdentities);
                        // Bonding is retried once after the SMP failure. If this second attempt
                        // throws, the exception propagates.
                        await this.PerformBondingInternal().ConfigureAwait(false);
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Throws InvalidOperationException for the first service or characteristic that is not
        /// found. As a side effect, it builds the lazy characteristic map of each service it
        /// checks.
        /// </summary>
        public void ValidatePrerequisite(
            IDictionary<string, IEnumerable<string>> characteristicUuidsByServiceUuid)
        {
            foreach (var (serviceUuid, characteristicUuids) in characteristicUuidsByServiceUuid)
            {
                foreach (var characteristicUuid in characteristicUuids)
                {
                    FindCharacteristic(serviceUuid, characteristicUuid);
                }
            }
        }

        /// <summary>
        /// Nothing is discovered here. The validation runs synchronously, so a missing UUID throws
        /// at the call itself instead of returning a faulted task.
        /// </summary>
        public Task DiscoverCharacteristicsAsync(
            IDictionary<string, IEnumerable<string>> characteristicUuidsByServiceUuid)
        {
            ValidatePrerequisite(characteristicUuidsByServiceUuid);

            return Task.CompletedTask;
        }

        public string[] GetGattServiceUids()
        {
            return characteristicsByServiceUuid.Keys.ToArray();
        }

        public Task<string[]> GetGattServiceUidsAsync()
        {
            return Task.FromResult(this.GetGattServiceUids());
        }

        /// <summary>
        /// An unknown service returns an empty array. Task.Run moves the possible first-time
        /// characteristic enumeration off the calling thread.
        /// </summary>
        public Task<string[]> GetGattCharacteristicsForServiceAsync(string serviceUuid)
        {
            return Task.Run(() =>
            {
                if (!this.characteristicsByServiceUuid.TryGetValue(serviceUuid, out var characteristics))
                {
                    return Array.Empty<string>();
                }

                return characteristics.Value.Keys.ToArray();
            });
        }

        public Task<int> GetRssiAsync()
        {
            return this.currentPeripheral.GetRssiAsync();
        }

        /// <summary>
        /// Removes the bond recorded for the peripheral's actual address. It does not clear the
        /// peripheral identity, unlike the failure paths in connect and bonding.
        /// </summary>
        public Task RemoveBondAsync()
        {
            return Task.Run(
                () => this.bondingManager.RemoveBondedDevice(this.currentPeripheral.ActualAddress, this.driverFacade.ResolvedIdentities));
        }

        #endregion

        #region IDisposable Impl

        /// <summary>
        /// Only the disposing path releases anything, because the class has no finalizer. It
        /// detaches the disconnect handler and disposes the connect lock and the fitting service.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.currentPeripheral.OnDisconnect -= this.OnDisconnect;
                connectLock?.Dispose();
                FittingService?.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        /// <summary>
        /// Pairs a characteristic with the notification state this class last set on it, which
        /// keeps enable and disable calls from repeating.
        /// </summary>
        private class CharacteristicEnabledWrapper
        {
            public CharacteristicEnabledWrapper(ICharacteristicWrapper characteristicWrapper, bool isEnabled = false)
            {
                this.CharacteristicWrapper = characteristicWrapper;
                this.IsEnabled = isEnabled;
            }

            public ICharacteristicWrapper CharacteristicWrapper { get; private set; }

            public bool IsEnabled { get; set; }
        }
    }
}
