/*
 * Adapts a native BLE device object to the wrapper interfaces the medium service uses. It turns
 * GATT, security and connection calls into wrapper objects and maps library exceptions to wrapped
 * exception types. The constructor hooks the USB-disconnect event and starts reading the device
 * name, exposing that task as Initialization. Disconnect subscribers and notification callbacks
 * are fanned out through a private event and a callback cache, and the matching native handler is
 * attached only while at least one subscriber or callback exists. Connecting tries up to three
 * times and restores a bond after each successful link when the stored identity allows it. Dispose
 * detaches the handlers and disposes the native device.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung2.ATT.Exceptions;
using Nibelung2.ATT.Exceptions.Response;
using Nibelung2.CPD.Device;
using Nibelung2.CPD.Exceptions;
using Nibelung2.CPD.GATT;
using Nibelung2.SMP.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    internal class BleDeviceNativeCPD2Impl : IBleDeviceWrapper, IDisposable, IBleDeviceCPD2Wrapper, IAsyncInitialization
    {
        /// <summary>
        /// Packet length requested by UpdateConnectionParametersAsync through
        /// UpdatePacketLengthAsync.
        /// </summary>
        private const int MaxPduSize = 251;
        private readonly IBleDevice nativeBleDevice;
        private readonly ILogger logger;
        /// <summary>
        /// Connection interval bounds in units of ConnectionIntervalUnit: 6 × 1.25 gives a minimum
        /// of 7.5 ms and 8 × 1.25 gives a maximum of 10 ms, passed to the native ConnectAsync.
        /// </summary>
        private const int MinConnectionIntervalMu = 6;
        private const int MaxConnectionIntervalMu = 8;
        private const float ConnectionIntervalUnit = 1.25f;
        /// <summary>
        /// Callbacks keyed by service UUID and characteristic UUID; whether it is empty decides if
        /// NativeBleDeviceOnNotificationAsync is attached to the native OnNotification event.
        /// </summary>
        private readonly NotificationCallbackWrapperCache callbackWrappers;
        /// <summary>
        /// Backing event for the public OnDisconnect; raised both for native disconnects and for
        /// the synthetic disconnect after a USB disconnect.
        /// </summary>
        private event EventHandler<DisconnectEventArgsWrapper> onDisconnectInternal;
        /// <summary>
        /// Guards the add and remove accessors of OnDisconnect so that attaching and detaching the
        /// native handler stays paired with the subscriber count.
        /// </summary>
        private object syncObject = new object();

        public BleDeviceNativeCPD2Impl(IBleDevice bleDevice, ILoggerProvider loggerProvider)
        {
            this.nativeBleDevice = bleDevice ?? throw new ArgumentNullException(nameof(bleDevice));

            // Attached for the whole lifetime of the object and detached only in Dispose.
            nativeBleDevice.CpDevice.OnUSBDisconnect += OnUSBDisconnectEventHandlerAsync;
            callbackWrappers = new NotificationCallbackWrapperCache();
            logger = loggerProvider.GetLogger(GetType().ToString());
            // The name read runs in the background; DeviceName stays null until this task
            // completes, so callers should await Initialization before reading it.
            Initialization = Initialize();
        }

        /// <summary>
        /// Reports a bond only while the link is encrypted, so a stored identity alone does not
        /// count.
        /// </summary>
        public bool IsBondingEstablished => this.nativeBleDevice.SecurityManager.IsEncrypted;

        public string Address => this.GetAddress();

        /// <summary>
        /// Null when the native device has no actual address yet.
        /// </summary>
        public string ActualAddress => nativeBleDevice.ActualAddress?.AddressBytesAsString();

        public string DeviceName { get; private set; }

        public bool IsConnected => this.nativeBleDevice.IsConnected;

        public Task<int> GetRssiAsync()
        {
            return nativeBleDevice.GetRSSIAsync();
        }

        public event EventHandler<DisconnectEventArgsWrapper> OnDisconnect
        {
            add
            {
                lock (this.syncObject)
                {
                    // Only the first subscriber attaches the native handler, so it is never
                    // attached twice no matter how many subscribers are added.
                    var safeSubscribe = onDisconnectInternal == null;

                    onDisconnectInternal += value;

                    if (safeSubscribe)
                    {
                        nativeBleDevice.OnDisconnect += NativeBleDevice_OnDisconnectImplAsync;
                    }
                }
            }

            remove
            {
                lock (syncObject)
                {
                    this.onDisconnectInternal -= value;

                    // When the last subscriber is removed, the native handler is detached so no
                    // native disconnects are forwarded into an empty event.
                    if (onDisconnectInternal == null)
                    {
                        nativeBleDevice.OnDisconnect -= NativeBleDevice_OnDisconnectImplAsync;
                    }
                }
            }
        }

        public Task Initialization { get; }

        private async Task Initialize()
        {
            var deviceName = await this.nativeBleDevice.DeviceNameAsync().ConfigureAwait(false);
            // A null name from the device becomes an empty string.
            this.DeviceName = deviceName ?? string.Empty;
        }

        private string GetAddress()
        {
            try
            {
                // Falls back to the advertised address when there is no security manager or no
                // bonded identity; otherwise the identity address is returned.
                if (this.nativeBleDevice.SecurityManager?.DeviceIdentity == null)
                {
                    return this.nativeBleDevice.Address;
                }

                return this.nativeBleDevice.SecurityManager.DeviceIdentity.Address;
            }
            catch (ObjectDisposedException ex)
            {
                // A disposed security manager is not fatal; the address getter logs it and returns
                // the native address.
                this.logger.Warn("Failed to get address from disposed object", ex);
                return nativeBleDevice.Address;
            }
        }

        private async Task OnUSBDisconnectEventHandlerAsync(object sender, USBDisconnectEventArgs args, CancellationToken cancellationToken)
        {
            // Does nothing if the link is already down, so no extra disconnect is raised after a
            // native disconnect.
            if (this.nativeBleDevice.IsConnected)
            {
                await DisconnectAsync().ConfigureAwait(false);

                // Raises a disconnect with reason 0 and a fixed text for subscribers, since a USB
                // removal may not produce a native disconnect; CancellationToken.None keeps the
                // USB event's token from cancelling it.
                await NativeBleDevice_OnDisconnectImplAsync(sender, new DisconnectEventArgs(0, "USB disconnect event", ActualAddress), CancellationToken.None).ConfigureAwait(false);
            }
        }

        private Task NativeBleDevice_OnDisconnectImplAsync(object sender, DisconnectEventArgs e, CancellationToken cancellationToken)
        {
            // Subscribers run on the thread pool; if the token is already cancelled, the task is
            // cancelled and no subscriber is invoked.
            return Task.Run(() =>
            {
                this.onDisconnectInternal?.Invoke(sender, new DisconnectEventArgsWrapper(e.Reason, e.ReasonText));
            }, cancellationToken);
        }


        private Task NativeBleDeviceOnNotificationAsync(object sender, NotificationEventArgs e, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                // Looks up the callback by the full-string forms of the service and characteristic
                // UUIDs; a missing characteristic or service yields null keys and normally no
                // match.
                callbackWrappers.TryGetCallback(e.Characteristic?.Service?.Uuid?.GetAsFullString(), e.Characteristic?.Uuid?.GetAsFullString(), out NotificationCallbackWrapper callbackWrapper);

                if (callbackWrapper != null)
                {
                    // Copies the notification value into a new array before handing it to the
                    // callback.
                    var eventArgsWrapper = new NotificationEventArgsWrapper(e.Value.ToArray(), e.Characteristic?.Service?.Uuid?.GetAsFullString(), e.Characteristic?.Uuid?.GetAsFullString());
                    callbackWrapper.Invoke(eventArgsWrapper);
                }
            }, cancellationToken);
        }

        public async Task<IEnumerable<IServiceWrapper>> DiscoverAllServicesAsync()
        {
            var nativeServices = await this.nativeBleDevice.DiscoverAllServicesAsync().ConfigureAwait(false);
            // Materialises the list so each native service is wrapped once, not on every
            // enumeration.
            return nativeServices.Select(x => new ServiceNativeCPD2Impl(x)).ToList();
        }

        public async Task<IServiceWrapper> DiscoverServiceAsync(string uuid)
        {
            // Converts the caller's UUID string into the library's Uuid type before discovery.
            var uuidFormatted = Nibelung2.Domain.Uuid.Create(uuid);
            var service =
                await this.nativeBleDevice.DiscoverServiceAsync(uuidFormatted).ConfigureAwait(false);
            // A missing service is reported as InvalidOperationException rather than as a null
            // return.
            if (service == null)
            {
                throw new InvalidOperationException(FormattableString.Invariant($"Could not find service {uuid}"));
            }

            return new ServiceNativeCPD2Impl(service);
        }

        public async Task UpdateConnectionParametersAsync(ushort latency, ushort connectedSupervisionTimeoutInMilliseconds)
        {
            // Only the packet length is requested here, using MaxPduSize.
            await nativeBleDevice.UpdatePacketLengthAsync(maxPduSize: MaxPduSize).ConfigureAwait(false);
        }

        public Task DisconnectAsync()
        {
            return this.nativeBleDevice.DisconnectAsync();
        }

        /// <summary>
        /// Maps library exceptions from the retry loop to wrapped types; the CPDException clause
        /// handles any CPD exception not caught by an earlier clause.
        /// </summary>
        public async Task ConnectAsync(ushort latency, bool highPriority, ushort connectingSupervisionTimeoutInMilliseconds)
        {
            try
            {
                await TryConnectInternalAsync(latency, highPriority, connectingSupervisionTimeoutInMilliseconds).ConfigureAwait(false);
            }
            catch (CPDTimeoutException ex)
            {
                throw new WrappedCPDTimeoutException(ex.Message, ex);
            }
            catch (ConnectException ex)
            {
                throw new WrappedConnectException(ex.Message, ex);
            }
            catch (AlreadyConnectedException ex)
            {
                throw new WrappedAlreadyConnectedException(ex.Message, ex);
            }
            catch (UsbNotConnectedException ex)
            {
                throw new WrappedUsbNotConnectedException(ex.Message, ex);
            }
            catch (SmpDeviceException ex)
            {
                throw new WrappedSmpDeviceException(ex.Message, ex);
            }
            catch (CPDException cpdException)
            {
                // A CPD exception that wraps an SMP failure is reported as
                // WrappedSmpDeviceException carrying the inner SMP exception, so callers see the
                // security cause.
                if (cpdException.InnerException is SmpDeviceException smpDeviceException)
                {
                    throw new WrappedSmpDeviceException(smpDeviceException.Message, cpdException.InnerException);
                }
                throw new WrappedCPDException(cpdException.Message, cpdException);
            }
        }

        private async Task TryConnectInternalAsync(ushort latency,
            bool highPriority, ushort connectingSupervisionTimeoutInMilliseconds)
        {
            // Up to three attempts; a ConnectException clears the resolving list and waits 100 ms,
            // an SmpDeviceException only waits 100 ms, and any other exception leaves the loop at
            // once.
            var retryCount = 3;
            Exception lastException = null;
            for (var count = 0; count < retryCount; count++)
            {
                logger?.Debug($"{nameof(TryConnectInternalAsync)} attempt: {count + 1} out of {retryCount}", nameof(TryConnectInternalAsync));
                try
                {
                    // Reset on each attempt so a later success leaves nothing to rethrow.
                    lastException = null;
                    await ConnectAndRestoreBond(latency, highPriority, connectingSupervisionTimeoutInMilliseconds).ConfigureAwait(false);
                    return;
                }
                catch (ConnectException exception)
                {
                    lastException = exception;
                    logger?.Warn($"Connect issue encountered. Reconnect requested.", exception);
                    // Clearing the resolving list never throws, so the retry continues even if
                    // clearing fails.
                    await TryClearResolvingListAsync().ConfigureAwait(false);
                    await Task.Delay(100).ConfigureAwait(false);
                }
                catch (SmpDeviceException exception)
                {
                    lastException = exception;
                    logger?.Warn($"Connect issue encountered. Reconnect requested.", exception);
                    await Task.Delay(100).ConfigureAwait(false);
                }
            }

            // Non-null here only when all three attempts failed; the last failure is rethrown for
            // ConnectAsync to wrap.
            if (lastException != null)
            {
                throw lastException;
            }
        }

        private async Task ConnectAndRestoreBond(ushort latency, bool highPriority,
            ushort connectingSupervisionTimeoutInMilliseconds)
        {
            // 6 × 1.25 = 7.5 and 8 × 1.25 = 10, converted to double as milliseconds.
            var minInterval = MinConnectionIntervalMu * ConnectionIntervalUnit;
            var maxInterval = MaxConnectionIntervalMu * ConnectionIntervalUnit;
            await this.nativeBleDevice.ConnectAsync(
                    minConnectionIntervalMs: Convert.ToDouble(minInterval),
                    maxConnectionIntervalMs: Convert.ToDouble(maxInterval),
                    latency: latency,
                    highPriority: highPriority,
                    connectSupervisionTimeoutMs: connectingSupervisionTimeoutInMilliseconds)
                .ConfigureAwait(false);
            // Runs after every successful connect; a ConnectException or SmpDeviceException thrown
            // here counts as a failed attempt in the retry loop.
            await RestoreBondAsync().ConfigureAwait(false);
        }

        public async Task<int> NegotiateMTUAsync()
        {
            try
            {
                // Requests an MTU of 512 and returns the value the native device reports.
                return await this.nativeBleDevice.NegotiateMTUAsync(512).ConfigureAwait(false);
            }
            catch (CPDTimeoutException ex)
            {
                throw new WrappedCPDTimeoutException(ex.Message, ex);
            }
            catch (CPDException ex)
            {
                throw new CPDException(ex.Message, ex);
            }
        }

        public async Task<IDeviceIdentity> PerformBondingAsync(string passcode)
        {
            // Sets the IO capabilities to no input or output and turns on secure connections
            // before bonding starts, so they apply to this pairing.
            this.nativeBleDevice.SecurityManager.SecurityTestSettings.Capabilities = Nibelung2.Communication.Base.SMP.IoCapabilities.NO_INPUT_NO_OUTPUT;
            this.nativeBleDevice.SecurityManager.UseSecureConnections = true;
            DeviceIdentity deviceIdentity = null;

            try
            {
                // Bonds with device privacy mode; the resulting identity is wrapped below.
                deviceIdentity = await this.nativeBleDevice.SecurityManager.PerformBondingAsync(Nibelung2.Communication.Base.HCI.LePrivacyMode.DevicePrivacy).ConfigureAwait(false);
            }
            catch (SmpDeviceException ex)
            {
                throw new WrappedSmpDeviceException("PerformBondingAsync failed", ex);
            }
            catch (NotConnectedException ex)
            {
                throw new WrappedNotConnectedException("PerformBondingAsync failed", ex);
            }
            // Wraps the identity returned by the security manager with a null second argument.
            return new DeviceIdentityNativeCPD2Impl(deviceIdentity, null);
        }

        private async Task RestoreBondAsync()
        {
            // Restores only when an identity exists and reports CanBeUsedForBonding; otherwise
            // connecting goes ahead without a bond restore.
            if (this.nativeBleDevice?.SecurityManager?.DeviceIdentity?.CanBeUsedForBonding == true)
            {
                await nativeBleDevice.SecurityManager.RestoreBondAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        private async Task TryClearResolvingListAsync()
        {
            try
            {
                // Any exception is logged and swallowed so the connect retry loop is not
                // interrupted.
                await this.nativeBleDevice.CpDevice.ClearResolvingListAsync().ConfigureAwait(false);
            }
            catch (Exception generalException)
            {
                this.logger.Warn("Exception thrown while clearing resolving list", generalException);
            }
        }

        public bool HasService(string serviceuUid)
        {
            // True when the single incomplete 128-bit UUID list entry, in string form, equals the
            // argument; any missing part makes the left side null, which matches only a null
            // argument, and SingleOrDefault throws if more than one such entry is present.
            return this.nativeBleDevice?.AdvertisingDataStore?.AdData?.DataTypes?.
                GetByType<Nibelung2.Domain.DataTypes.IncompleteUuid128DataType>()?.
                SingleOrDefault()?.ToString() == serviceuUid;
        }

        public bool IsCompany(int companyCode)
        {
            // Lifted comparison: a missing company identifier gives null, which never equals the
            // expected code.
            int? actual = this.nativeBleDevice?.AdvertisingDataStore?.AdData?.DataTypes?.GetCompanyIdentifierCode();
            int expected = companyCode;

            return actual == expected;
        }

        public Task<int> ResolveDeviceIdentityAsync(IDeviceIdentity[] deviceIdentitiesToResolve)
        {
            // Each identity must be a DeviceIdentityNativeCPD2Impl; any other type becomes null
            // through the as cast, and reading DeviceIdentity then throws NullReferenceException.
            return this.nativeBleDevice.SecurityManager.ResolveDeviceIdentityAsync(deviceIdentitiesToResolve.Select(x => (x as DeviceIdentityNativeCPD2Impl).DeviceIdentity).ToArray());
        }

        public Task ClearIdentityAsync()
        {
            // Clears the identity synchronously and returns an already completed task.
            this.nativeBleDevice.SecurityManager.ClearIdentity();
            return Task.CompletedTask;
        }

        public void ForgetServices()
        {
            this.nativeBleDevice.ForgetServices();
        }

        public async Task EnableNotificationAsync(ICharacteristicWrapper characteristicWrapper, NotificationCallbackWrapper callbackWrapper)
        {
            // The check is made before adding, so the native handler is attached only when the
            // first callback is registered.
            if (this.callbackWrappers.IsEmpty)
            {
                this.nativeBleDevice.OnNotification += NativeBleDeviceOnNotificationAsync;
            }

            var characteristic = (characteristicWrapper as CharacteristicNativeCPD2Impl)?.Characteristic;
            // Registering again for the same service and characteristic pair replaces the earlier
            // callback.
            callbackWrappers.AddOrUpdate(characteristicWrapper.ServiceUuid, characteristicWrapper.Uuid, callbackWrapper);

            // Descriptors are discovered only if the characteristic has none cached, so repeated
            // enables skip discovery.
            bool hasDescriptors = characteristic.Descriptors?.Any() == true;

            if (!hasDescriptors)
            {
                this.logger.Debug($"{nameof(EnableNotificationAsync)} - Start descriptors discovery for characteristic {characteristic.Uuid}", nameof(EnableNotificationAsync));
                characteristic.Descriptors = new Nibelung2.GATT.Domain.DescriptorCollection(
                        await this.nativeBleDevice.DiscoverAllDescriptorsAsync(characteristic).ConfigureAwait(false));
                this.logger.Debug($"{nameof(EnableNotificationAsync)} - Stop descriptors discovery for characteristic {characteristic.Uuid}", nameof(EnableNotificationAsync));
            }

            await this.nativeBleDevice.EnableNotificationsAsync(characteristic).ConfigureAwait(false);
        }

        public Task DisableNotificationAsync(ICharacteristicWrapper characteristicWrapper)
        {
            var characteristic = (characteristicWrapper as CharacteristicNativeCPD2Impl)?.Characteristic;
            // The callback is removed first, so the emptiness check below sees the updated cache
            // and detaches the native handler after the last callback.
            this.callbackWrappers.TryRemoveCallback(characteristicWrapper.ServiceUuid, characteristicWrapper.Uuid, out _);

            if (this.callbackWrappers.IsEmpty)
            {
                this.nativeBleDevice.OnNotification -= NativeBleDeviceOnNotificationAsync;
            }
            return nativeBleDevice.DisableNotificationsAsync(characteristic);
        }

        public Task WriteValueWithoutResponseAsync(ICharacteristicWrapper characteristicWrapper, byte[] data)
        {
            // A wrapper of another type yields a null characteristic, which is passed to the
            // native call unchanged.
            var characteristic = (characteristicWrapper as CharacteristicNativeCPD2Impl)?.Characteristic;
            return this.nativeBleDevice.WriteValueWithoutResponseAsync(characteristic, data);
        }

        public async Task WriteValueWithResponseAsync(ICharacteristicWrapper characteristicWrapper, byte[] data)
        {
            var characteristic = (characteristicWrapper as CharacteristicNativeCPD2Impl)?.Characteristic;
            
            try
            {
                await this.nativeBleDevice.WriteValueAsync(characteristic, data).ConfigureAwait(false);
            }
            catch (ReSound.Nibelung.ATT.Exceptions.Response.AttErrorResponseException rewrapCustomException)
            {
                // Rewrap with Nibelung 2 implementations - later AttExceptionHelper can discover it
                throw new Nibelung2.ATT.Exceptions.Response.AttErrorResponseException(rewrapCustomException.ErrorMessage, (byte)rewrapCustomException.ErrorCode, rewrapCustomException);
            }
        }

        public async Task<byte[]> ReadCharacteristicValueAsync(ICharacteristicWrapper characteristicWrapper)
        {
            var characteristic = (characteristicWrapper as CharacteristicNativeCPD2Impl)?.Characteristic;
            // Returns null when the read result or its data is null; otherwise a copy of the
            // bytes.
            return (await this.nativeBleDevice.ReadCharacteristicValueAsync(characteristic).ConfigureAwait(false))?.Data?.ToArray();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Suppresses finalization since all cleanup happens in Dispose(true).
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Clears callbacks and detaches both native handlers, dropping local subscribers,
            // before disposing the native device, so no handler here runs against a disposed
            // device.
            if (disposing)
            {
                this.callbackWrappers.Clear();
                this.nativeBleDevice.OnDisconnect -= NativeBleDevice_OnDisconnectImplAsync;
                this.onDisconnectInternal = null;
                this.nativeBleDevice.CpDevice.OnUSBDisconnect -= OnUSBDisconnectEventHandlerAsync;
                this.nativeBleDevice.Dispose();
            }
        }
    }
}
