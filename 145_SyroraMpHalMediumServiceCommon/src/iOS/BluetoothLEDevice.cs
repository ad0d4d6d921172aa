/*
 * Drives one Bluetooth LE peripheral through the IPeripheral and central-manager abstractions as
 * an IBluetoothLeDevice, covering connecting, service and characteristic discovery, reads, writes,
 * notification changes and reports of connection status and GATT errors. Each asynchronous
 * operation follows one pattern: a TaskWithTimeOut subscribes local handlers to peripheral or
 * central-manager events, issues the request, and waits until a handler completes or fails it or
 * the supervision timer fires; it then always unsubscribes again. Discovered characteristics are
 * cached per service in characteristicsByServiceUuid, and reads, writes and notification calls
 * look them up there before touching the peripheral. ConnectAsync has to succeed first, because it
 * sets initialized, which IsReady and both write paths require; any non-Connected status clears it
 * again. Value updates go either to a pending read of that characteristic or out as
 * NotificationReceived.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;

using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
using CharacteristicEventArgs = Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers.CharacteristicEventArgs;

#pragma warning disable MEN005

namespace Syrora.MpHal.MediumService.Common.iOS
{
    // ReSharper disable once ArrangeThisQualifier
    // ReSharper disable once InconsistentNaming
    internal class BluetoothLEDevice : IBluetoothLeDevice, IDisposable
    {
        /// <summary>
        /// Default supervision window for every TaskWithTimeOut that does not pass its own value.
        /// Connect attempts, service and characteristic discovery, RSSI, reads, disconnects and
        /// writes with response fail with a TimeoutException after 12,000 ms without a callback.
        /// EnableNotificationsAsync passes -1 and DisableNotificationsAsync passes 1,000 instead.
        /// </summary>
        private const int SupervisionTimeoutInMilliseconds = 12_000;
        /// <summary>
        /// Maps CBError-domain codes to ErrorId values for GattErrorOccurred in
        /// RaiseGattErrorOccurred. Any CBError code other than 10, 6 or 7 is not in the table and
        /// falls back to ErrorId.DEVICE_DISCONNECTED.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, ErrorId> CBErrorToErrorId = new Dictionary<int, ErrorId>
        {
            { 10, ErrorId.DEVICE_BLUETOOTH_OFF },
            { 6, ErrorId.DEVICE_CONNECTION_TIMEOUT },
            { 7, ErrorId.DEVICE_RESET },
        };

        /// <summary>
        /// Do not use, values are only logged but not translated into MediumException error IDs
        /// https://developer.apple.com/documentation/corebluetooth/cbatterrorcode
        /// </summary>
        private static readonly IReadOnlyDictionary<int, ErrorId> BAttErrorToErrorId = new Dictionary<int, ErrorId>();

        /// <summary>
        /// Dispose sets disposed at its very end. HandleDisposed and the characteristic discovery
        /// callback check this flag together with disposing.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Dispose sets this at its start, so calls made while teardown is running are rejected
        /// just like calls made after it.
        /// </summary>
        private bool disposing;
        /// <summary>
        /// The single peripheral this instance drives. Every event handler compares the event's
        /// Peripheral against it with Equals, so events for other peripherals on the same central
        /// manager are ignored. Dispose sets it to null, so members that dereference it must not
        /// run after disposal.
        /// </summary>
        private IPeripheral? currentPeripheral;
        private readonly BluetoothLEController bluetoothLEController;
        private readonly IFittingServiceFactory fittingServiceFactory;
        private readonly ICrypto cryptoProvider;
        /// <summary>
        /// DoDiscoverServiceAsync clears the fitting and UTL flags on each run and then sets them
        /// again from the discovered services. CreateBondAsync reads both of them to decide which
        /// fixed characteristics get notifications enabled.
        /// </summary>
        private bool isFittingServiceAvailable;
        private bool isDetectInfoServiceAvailable;
        private bool isUtlServiceAvailable;
        /// <summary>
        /// True only after ConnectAsync has finished all its steps. It is cleared again by
        /// DisconnectAsync, by any non-Connected status passing through
        /// RaiseConnectionStateChanged, and by the Bluetooth-off check. Both write paths throw
        /// while it is false, and IsReady also requires it.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// True only while DisconnectAsync waits for its own disconnect, so RaiseGattErrorOccurred
        /// does not report that expected, error-free disconnection as a DEVICE_DISCONNECTED GATT
        /// error.
        /// </summary>
        private bool disconnecting = false;

        /// <summary>
        /// One capacity-1 queue per characteristic UUID, holding the read that waits for its value.
        /// Keys come from the characteristic's Uuid and use the default ordinal comparer, and the
        /// lookup on update uses the Uuid of the updated characteristic. The capacity of one makes
        /// a second read of the same characteristic block in its PreAction until the first entry is
        /// taken by the response or removed by the first read's PostAction.
        /// </summary>
        private readonly ConcurrentDictionary<string, BlockingCollection<TaskWithTimeOut<byte[]>>> pendingCharacteristicReads = new ConcurrentDictionary<string, BlockingCollection<TaskWithTimeOut<byte[]>>>();
        /// <summary>
        /// Cache of discovered characteristics, mapping service UUID to characteristic UUID to
        /// characteristic; service keys are compared ignoring case. AddService replaces a service's
        /// inner map wholesale, while AddCharacteristics merges into it. FindCharacteristicAsync,
        /// SetNotificationsAsync, ValidatePrerequisite and the discovery completion check all read
        /// this cache rather than asking the peripheral.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, ICBCharacterteristic>> characteristicsByServiceUuid = new ConcurrentDictionary<string, ConcurrentDictionary<string, ICBCharacterteristic>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Serializes ConnectAsync with the IsReady getter. SemaphoreSlim is not reentrant, so
        /// IsReady must never be read by code that already holds this semaphore, for example inside
        /// the guarded part of ConnectAsync.
        /// </summary>
        private readonly SemaphoreSlim connectionStateSlim = new SemaphoreSlim(1);
        /// <summary>
        /// Scratch list that TryFindDiscoveredCharacteristic fills with each requested UUID that is
        /// missing from a known service. The characteristic discovery callback clears it before
        /// each check and then compares its entries with legacyAbsentCharacteristics.
        /// </summary>
        private readonly List<string> notDiscoveredCharacteristics = new List<string>();
        /// <summary>
        /// UUIDs whose absence after discovery is tolerated. If any requested characteristic that
        /// is still missing appears in this list, DiscoverCharacteristicsAsync completes instead of
        /// waiting further or failing.
        /// </summary>
        private readonly List<string> legacyAbsentCharacteristics = new List<string>
        {
            "82E7D06B-65DA-4D78-99CB-BAF9635D8E6F",
            "6EFAB52E-3002-4764-9430-016CEF4DFC87",
            "62DCC92F-59C2-4228-9A11-C85F18773530",
        };

        /// <summary>
        /// Subscribes, for the object's whole lifetime, to the central manager's connect and state
        /// events and to the peripheral's value updates; Dispose removes exactly these handlers.
        /// Port and ConnectionId are not assigned here, so they stay null until a caller sets them,
        /// and log scopes and messages show them empty until then.
        /// </summary>
        public BluetoothLEDevice(ILoggerProvider? loggerProvider, IPeripheral peripheral, BluetoothLEController bluetoothLEController, IFittingServiceFactory fittingServiceFactory, ICrypto cryptoProvider)
        {
            // Without a provider the logger stays null, which is why every log call in this class
            // uses the null-conditional operator.
            Logger = loggerProvider?.GetLogger(GetType().ToString());
            currentPeripheral = peripheral;
            this.bluetoothLEController = bluetoothLEController;
            this.fittingServiceFactory = fittingServiceFactory;
            this.cryptoProvider = cryptoProvider;

            this.bluetoothLEController.CentralManager.ConnectedPeripheral += ConnectedPeripheral;
            this.bluetoothLEController.CentralManager.UpdatedState += UpdateState;

            currentPeripheral.UpdatedCharacterteristicValue += UpdatedCharacteristicValue;
        }

        /// <inheritdoc/>
        public event EventHandler<DeviceConnectionStatusChangedEventArgs>? ConnectionStateChanged;

        /// <inheritdoc />
        public event EventHandler<DeviceGattErrorEventArgs>? GattErrorOccurred;

        /// <inheritdoc />
        public event EventHandler<NotificationReceivedEventArgs>? NotificationReceived;

        protected ILogger? Logger { get; }

        /// <inheritdoc/>
        public string Port { get; set; }

        /// <inheritdoc/>
        public string ConnectionId { get; set; }

        /// <inheritdoc/>
        public bool IsReady
        {
            // Waits synchronously on connectionStateSlim, so while ConnectAsync holds the
            // semaphore this getter blocks the calling thread until connecting finishes. After
            // Dispose the semaphore is disposed and this wait throws ObjectDisposedException.
            get
            {
                connectionStateSlim.Wait();
                try
                {
                    // Both conditions are needed because the peripheral already reports Connected
                    // while ConnectAsync is still discovering services and characteristics, before
                    // initialized is set.
                    return currentPeripheral.State == PeripheralState.Connected && initialized;
                }
                finally
                {
                    connectionStateSlim.Release();
                }
            }
        }

        /// <inheritdoc />
        public IFittingService? FittingService { get; set; }

        /// <inheritdoc />
        public int Mtu { get; set; } = 23;

        /// <summary>
        /// Every value update of the peripheral arrives here. If a read is queued for that
        /// characteristic UUID, the update is taken as that read's response; otherwise it is
        /// forwarded as a notification. A notification that arrives while a read of the same
        /// characteristic is pending is therefore consumed as the read result.
        /// </summary>
        private void UpdatedCharacteristicValue(object? sender, CharacteristicEventArgs args)
        {
            using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(UpdatedCharacteristicValue)}", Port));
            if (pendingCharacteristicReads.TryGetValue(args.Characterteristic.Uuid, out var reads) &&
                TryTakePendingRead(reads, out var taskWithTimeOut))
            {
                HandleReadCharacteristicResponse(args, taskWithTimeOut);
            }
            else
            {
                HandleNotification(args);
            }
        }

        /// <summary>
        /// Taking the entry under a lock on the queue pairs with the lock in
        /// DoReadCharacteristicValue's PostAction. This way a response and the cleanup of a
        /// timed-out read cannot both remove the same entry.
        /// </summary>
        private static bool TryTakePendingRead(BlockingCollection<TaskWithTimeOut<byte[]>> reads, out TaskWithTimeOut<byte[]> taskWithTimeOut)
        {
            lock (reads)
            {
                return reads.TryTake(out taskWithTimeOut);
            }
        }

        private void HandleReadCharacteristicResponse(CharacteristicEventArgs args, TaskWithTimeOut<byte[]> taskWithTimeOut)
        {
            // An error fails only this read, with an AttMediumException created by SetFail. Unlike
            // an error on a notification, it does not tear down the connection.
            if (args.Error != null)
            {
                taskWithTimeOut.SetFail(args.Error);
                return;
            }

            Logger?.Debug(() => $"Succesfully read {args.Characterteristic.Uuid}: {string.Join(", ", args.Characterteristic.Value!)}");

            // Complete uses TrySetResult, so a response that arrives after the timeout has already
            // failed the task is discarded.
            taskWithTimeOut.Complete(args.Characterteristic?.Value);
        }

        private void HandleNotification(CharacteristicEventArgs args)
        {
            // An error on an unsolicited update is treated as a broken link. Listeners first get a
            // GATT error and a ConnectionError status, then authentication is reset and the
            // connection to the peripheral is cancelled.
            if (args.Error != null)
            {
                RaiseGattErrorOccurred(args.Error, "characteristic notification returned an error");
                ConnectionStateChanged?.Invoke(this, new DeviceConnectionStatusChangedEventArgs(Bluetooth.ConnectionStatus.ConnectionError));
                FittingService?.ResetAuthentication();
                Logger?.Debug(() => FormattableString.Invariant($"CoreBluetooth error - throwing connection and reconnecting"));
                bluetoothLEController?.CentralManager?.CancelPeripheralConnection(currentPeripheral);
                return;
            }

            // An update without a value raises nothing.
            if (args.Characterteristic?.Value != null)
            {
                // BitConverter produces text such as "0A-1B", and replacing "-" turns it into "0A,
                // 0x1B", so in the log only the first byte lacks the 0x prefix.
                var dataReceived = BitConverter.ToString(args.Characterteristic.Value).Replace("-", ", 0x");
                Logger?.Debug(() => $"Received notification data ({dataReceived}) for port {Port} and characteristic ({args.Characterteristic?.Uuid})");
                NotificationReceived?.Invoke(this, new NotificationReceivedEventArgs(args.Characterteristic.Value, args.Characterteristic.ServiceUuid, args.Characterteristic.Uuid));
            }
        }

        /// <summary>
        /// Throws ObjectDisposedException both after disposal and while disposal is in progress.
        /// Most public members call this before doing anything else.
        /// </summary>
        private void HandleDisposed(string methodName)
        {
            if (disposed || disposing)
            {
                throw new ObjectDisposedException($"{nameof(BluetoothLEDevice)} on port {currentPeripheral?.Identifier} was disposed. unable to call {methodName}()");
            }
        }

        /// <inheritdoc />
        public async Task ConnectAsync(ConnectOptions? connectionOptions = null)
        {
            HandleDisposed(nameof(ConnectAsync));
            // Fast path for a device that is already connected and initialized. IsReady is read
            // here, before connectionStateSlim is taken, because IsReady itself waits on that same
            // semaphore.
            if (IsReady)
            {
                // Already connected...
                return;
            }

            // Held across the whole sequence, so IsReady callers wait until connecting, discovery
            // and fitting-service creation have finished or failed.
            await connectionStateSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                // The order matters. Service discovery requires a Connected peripheral, and
                // HandleIsDisconnected throws otherwise. Characteristic discovery needs the
                // services already cached, and the fitting service is created only after its
                // characteristics are cached.
                await DoConnectAsync().ConfigureAwait(false);

                var sw = Stopwatch.StartNew();
                await DoDiscoverServiceAsync().ConfigureAwait(false);
                sw.Stop();
                // Only discoveries that take longer than five seconds are logged.
                if (sw.ElapsedMilliseconds > 5000)
                {
                    Logger?.Debug(() => $"DoDiscoverService is executed in: {sw.ElapsedMilliseconds}ms");
                }

                NegotiateMtu();

                // The fitting-service steps run only when service discovery cached this service
                // UUID. Without it the device still becomes initialized, but FittingService keeps
                // whatever value it had before.
                if (characteristicsByServiceUuid.ContainsKey("14293049-77D7-4244-AE6A-D3873E4A3184"))
                {
                    var service = GattServices.GetDeviceInformationIdentifier("iOS");
                    await DiscoverCharacteristicsAsync(new Dictionary<string, IEnumerable<string>> { { service, DeviceInformationServiceCharacteristic.AllValues } })
                        .ConfigureAwait(false);

                    // Reads each device-information characteristic once and discards the values.
                    // Any failed read faults Task.WhenAll and aborts ConnectAsync before
                    // FittingService is created.
                    var readCharacteristicTasks = DeviceInformationServiceCharacteristic.AllValues.Select(c => ReadCharacteristicValueAsync(service, c));
                    await Task.WhenAll(readCharacteristicTasks).ConfigureAwait(false);

                    await DiscoverCharacteristicsAsync(fittingServiceFactory.Definition).ConfigureAwait(false);
                    // The factory receives this device, so the fitting service sends its GATT
                    // traffic through the members here. It is created before initialized is set,
                    // so any write it issued during Create would be rejected.
                    FittingService = fittingServiceFactory.Create(this, cryptoProvider);
                }

                // Reached only after every step above has succeeded; an exception skips this line
                // and leaves initialized unchanged.
                initialized = true;
                // Removing the handler before adding it keeps exactly one subscription of the
                // member DisconnectedPeripheral handler across repeated connects. Removing a
                // handler that is not attached has no effect.
                bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
                bluetoothLEController.CentralManager.DisconnectedPeripheral += DisconnectedPeripheral;
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown unchanged, and the finally block releases
                // the semaphore on every outcome.
                Logger?.Error(ex.ToString());
                throw;
            }
            finally
            {
                connectionStateSlim.Release();
            }
        }

        /// <inheritdoc/>
        public async Task DisconnectAsync()
        {
            HandleDisposed(nameof(DisconnectAsync));

            // mark FS as not initialized - could be missed with fast connect - disconnect
            initialized = false;
            // Returns at once when the peripheral is already disconnected or disconnecting, so a
            // disconnect already in progress is not awaited.
            if (currentPeripheral.State == PeripheralState.Disconnected ||
                currentPeripheral.State == PeripheralState.Disconnecting)
            {
                return;
            }

            // Uses the default 12,000 ms supervision window. Only a disconnect event for this
            // peripheral completes it; if none arrives, the wait ends with a TimeoutException.
            var taskWithTimeOut = new TaskWithTimeOut(Logger, Port, "Disconnect from device");

            void PreAction()
            {
                // Raised before CancelPeripheralConnection is issued, so the member handler's GATT
                // report for an error-free disconnect is suppressed for this expected disconnect.
                disconnecting = true;
                // This DisconnectedPeripheral is the local function below, which shadows the class
                // member of the same name. If ConnectAsync attached the member handler, that
                // handler runs for the same event as well.
                bluetoothLEController.CentralManager.DisconnectedPeripheral += DisconnectedPeripheral;
            }

            void Action()
            {
                bluetoothLEController.CentralManager.CancelPeripheralConnection(currentPeripheral);
            }

            void PostAction()
            {
                // PostAction runs in the finally block of ExecuteAsync, so the flag is reset and
                // the handler removed even after a timeout.
                disconnecting = false;
                bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
            }

            void DisconnectedPeripheral(object? sender, PeripheralErrorEventArgs args)
            {
                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(DisconnectedPeripheral)}Local", Port));
                // Only a disconnect of this peripheral completes the wait; the error in args is
                // not examined here.
                if (args.Peripheral.Equals(currentPeripheral))
                {
                    taskWithTimeOut.Complete();
                }
            }

            await taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<byte[]> ReadCharacteristicValueAsync(string serviceUuid, string characteristicUuid)
        {
            // FindCharacteristicAsync throws InvalidOperationException when the service or the
            // characteristic is unknown. For a known service whose cache is empty, it first runs
            // characteristic discovery.
            HandleDisposed(nameof(ReadCharacteristicValueAsync));
            var characteristic = await FindCharacteristicAsync(serviceUuid, characteristicUuid).ConfigureAwait(false);
            if (characteristic == null)
            {
                Logger?.Warn($"{nameof(ReadCharacteristicValueAsync)}: Unable to read characteristic for uuid: {characteristicUuid} on service uuid: {serviceUuid}");
                return Array.Empty<byte>();
            }

            return await DoReadCharacteristicValue(characteristic).ConfigureAwait(false);
        }

        /// <summary>
        /// Collects identity strings under a fixed set of five keys. The revision values stay empty
        /// strings when the device-information service is not cached, and the UID is "0" when its
        /// characteristic is absent. The reads run one after another, each waiting for the previous
        /// one.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> ReadFittingServiceGattCharacteristicsAsync()
        {
            HandleDisposed(nameof(ReadFittingServiceGattCharacteristicsAsync));
            var serialNumberString = string.Empty;
            var hardwareRevisionString = string.Empty;
            var firmwareRevisionString = string.Empty;
            // The GAP name comes from the peripheral object itself, without a GATT read.
            var gapDeviceName = currentPeripheral.Name;
            var esPlatformTargetUid = 0U;

            var service = GattServices.GetDeviceInformationIdentifier("iOS");
            if (characteristicsByServiceUuid.ContainsKey(service))
            {
                // Each value is decoded as UTF-8. If a characteristic is absent from a cached
                // service, FindCharacteristicAsync throws instead of yielding an empty string.
                serialNumberString = Encoding.UTF8.GetString(await ReadCharacteristicValueAsync(service, "2A28").ConfigureAwait(false));
                hardwareRevisionString = Encoding.UTF8.GetString(await ReadCharacteristicValueAsync(service, "2A27").ConfigureAwait(false));
                firmwareRevisionString = Encoding.UTF8.GetString(await ReadCharacteristicValueAsync(service, "2A26").ConfigureAwait(false));
            }

            if (characteristicsByServiceUuid.TryGetValue("14293049-77D7-4244-AE6A-D3873E4A3184", out var fittingCharacteristics) && fittingCharacteristics.ContainsKey("82E7D06B-65DA-4D78-99CB-BAF9635D8E6F"))
            {
                var deviceIdArray = await ReadCharacteristicValueAsync("14293049-77D7-4244-AE6A-D3873E4A3184", "82E7D06B-65DA-4D78-99CB-BAF9635D8E6F").ConfigureAwait(false);
                // Big-endian assembly of the first four bytes. For {0x01, 0x02, 0x03, 0x04} the
                // shifts give 0x01000000 | 0x00020000 | 0x00000300 | 0x04 = 0x01020304, which is
                // 16909060. Fewer than four bytes throw IndexOutOfRangeException, and any bytes
                // beyond the fourth are ignored.
                esPlatformTargetUid =
                    ((uint)deviceIdArray[0] << 24) |
                    ((uint)deviceIdArray[1] << 16) |
                    ((uint)deviceIdArray[2] << 8) |
                    (uint)deviceIdArray[3];
            }

            // ToString with InvariantCulture keeps the UID as plain digits whatever the current
            // culture is.
            var result = new Dictionary<string, string>
            {
                { "org.bluetooth.characteristic.gap.device_name", gapDeviceName },
                { "org.bluetooth.characteristic.software_revision_string", serialNumberString },
                { "org.bluetooth.characteristic.hardware_revision_string", hardwareRevisionString },
                { "org.bluetooth.characteristic.firmware_revision_string", firmwareRevisionString },
                { "com.syrora.bluetooth.characteristic.ESPlatformTargetUID", esPlatformTargetUid.ToString(CultureInfo.InvariantCulture) },
            };

            return result;
        }

        /// <inheritdoc />
        public async Task<AttResponse> WriteWithResponseAsync(string serviceUuid, string characteristicUuid, byte[] data)
        {
            HandleDisposed(nameof(WriteWithResponseAsync));
            // Both public write entry points resolve the characteristic first, so an unknown one
            // throws InvalidOperationException from FindCharacteristicAsync before any GATT
            // traffic is sent.
            var characteristic = await FindCharacteristicAsync(serviceUuid, characteristicUuid).ConfigureAwait(false);
            if (characteristic == null)
            {
                throw new InvalidOperationException($"{nameof(WriteWithResponseAsync)}: Unable to write characteristic for uuid: {characteristicUuid} on service uuid: {serviceUuid}. The characteristic was not found!");
            }

            // The private overload returns an AttResponse carrying the device's ATT error code
            // instead of throwing for ATT failures. Performance logging is switched off on this
            // path.
            return await WriteWithResponseAsync(data, characteristic, false).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task WriteAsync(string serviceUuid, string characteristicUuid, byte[] data)
        {
            HandleDisposed(nameof(WriteAsync));
            var characteristic = await FindCharacteristicAsync(serviceUuid, characteristicUuid).ConfigureAwait(false);
            if (characteristic == null)
            {
                throw new InvalidOperationException($"{nameof(WriteAsync)}: Unable to write characteristic for uuid: {characteristicUuid} on service uuid: {serviceUuid}. The characteristic was not found!");
            }

            // Completes as soon as the bytes have been handed to the peripheral, because there is
            // no acknowledgement to wait for.
            await WriteWithoutResponseAsync(data, characteristic, false).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task SetNotificationsAsync(bool enable, string serviceUuid, params string[] characteristicUuids)
        {
            HandleDisposed(nameof(SetNotificationsAsync));
            // A null or empty list of characteristic UUIDs does nothing.
            if (characteristicUuids == null || !characteristicUuids.Any())
            {
                return;
            }

            foreach (var characteristicUuid in characteristicUuids)
            {
                // Side effect, discover characteristic if not already discovered
                await FindCharacteristicAsync(serviceUuid, characteristicUuid).ConfigureAwait(false);
            }

            // After the discovery loop, the characteristics are taken from the cache. A service
            // missing from the cache only logs a warning and leaves every notification state
            // unchanged.
            if (!characteristicsByServiceUuid.TryGetValue(serviceUuid, out var characteristicsForService))
            {
                Logger?.Warn(() => "Trying to enable notifications, but service with UUID " + serviceUuid + " is missing.");
                return;
            }

            var characteristicsToModifyNotificationStateOn = new List<ICBCharacterteristic>();
            // Unknown characteristics are logged together with the list of known ones and then
            // skipped, so the remaining characteristics are still changed.
            foreach (var uuid in characteristicUuids)
            {
                if (characteristicsForService.TryGetValue(uuid, out var characteristicsToAdd))
                {
                    characteristicsToModifyNotificationStateOn.Add(characteristicsToAdd);
                }
                else
                {
                    Logger?.Warn(() => $"Trying to enable notifications, but characteristic with UUID {uuid} on service with UUID {serviceUuid} is missing.{Environment.NewLine}Available characteristics are: '{string.Join("', '", characteristicsForService.Keys)}'.");
                }
            }

            // All selected characteristics are switched concurrently. When enabling, the first
            // failure propagates to the caller. When disabling, failures are only logged,
            // including the 1,000 ms timeout of DisableNotificationsAsync.
            if (enable)
            {
                var enableTasks = characteristicsToModifyNotificationStateOn.Select(c => EnableNotificationsAsync(c));
                await Task.WhenAll(enableTasks).ConfigureAwait(false);
            }
            else
            {
                var disableTasks = characteristicsToModifyNotificationStateOn.Select(c => DisableNotificationsAsync(c));
                try
                {
                    await Task.WhenAll(disableTasks).ConfigureAwait(false);
                }
                catch (TimeoutException timeoutException)
                {
                    Logger?.Warn("Notification change failed with timeout", timeoutException);
                }
                catch (Exception exception)
                {
                    Logger?.Warn("Notification change failed with exception", exception);
                }
            }
        }

        /// <inheritdoc />
        public void Close()
        {
        }

        /// <summary>
        /// The work runs in an async local function, so HandleDisposed's ObjectDisposedException
        /// and any lookup failure arrive through the returned task instead of being thrown
        /// synchronously. The method only enables notifications; it makes no bonding call.
        /// </summary>
        public Task CreateBondAsync()
        {
            async Task AddAutoDetectableNotificationServices()
            {
                HandleDisposed(nameof(CreateBondAsync));
                // Both flags come from the last service discovery. If neither full service set was
                // found, the returned task completes without doing anything.
                if (isFittingServiceAvailable)
                {
                    var characteristic = await FindCharacteristicAsync("14293049-77D7-4244-AE6A-D3873E4A3184", "8B789F9B-2963-4307-88CE-26D042933800").ConfigureAwait(false);
                    await EnableNotificationsAsync(characteristic).ConfigureAwait(false);
                }

                if (isUtlServiceAvailable)
                {
                    var characteristic = await FindCharacteristicAsync("BA50125D-0806-42AB-8BF1-22E0B954A8FA", "43C8465E-BA80-451D-8098-57716B4FDBE5").ConfigureAwait(false);
                    await EnableNotificationsAsync(characteristic).ConfigureAwait(false);
                }
            }

            return AddAutoDetectableNotificationServices();
        }

        /// <summary>
        /// Always throws NotSupportedException synchronously after the disposal check, not through
        /// a faulted task.
        /// </summary>
        public Task RemoveBondAsync()
        {
            HandleDisposed(nameof(RemoveBondAsync));
            throw new NotSupportedException();
        }

        /// <summary>
        /// Connects with retries: up to four attempts, one plus three retries, each with a 12,000
        /// ms window and a 300 ms pause after a failed one. Failures raised as MediumException,
        /// such as those from SetFail with a message, are retried. A TimeoutException from the
        /// supervision timer is not a MediumException, so it ends the loop at once.
        /// </summary>
        private Task DoConnectAsync()
        {
            HandleDisposed(nameof(DoConnectAsync));
            var taskWithTimeOut = new TaskWithRetry<MediumException>(logger: Logger, port: Port, messagePrefix: nameof(DoConnectAsync), retryDelayInMilliseconds: 300, retryCount: 3, timeout: SupervisionTimeoutInMilliseconds);

            void PreAction()
            {
                // The handlers are added before every attempt and removed after it by PostAction
                // in the base ExecuteAsync finally block, so retries never stack subscriptions.
                bluetoothLEController.CentralManager.ConnectedPeripheral += OnConnectedPeripheral;
                bluetoothLEController.CentralManager.FailedToConnectPeripheral += FailedToConnectPeripheral;
                bluetoothLEController.CentralManager.DisconnectedPeripheral += DisconnectedPeripheral;
            }

            void Action()
            {
                bluetoothLEController.CentralManager.ConnectPeripheral(currentPeripheral);
            }

            void PostAction()
            {
                bluetoothLEController.CentralManager.ConnectedPeripheral -= OnConnectedPeripheral;
                bluetoothLEController.CentralManager.FailedToConnectPeripheral -= FailedToConnectPeripheral;
                bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
            }

            // Completes only for this peripheral. The member ConnectedPeripheral handler,
            // subscribed in the constructor, separately raises the Connected status event.
            void OnConnectedPeripheral(object? sender, PeripheralEventArgs args)
            {
                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(ConnectedPeripheral)}Local", Port));
                if (args.Peripheral.Equals(currentPeripheral))
                {
                    taskWithTimeOut.Complete();
                }
            }

            void FailedToConnectPeripheral(object? sender, PeripheralErrorEventArgs args)
            {
                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(FailedToConnectPeripheral)}", Port));
                if (args.Peripheral.Equals(currentPeripheral))
                {
                    // Listeners are notified on every failed attempt, so with retries a single
                    // ConnectAsync call can raise ConnectionError and a GATT error several times.
                    ConnectionStateChanged?.Invoke(this, new DeviceConnectionStatusChangedEventArgs(Bluetooth.ConnectionStatus.ConnectionError));
                    RaiseGattErrorOccurred(args.Error, "BLE connect");
                    taskWithTimeOut.SetFail(args.Error);
                }
            }

            void DisconnectedPeripheral(object? sender, PeripheralErrorEventArgs? args)
            {
                HandleDisconnectedPeripheralForTask(taskWithTimeOut, currentPeripheral, args?.Error, "BLE connect");
            }

            return taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction);
        }

        /// <summary>
        /// Guard for operations that need a live link: any peripheral state other than Connected
        /// throws InvalidOperationException.
        /// </summary>
        private void HandleIsDisconnected(string methodName)
        {
            if (currentPeripheral.State != PeripheralState.Connected)
            {
                throw new InvalidOperationException($"Unable to perform {methodName}, because the Peripheral {currentPeripheral.Identifier} is not in connected state.");
            }
        }

        /// <summary>
        /// Skips the GATT round trip when the peripheral already holds a complete UTL or fitting
        /// service set from an earlier discovery; in that case those services are cached directly.
        /// Otherwise it asks the peripheral to discover services and waits for the callback.
        /// </summary>
        private Task DoDiscoverServiceAsync()
        {
            HandleDisposed(nameof(DoDiscoverServiceAsync));
            HandleIsDisconnected(nameof(DoDiscoverServiceAsync));
            isUtlServiceAvailable = false;
            isFittingServiceAvailable = false;

            // Service UUIDs are compared exactly as reported, because this HashSet uses the
            // default case-sensitive comparer.
            var previouslyDiscoveredServices =
                new HashSet<string>(currentPeripheral?.Services?.Select(x => x.Uuid) ?? Enumerable.Empty<string>());

            // All() runs over the whole expected list, so a single missing UUID leaves the flag
            // false.
            if (GattServices.UtlServices.All(s => previouslyDiscoveredServices.Contains(s)))
            {
                isUtlServiceAvailable = true;
            }

            if (GattServices.GalmeriaFittingServices.All(s => previouslyDiscoveredServices.Contains(s)))
            {
                isFittingServiceAvailable = true;
            }

            if (isUtlServiceAvailable || isFittingServiceAvailable)
            {
                Logger?.Debug(() => $"Complete set of services already discovered on port {Port}. {nameof(isUtlServiceAvailable)}={isUtlServiceAvailable}, {nameof(isFittingServiceAvailable)}={isFittingServiceAvailable}");
                foreach (var service in currentPeripheral?.Services ?? Enumerable.Empty<ICBService>())
                {
                    AddService(service);
                }

                return Task.CompletedTask;
            }

            var taskWithTimeOut = new TaskWithTimeOut(Logger, Port, nameof(DoDiscoverServiceAsync), SupervisionTimeoutInMilliseconds);

            void PreAction()
            {
                currentPeripheral.DiscoveredService += OnDiscoveredService;
                bluetoothLEController.CentralManager.DisconnectedPeripheral += DisconnectedPeripheral;
            }

            void Action()
            {
                currentPeripheral.DiscoverServices(Array.Empty<string>());
            }

            void PostAction()
            {
                currentPeripheral.DiscoveredService -= OnDiscoveredService;
                bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
            }

            // One callback decides the outcome. An error fails the wait, and a recognised service
            // set caches every reported service and completes it. Anything else fails with a
            // message, which ConnectAsync logs and rethrows.
            void OnDiscoveredService(object? sender, ErrorEventArgs args)
            {
                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.DiscoveredService", Port));
                Logger?.Debug(() =>
                    $"Discovered services on port: {Port}, service count: {currentPeripheral?.Services?.Count()}");
                if (args.Error != null)
                {
                    RaiseGattErrorOccurred(args.Error, "Discover service");
                    taskWithTimeOut.SetFail(args.Error);
                    return;
                }

                var serviceIdentificationLookUp =
                    new HashSet<string>(currentPeripheral?.Services?.Select(x => x.Uuid) ??
                                        Enumerable.Empty<string>());

                // The else-if chain sets only the first flag that matches. When both sets are
                // present, only isUtlServiceAvailable becomes true on this path, unlike the cached
                // path above, which can set both.
                if (GattServices.UtlServices.All(s => serviceIdentificationLookUp.Contains(s)))
                {
                    isUtlServiceAvailable = true;
                }
                else if (GattServices.GalmeriaFittingServices.All(s => serviceIdentificationLookUp.Contains(s)))
                {
                    isFittingServiceAvailable = true;
                }
                else if (serviceIdentificationLookUp.Contains("4F6CF751-176C-4DE1-A25E-D218F1901CCF"))
                {
                    isDetectInfoServiceAvailable = true;
                }

                // On completion every reported service is cached through AddService, which
                // replaces any inner characteristic map built earlier for that service.
                if (isFittingServiceAvailable || isUtlServiceAvailable || isDetectInfoServiceAvailable)
                {
                    if (currentPeripheral?.Services != null)
                    {
                        foreach (var service in currentPeripheral.Services)
                        {
                            AddService(service);
                        }
                    }

                    taskWithTimeOut.Complete();
                }
                else
                {
                    // The message reaches the caller as a MediumException with DEVICE_BLE_ERROR.
                    taskWithTimeOut.SetFail($"Not all expected services where discovered by servicediscovery for {currentPeripheral?.Identifier}.");
                }
            }

            // A disconnect during discovery fails the wait through the shared helper instead of
            // leaving it to the 12,000 ms timeout.
            void DisconnectedPeripheral(object? sender, PeripheralErrorEventArgs args)
            {
                HandleDisconnectedPeripheralForTask(taskWithTimeOut, args?.Peripheral, args?.Error, "Discover services");
            }

            return taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction);
        }

        /// <inheritdoc />
        public async Task DiscoverCharacteristicsAsync(IDictionary<string, IEnumerable<string>> characteristicUuidsByServiceUuid)
        {
            HandleDisposed(nameof(DiscoverCharacteristicsAsync));
            // One wait covers every requested service. Each service produces its own callback, and
            // the wait completes on the first callback after which all requested UUIDs are found
            // in the cache.
            var taskWithTimeOut = new TaskWithTimeOut(Logger, Port, nameof(DiscoverCharacteristicsAsync), SupervisionTimeoutInMilliseconds);

            void PreAction()
            {
                currentPeripheral.DiscoveredCharacteristic += OnDiscoveredCharacteristic;
                bluetoothLEController.CentralManager.DisconnectedPeripheral += DisconnectedPeripheral;
            }

            void Action()
            {
                // A requested service that the peripheral does not list is only warned about. Its
                // characteristics can then never be cached, so unless another rule below ends the
                // wait, it runs into the 12,000 ms timeout.
                foreach (var kvp in characteristicUuidsByServiceUuid)
                {
                    var serviceUuid = kvp.Key;
                    var characteristics = kvp.Value;
                    var service = currentPeripheral.Services.FirstOrDefault(s => s.Uuid.Equals(serviceUuid, StringComparison.OrdinalIgnoreCase));
                    if (service != null)
                    {
                        currentPeripheral.DiscoverCharacteristics(characteristics.ToArray(), service);
                    }
                    else
                    {
                        Logger?.Warn($"{nameof(DiscoverCharacteristicsAsync)}: {nameof(characteristicUuidsByServiceUuid)} is out of sync wich actual services on {nameof(currentPeripheral)}");
                    }
                }
            }

            void PostAction()
            {
                currentPeripheral.DiscoveredCharacteristic -= OnDiscoveredCharacteristic;
                bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
            }

            void OnDiscoveredCharacteristic(object? sender, ServiceEventArgs args)
            {
                // Disposal fails the wait, but the callback still continues. TaskCompletionSource
                // keeps only its first outcome, so a later Complete in the same callback has no
                // effect.
                if (disposed || disposing)
                {
                    taskWithTimeOut.SetFail($"{nameof(BluetoothLEDevice)} on port {currentPeripheral?.Identifier} was disposed. unable to continue in callback method: DiscoveredCharacteristic", default);
                }

                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.DiscoveredCharacteristic", Port));
                Logger?.Debug(() => $"Characteristics discovered on port {Port}, count: {args.Service.Characteristics.Count()}");

                // An error likewise fails the task, and the characteristics reported with it are
                // still merged into the cache below.
                if (args.Error != null)
                {
                    RaiseGattErrorOccurred(args.Error, "Discovered Characteristic");
                    taskWithTimeOut.SetFail(args.Error);
                }

                // The result is false only when the service UUID or the list was missing, an entry
                // had an empty UUID, or an exception occurred. It decides below whether an
                // incomplete result keeps waiting or fails.
                var expectedNumberOfCharacteristicsReceived = AddCharacteristics(args.Service.Uuid, args.Service.Characteristics);
                var allCharacteristicsAreDiscovered = true;
                notDiscoveredCharacteristics.Clear();

                // Checks every requested pair against the cache, not just this callback's service,
                // so with two services the first callback usually leaves the wait open and the
                // second completes it. Empty UUID lists, as passed by TryFindCharacteristicAsync
                // and GetGattCharacteristicsForServiceAsync, leave allCharacteristicsAreDiscovered
                // true, so the first callback completes the wait.
                foreach (var kvp in characteristicUuidsByServiceUuid)
                {
                    var serviceUuid = kvp.Key;
                    foreach (var characteristicUuid in kvp.Value)
                    {
                        allCharacteristicsAreDiscovered &= TryFindDiscoveredCharacteristic(serviceUuid, characteristicUuid, out _);
                    }
                }

                if (allCharacteristicsAreDiscovered)
                {
                    taskWithTimeOut.Complete();
                }
                else
                {
                    // If any missing UUID is one of the three legacy ones, the wait completes even
                    // when other requested UUIDs are still missing; using such a characteristic
                    // later throws in FindCharacteristicAsync. Otherwise a clean merge keeps
                    // waiting for more callbacks, and a failed merge fails the wait at once.
                    if (notDiscoveredCharacteristics != null &&
                        notDiscoveredCharacteristics.Any(n => legacyAbsentCharacteristics.Any(m => m == n)))
                    {
                        Logger?.Debug(() => $"Legacy absent characteristics on port {Port}, count: {notDiscoveredCharacteristics.Count}");
                        taskWithTimeOut.Complete();
                    }
                    else if (expectedNumberOfCharacteristicsReceived)
                    {
                        Logger?.Debug(() => $"Some characteristics are not discovered yet on port {Port}, expected count: {characteristicUuidsByServiceUuid.Count}");
                    }
                    else
                    {
                        taskWithTimeOut.SetFail($"Adding characteristics failed, some characteristics are not discovered yet on port {Port}, expected count: {characteristicUuidsByServiceUuid.Count}", default);
                    }
                }
            }

            void DisconnectedPeripheral(object? sender, PeripheralErrorEventArgs args)
            {
                HandleDisconnectedPeripheralForTask(taskWithTimeOut, args?.Peripheral, args?.Error, "Discover characteristic");
            }

            await taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction).ConfigureAwait(false);
        }

        /// <summary>
        /// Throws InvalidOperationException for the first requested characteristic that is not in
        /// the cache, and never runs discovery itself. As a side effect, each missing UUID of a
        /// known service is appended to notDiscoveredCharacteristics.
        /// </summary>
        public void ValidatePrerequisite(IDictionary<string, IEnumerable<string>> characteristicUuidsByServiceUuid)
        {
            foreach (var keyValuePair in characteristicUuidsByServiceUuid)
            {
                var serviceUuid = keyValuePair.Key;
                var characteristics = keyValuePair.Value;
                foreach (var characteristic in characteristics)
                {
                    if (!TryFindDiscoveredCharacteristic(serviceUuid, characteristic, out _))
                    {
                        throw new InvalidOperationException(FormattableString.Invariant($"Could not find characteristic {characteristic}"));
                    }
                }
            }
        }

        /// <summary>
        /// A missing service returns false without recording anything; only a missing
        /// characteristic of a known service is recorded. Characteristic lookups ignore case only
        /// when the inner map was created by AddCharacteristics.
        /// </summary>
        private bool TryFindDiscoveredCharacteristic(string serviceUuid, string characteristicUuidFull, out ICBCharacterteristic? characteristic)
        {
            if (!characteristicsByServiceUuid.TryGetValue(serviceUuid, out ConcurrentDictionary<string, ICBCharacterteristic>? discoveredCharacteristics))
            {
                characteristic = null;
                return false;
            }

            if (!discoveredCharacteristics.TryGetValue(characteristicUuidFull, out characteristic))
            {
                notDiscoveredCharacteristics.Add(characteristicUuidFull);
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public string[] GetGattServiceUids()
        {
            // A snapshot of the cached service UUIDs. Services appear here only after discovery or
            // after the cached path in DoDiscoverServiceAsync.
            return characteristicsByServiceUuid.Keys.ToArray();
        }

        /// <inheritdoc />
        public Task<string[]> GetGattServiceUidsAsync()
        {
            // Returns the synchronous result wrapped in an already completed task.
            return Task.FromResult(GetGattServiceUids());
        }

        /// <inheritdoc />
        public async Task<string[]> GetGattCharacteristicsForServiceAsync(string serviceUuid)
        {
            HandleDisposed(nameof(GetGattCharacteristicsForServiceAsync));
            if (!characteristicsByServiceUuid.TryGetValue(serviceUuid, out var characteristics))
            {
                Logger?.Warn($"{nameof(BluetoothLEDevice)}.{nameof(GetGattCharacteristicsForServiceAsync)}: Tried to get characteristics for service uuid {serviceUuid}. but service was not found!");
                return Array.Empty<string>();
            }

            // An empty inner map, as AddService leaves for a service reported without
            // characteristics, triggers characteristic discovery for that service before
            // answering.
            if (!characteristics.Any())
            {
                await DiscoverCharacteristicsAsync(new Dictionary<string, IEnumerable<string>> { { serviceUuid, Array.Empty<string>() } }).ConfigureAwait(false);
                if (characteristicsByServiceUuid.TryGetValue(serviceUuid, out characteristics))
                {
                    return characteristics.Values.Select(c => c.Uuid).ToArray();
                }

                Logger?.Warn($"{nameof(BluetoothLEDevice)}.{nameof(GetGattCharacteristicsForServiceAsync)}: Tried to get characteristics for service uuid {serviceUuid}. but service was not found!");
                return Array.Empty<string>();
            }

            return characteristics.Values.Select(c => c.Uuid).ToArray();
        }

        /// <inheritdoc />
        public async Task<int> GetRssiAsync()
        {
            // Reads the RSSI with the default 12,000 ms window. Unlike most public members it has
            // no disposal check. The callback writes value through the closure, and it is returned
            // after the wait.
            var taskWithTimeOut = new TaskWithTimeOut(Logger, Port, nameof(GetRssiAsync), SupervisionTimeoutInMilliseconds);
            var value = 0;

            void PreAction()
            {
                currentPeripheral.RssiUpdated += OnUpdatedRssi;
                bluetoothLEController.CentralManager.DisconnectedPeripheral += DisconnectedPeripheral;
            }

            void Action()
            {
                currentPeripheral.GetRssi();
            }

            void PostAction()
            {
                currentPeripheral.RssiUpdated -= OnUpdatedRssi;
                bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
            }

            void OnUpdatedRssi(object? sender, RssiEventArgs args)
            {
                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.UpdatedRssiLocalScope", Port));
                // After an error the callback still assigns value and calls Complete. The task
                // already holds the failure, so that Complete has no effect and the caller sees
                // the exception.
                if (args.Error != null)
                {
                    RaiseGattErrorOccurred(args.Error, "Get RSSI");
                    taskWithTimeOut.SetFail(args.Error);
                }

                Logger?.Debug(() => "Succesfully read rssi: " + string.Join(", ", args.Rssi));

                value = args.Rssi;
                taskWithTimeOut.Complete();
            }

            void DisconnectedPeripheral(object? sender, PeripheralErrorEventArgs args)
            {
                HandleDisconnectedPeripheralForTask(taskWithTimeOut, args?.Peripheral, args?.Error, "Get RSSI");
            }

            await taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction).ConfigureAwait(false);

            return value;
        }

        /// <summary>
        /// Merges and never removes: entries for other UUIDs stay, and an entry with the same UUID
        /// is replaced by the new object. An inner map created here uses a case-insensitive
        /// comparer.
        /// </summary>
        private bool AddCharacteristics(string serviceUuid, IEnumerable<ICBCharacterteristic>? characteristics)
        {
            var addCharacteristicsSucceeded = true;
            try
            {
                if (!string.IsNullOrEmpty(serviceUuid))
                {
                    var sub = characteristicsByServiceUuid.GetOrAdd(serviceUuid, _ => new ConcurrentDictionary<string, ICBCharacterteristic>(StringComparer.OrdinalIgnoreCase));
                    if (characteristics is not null)
                    {
                        foreach (var characteristic in characteristics)
                        {
                            if (!string.IsNullOrEmpty(characteristic.Uuid))
                            {
                                sub.AddOrUpdate(characteristic.Uuid, characteristic, (_, _) => characteristic);
                            }
                            else
                            {
                                addCharacteristicsSucceeded = false;
                                Logger?.Error("Could not add a Characteristic for serviceUuid: " + serviceUuid +
                                              ". Characteristic.Uuid is null or empty");
                                // The loop stops at the first characteristic with an empty UUID;
                                // the ones before it have already been added.
                                break;
                            }
                        }
                    }
                    else
                    {
                        addCharacteristicsSucceeded = false;
                        Logger?.Error("Could not add Characteristics for serviceUuid: " + serviceUuid +
                                      ". Provided list of Characteristics is null");
                    }
                }
                else
                {
                    addCharacteristicsSucceeded = false;
                    Logger?.Error("Could not add Characteristics. Provided serviceUuid is null or empty");
                }
            }
            catch (Exception ex)
            {
                addCharacteristicsSucceeded = false;
                Logger?.Error("Exception caught trying to add Characteristics.", ex);
            }

            return addCharacteristicsSucceeded;
        }

        /// <summary>
        /// Replaces the whole inner map for the service with one built from its current
        /// characteristics, so entries merged earlier by AddCharacteristics are dropped if the
        /// service no longer lists them. ToDictionary throws ArgumentException on duplicate UUIDs,
        /// and the new map uses the default case-sensitive comparer.
        /// </summary>
        private void AddService(ICBService? service)
        {
            if (service == null)
            {
                return;
            }

            var characteristics = service.Characteristics == null
                ? new ConcurrentDictionary<string, ICBCharacterteristic>()
                : new ConcurrentDictionary<string, ICBCharacterteristic>(service.Characteristics.ToDictionary(kvp => kvp.Uuid, kvp => kvp));

            characteristicsByServiceUuid.AddOrUpdate(service.Uuid, characteristics, (_, _) => characteristics);
        }

        /// <summary>
        /// The read is queued in PreAction, before ReadValue is issued, so a response delivered on
        /// another thread in between still finds its entry. The default 12,000 ms window applies,
        /// and a disconnect of this peripheral fails the read earlier.
        /// </summary>
        private async Task<byte[]> DoReadCharacteristicValue(ICBCharacterteristic characteristic)
        {
            var taskWithTimeOut = new TaskWithTimeOut<byte[]>(Logger, Port, nameof(DoReadCharacteristicValue));
            var pendingReads = pendingCharacteristicReads.GetOrAdd(characteristic.Uuid, _ => new BlockingCollection<TaskWithTimeOut<byte[]>>(1));

            void PreAction()
            {
                // Add blocks the calling thread while another read of the same characteristic UUID
                // is queued. Once Dispose has called CompleteAdding, Add throws
                // InvalidOperationException instead.
                pendingReads.Add(taskWithTimeOut);
                bluetoothLEController.CentralManager.DisconnectedPeripheral += DisconnectedPeripheral;
            }

            void Action()
            {
                currentPeripheral.ReadValue(characteristic);
            }

            void PostAction()
            {
                bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
                // This removes the queued read when no response took it, so the capacity-1 slot is
                // free for the next read and a late update is not matched to a read that has
                // ended. When the response arrived, UpdatedCharacteristicValue has already taken
                // the entry and nothing is removed here.
                lock (pendingReads)
                {
                    if (pendingReads.Contains(taskWithTimeOut) && pendingReads.TryTake(out _))
                    {
                        Logger?.Warn($"The read response for characteristic {characteristic.Uuid} was not handled within the allocated time");
                    }
                }
            }

            void DisconnectedPeripheral(object? sender, PeripheralErrorEventArgs args)
            {
                HandleDisconnectedPeripheralForTask(taskWithTimeOut, args?.Peripheral, args?.Error, "Read characteristic");
            }

            return await taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction).ConfigureAwait(false);
        }

        /// <summary>
        /// The maximum payload for writes without response, plus 3. For example, a reported 20
        /// gives Mtu 23 and a reported 182 gives 185. A failure is only logged, and Mtu then keeps
        /// its previous value.
        /// </summary>
        private void NegotiateMtu()
        {
            try
            {
                Mtu = currentPeripheral.GetMaximumWriteValueLength(CharacteristicWriteType.WithoutResponse);

                // +3 matching the buffer given in the fitting gatt, set by the device
                Mtu = Mtu + 3;

                Logger?.Debug(() => $"The negotiated ATT MTU is: {Mtu}");
            }
            catch (Exception e)
            {
                Logger?.Error($"Failed to negotiate MTU", e);
            }
        }

        /// <summary>
        /// Lifelong handler attached in the constructor. It raises the Connected status on every
        /// connect event of this peripheral, whoever started that connection.
        /// </summary>
        private void ConnectedPeripheral(object? sender, PeripheralEventArgs args)
        {
            using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(ConnectedPeripheral)}", Port));
            if (args.Peripheral.Equals(currentPeripheral))
            {
                RaiseConnectionStateChanged(args.Peripheral, Bluetooth.ConnectionStatus.Connected, () => FormattableString.Invariant($"{nameof(ConnectedPeripheral)}: Peripheral:{args.Peripheral?.Identifier}"));
            }
        }

        /// <summary>
        /// Member handler that ConnectAsync attaches. It runs on every disconnect of this
        /// peripheral, including the one started by DisconnectAsync, where the disconnecting flag
        /// suppresses the error-free GATT report.
        /// </summary>
        private void DisconnectedPeripheral(object? sender, PeripheralErrorEventArgs args)
        {
            using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(DisconnectedPeripheral)}", Port));
            if (args.Peripheral.Equals(currentPeripheral))
            {
                ConnectionStatus connectionStatus = ConnectionStatus.Disconnected;
                // Only a ConnectionTimeout in the CBError domain changes the status. Every other
                // error, and an error-free disconnect, reports Disconnected.
                if (args.Error?.Code == (int)CBError.ConnectionTimeout && args.Error.ErrorDomain == ErrorDomain.CBError)
                {
                    connectionStatus = ConnectionStatus.ConnectionTimeout;
                }

                // Raised first, so listeners see the GATT error before the status change. With a
                // null error, the call goes through the disconnecting and Bluetooth-off checks.
                RaiseGattErrorOccurred(args.Error, "Device disconnected");
                RaiseConnectionStateChanged(
                    args.Peripheral,
                    connectionStatus,
                    () => FormattableString.Invariant($"{nameof(DisconnectedPeripheral)}: Peripheral:{args.Peripheral?.Identifier}{(args.Error != null ? $", Error {args.Error.Code}: {args.Error}" : string.Empty)}"),
                    PreAction);

                // Resets authentication only on a timeout. It runs after
                // RaiseConnectionStateChanged has cleared initialized and before
                // ConnectionStateChanged is raised.
                void PreAction()
                {
                    if (connectionStatus == ConnectionStatus.ConnectionTimeout)
                    {
                        FittingService?.ResetAuthentication();
                    }
                }
            }
        }

        /// <summary>
        /// A null error stands for a disconnect or adapter event without details; a non-null error
        /// is mapped by its domain.
        /// </summary>
        private void RaiseGattErrorOccurred(IPeripheralError? error, string context)
        {
            if (error == null)
            {
                // Disconnection was split into 2 events: DisconnectedFromDevice (if disconnecting) and RaiseGattErrorOccurred (if not disconnecting).
                if (!disconnecting && !OverwriteErrorOnBtOff())
                {
                    // Code 0 with DEVICE_DISCONNECTED is raised only when no disconnect is in
                    // progress and the adapter is not powered off. Because of short-circuiting,
                    // the adapter state is queried only when not disconnecting, and the
                    // powered-off case raises its own event inside OverwriteErrorOnBtOff.
                    GattErrorOccurred?.Invoke(this, new DeviceGattErrorEventArgs(0, "Device disconnected", ErrorId.DEVICE_DISCONNECTED, "Device disconnected", Port));
                }
            }
            else
            {
                // There exists triple enum for error codes in iOS and Android.
                // DeviceGattErrorEventArgs only contains int for error code
                // XamarinGattErrorController holds tuple of iOS and Android error codes
                // MediumLibException holds general error id enum and extends Exception
                var idCode = error.ErrorDomain switch
                {
                    ErrorDomain.CBAttError => BAttErrorToErrorId.TryGetValue(error.Code, out var errorId) ? errorId : ErrorId.DEVICE_DISCONNECTED,
                    ErrorDomain.CBError => CBErrorToErrorId.TryGetValue(error.Code, out var errorId) ? errorId : ErrorId.DEVICE_DISCONNECTED,
                    _ => ErrorId.DEVICE_DISCONNECTED,
                };
                // The CBAtt table above is empty, so every CBAttError becomes DEVICE_DISCONNECTED,
                // although the device's code and message are still passed on. A CBError with code
                // 6 maps to DEVICE_CONNECTION_TIMEOUT. An unlisted CBError code, or any other
                // domain, maps to DEVICE_DISCONNECTED.
                GattErrorOccurred?.Invoke(this, new DeviceGattErrorEventArgs(error.Code, error.Message, idCode, context, Port));
            }
        }

        /// <summary>
        /// Queries the adapter state and blocks the calling thread until it arrives; Task.Run keeps
        /// the wait from resuming on the caller's context. When the adapter is powered off, it
        /// clears initialized, raises DEVICE_BLUETOOTH_OFF in place of the generic disconnect event
        /// and returns true.
        /// </summary>
        private bool OverwriteErrorOnBtOff()
        {
            if (bluetoothLEController.CentralManager != null)
            {
                CentralManagerState result = Task.Run(async () => await bluetoothLEController.CentralManager.GetStateAsync().ConfigureAwait(false)).GetAwaiter().GetResult();
                Logger?.Debug(() => $"BT status {result}");
                if (result == CentralManagerState.PoweredOff)
                {
                    initialized = false;
                    Logger?.Debug(() => "Gatt error intercepted and changed to GattConnectionFailed because BT is powered off");
                    GattErrorOccurred?.Invoke(this, new DeviceGattErrorEventArgs(133, "Bluetooth is turned off", ErrorId.DEVICE_BLUETOOTH_OFF, "Device disconnected", Port));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only PoweredOff and Resetting are handled; every other adapter state changes nothing
        /// here.
        /// </summary>
        private void UpdateState(object? sender, UpdatedStateEventArgs args)
        {
            using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(UpdateState)}", Port));
            switch (args.State)
            {
                case CentralManagerState.PoweredOff:
                    // Raises the status change and resets authentication before it, then sends an
                    // error-free GATT report. If the adapter then still reports PoweredOff, that
                    // report becomes DEVICE_BLUETOOTH_OFF through OverwriteErrorOnBtOff.
                    RaiseConnectionStateChanged(
                        currentPeripheral,
                        ConnectionStatus.BluetoothDisabled,
                        () => "Bluetooth is turned off",
                        () => FittingService?.ResetAuthentication());
                    RaiseGattErrorOccurred(null, "Bluetooth is turned off");
                    break;
                case CentralManagerState.Resetting:
                    RaiseConnectionStateChanged(
                        currentPeripheral,
                        ConnectionStatus.ConnectionError,
                        () => "Bluetooth server is resetting.",
                        () => FittingService?.ResetAuthentication());
                    RaiseGattErrorOccurred(null, "Bluetooth server is resetting.");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The single place where a non-Connected status clears initialized. The optional action
        /// runs after that and before listeners are invoked. Events naming another peripheral, or
        /// no peripheral, are dropped.
        /// </summary>
        private void RaiseConnectionStateChanged(IPeripheral? peripheral, Bluetooth.ConnectionStatus status, Func<string> messageFunc, Action? preAction = null)
        {
            if (peripheral != null && peripheral.Equals(currentPeripheral))
            {
                Logger?.Debug(messageFunc);
                if (status is not Bluetooth.ConnectionStatus.Connected)
                {
                    initialized = false;
                }

                if (preAction != null)
                {
                    preAction();
                }

                ConnectionStateChanged?.Invoke(this, new DeviceConnectionStatusChangedEventArgs(status));
            }
        }

        /// <summary>
        /// Turns a failed lookup into InvalidOperationException, so callers never get null back
        /// from this method.
        /// </summary>
        private async Task<ICBCharacterteristic?> FindCharacteristicAsync(string serviceUuid, string characteristicUuidFull)
        {
            var (success, characteristic) = await TryFindCharacteristicAsync(serviceUuid, characteristicUuidFull).ConfigureAwait(false);
            if (!success)
            {
                throw new InvalidOperationException($"Could not find characteristic {characteristicUuidFull}, for service {serviceUuid}.");
            }

            return characteristic;
        }

        /// <summary>
        /// An unknown service is never discovered here; only a known service with an empty map
        /// triggers DiscoverCharacteristicsAsync, after which the lookup runs once more. Example: a
        /// service is cached without characteristics and X is requested, so discovery runs,
        /// completes on its first callback, and then X is looked up in the refreshed map.
        /// </summary>
        private async Task<(bool Success, ICBCharacterteristic? characteristic)> TryFindCharacteristicAsync(string serviceUuid, string characteristicUuidFull)
        {
            if (!characteristicsByServiceUuid.TryGetValue(serviceUuid, out var characteristics))
            {
                return (false, null);
            }

            if (!characteristics.Any())
            {
                await DiscoverCharacteristicsAsync(new Dictionary<string, IEnumerable<string>> { { serviceUuid, Array.Empty<string>() } }).ConfigureAwait(false);
                if (!characteristicsByServiceUuid.TryGetValue(serviceUuid, out characteristics))
                {
                    return (false, null);
                }
            }

            if (!characteristics.TryGetValue(characteristicUuidFull, out ICBCharacterteristic? characteristic))
            {
                return (false, null);
            }

            return (true, characteristic);
        }

        /// <summary>
        /// Fire-and-forget write: it requires initialized, logs the payload bytes and returns a
        /// completed task. When requested, the performance sensor is disposed as the method
        /// returns.
        /// </summary>
        private Task WriteWithoutResponseAsync(byte[] data, ICBCharacterteristic? characteristic, bool shouldLogPerformance)
        {
            ArgumentNullException.ThrowIfNull(data, nameof(data));
            // initialized is set only at the end of ConnectAsync, so writes issued before then,
            // for example while the fitting service is being created, throw here.
            if (!initialized)
            {
                throw new InvalidOperationException("Fitting service is not initialized");
            }

            using var performanceSensor = shouldLogPerformance ? Logger?.CreatePerformanceSensor("MediumService.BLE", $"Write fitting data for port {Port} and characteristic ({characteristic?.Uuid})") : null;
            Logger?.Debug(() => $"Write data ({string.Join(", ", data)}) for port {Port} and characteristic ({characteristic?.Uuid})");

            currentPeripheral.WriteValue(data, characteristic, CharacteristicWriteType.WithoutResponse);
            performanceSensor?.Step($"Data for port {Port} and characteristic {characteristic?.Uuid} has been written");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Waits for the write callback within the 12,000 ms window. An ATT failure becomes
        /// AttResponse.Error with the code cast to byte, so code 3 gives 3. Timeouts and all other
        /// exceptions propagate to the caller.
        /// </summary>
        private async Task<AttResponse> WriteWithResponseAsync(byte[] data, ICBCharacterteristic? characteristic, bool shouldLogPerformance)
        {
            ArgumentNullException.ThrowIfNull(data, nameof(data));
            if (!initialized)
            {
                throw new InvalidOperationException("No services initialized");
            }

            using var performanceSensor = shouldLogPerformance ? Logger?.CreatePerformanceSensor("MediumService.BLE", $"Write with response for port {Port} and characteristic ({characteristic?.Uuid})") : null;

            void WriteData()
            {
                Logger?.Debug(() => $"Write data with response ({string.Join(", ", data)}) for port {Port} and characteristic ({characteristic?.Uuid})");
                currentPeripheral.WriteValue(data, characteristic, CharacteristicWriteType.WithResponse);
            }

            var taskWithTimeout = new TaskWithTimeOut(Logger, Port, nameof(WriteWithResponseAsync), SupervisionTimeoutInMilliseconds);

            // No disconnect handler is attached here, so a lost link ends the wait only through
            // the timeout. Any WroteCharacteristicValue event completes or fails this wait,
            // because it is not matched against the characteristic.
            void PreAction()
            {
                currentPeripheral.WroteCharacteristicValue += OnWroteCharacteristicValue;
            }

            void PostAction()
            {
                currentPeripheral.WroteCharacteristicValue -= OnWroteCharacteristicValue;
            }

            void OnWroteCharacteristicValue(object? sender, ErrorEventArgs e)
            {
                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.WroteCharacteristicValueLocal", Port));
                // A non-null error whose IsSuccess is true counts as success, the same as no error
                // at all.
                if (e?.Error is { IsSuccess: false } error)
                {
                    // The AttErrorResponseException is caught below and turned into a return
                    // value.
                    taskWithTimeout.SetFail(new AttErrorResponseException(error.Message, (byte)error.Code));
                }
                else
                {
                    taskWithTimeout.Complete();
                }
            }

            try
            {
                await taskWithTimeout.ExecuteAsync(PreAction, WriteData, PostAction).ConfigureAwait(false);
                return AttResponse.Success();
            }
            catch (AttErrorResponseException e)
            {
                return AttResponse.Error(e.AttErrorCode);
            }
        }

        /// <inheritdoc/>
        public Task EnsureNotificationsEnabledAsync(string serviceUuid, IEnumerable<string> characteristicUuids)
        {
            // Unlike SetNotificationsAsync, this runs no discovery and silently skips unknown
            // characteristics. A missing service only logs a warning.
            HandleDisposed(nameof(EnsureNotificationsEnabledAsync));
            if (!characteristicsByServiceUuid.TryGetValue(serviceUuid, out var characteristicsForService))
            {
                Logger?.Warn(() => "Trying to enable notifications, but service with UUID " + serviceUuid + " is missing.");
                return Task.CompletedTask;
            }

            var characteristicsToModifyNotificationStateOn = new List<ICBCharacterteristic>();
            foreach (var uuid in characteristicUuids)
            {
                if (characteristicsForService.TryGetValue(uuid, out var characteristicsToAdd))
                {
                    characteristicsToModifyNotificationStateOn.Add(characteristicsToAdd);
                }
            }

            var tasks = characteristicsToModifyNotificationStateOn.Select(EnableNotificationsAsync);
            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// A characteristic that is already notifying needs nothing. The timeout of -1 arms no
        /// timer, so the wait ends only on the notification-state callback for this characteristic,
        /// on a non-Connected status event, or on a failure in Action.
        /// </summary>
        private Task EnableNotificationsAsync(ICBCharacterteristic? characteristic)
        {
            ArgumentNullException.ThrowIfNull(characteristic, nameof(characteristic));
            if (characteristic.IsNotifying.HasValue && characteristic.IsNotifying.Value)
            {
                return Task.CompletedTask;
            }

            var taskWithTimeOut = new TaskWithTimeOut(Logger, Port, nameof(EnableNotificationsAsync), -1);

            void PreAction()
            {
                currentPeripheral.UpdatedNotificationState += OnUpdatedNotificationState;
                // Subscribing to this class's own ConnectionStateChanged event lets a disconnect
                // report fail the otherwise unbounded wait.
                ConnectionStateChanged += OnConnectionStateChanged;
            }

            void Action()
            {
                // IsReady waits on connectionStateSlim, so this line blocks while ConnectAsync
                // holds the semaphore.
                if (IsReady)
                {
                    currentPeripheral.SetNotifyValue(true, characteristic);
                }
                else
                {
                    taskWithTimeOut.SetFail("Cannot set notification if peripheral is disconnected");
                }
            }

            void PostAction()
            {
                currentPeripheral.UpdatedNotificationState -= OnUpdatedNotificationState;
                ConnectionStateChanged -= OnConnectionStateChanged;
            }

            void OnUpdatedNotificationState(object? sender, CharacteristicEventArgs args)
            {
                using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.StateChanged", Port));
                // Callbacks for other characteristics are ignored, so several enables can run at
                // once, each waiting for its own UUID.
                if (!string.Equals(args.Characterteristic.Uuid, characteristic.Uuid, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                if (args.Error != null)
                {
                    // InsufficientEncryption in the ATT domain only gets its own log line; it
                    // still fails the task like any other error.
                    if (args.Error.Code == (int)AttErrorCode.InsufficientEncryption && args.Error.ErrorDomain == ErrorDomain.CBAttError)
                    {
                        Logger?.Debug(() => $"Notifications not enabled for port {Port} and characteristic {characteristic.Uuid} because of error {args.Error.Code}");
                    }
                    else
                    {
                        Logger?.Debug(() => FormattableString.Invariant($"StateChanged returned error for device '{currentPeripheral}' on port '{Port}':{Environment.NewLine}{args.Error.Message}{Environment.NewLine}Code: {args.Error.Code}"));
                    }

                    taskWithTimeOut.SetFail(args.Error);
                }
                else
                {
                    Logger?.Debug(() => $"Notifications enabled for port {Port} and characteristic {characteristic.Uuid}");
                    taskWithTimeOut.Complete();
                }
            }

            void OnConnectionStateChanged(object? sender, DeviceConnectionStatusChangedEventArgs e)
            {
                if (e.NewConnectionStatus != Bluetooth.ConnectionStatus.Connected)
                {
                    using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(OnConnectionStateChanged)}", Port));
                    // Reports a GATT error built from the status event's GattStatusCode in the
                    // CBError domain before failing, so listeners also get an error event for the
                    // interrupted change.
                    RaiseGattErrorOccurred(new PeripheralError(e.GattStatusCode, string.Empty, ErrorDomain.CBError), $"{nameof(EnableNotificationsAsync)}");
                    taskWithTimeOut.SetFail($"Connection state changed to: {e.NewConnectionStatus} while notifications are beeing changed, while processing {nameof(EnableNotificationsAsync)} for characteristic {characteristic?.Uuid}");
                }
            }

            return taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction);
        }

        /// <summary>
        /// Acts only when IsNotifying is true; false or an unknown value returns a completed task.
        /// The wait is capped at 1,000 ms, and its log prefix reads EnableNotificationsAsync.
        /// </summary>
        private Task DisableNotificationsAsync(ICBCharacterteristic? characteristic)
        {
            if (characteristic?.IsNotifying is true)
            {
                var taskWithTimeOut = new TaskWithTimeOut(Logger, Port, nameof(EnableNotificationsAsync), 1000);

                void PreAction()
                {
                    currentPeripheral.UpdatedNotificationState += OnUpdatedNotificationState;
                    ConnectionStateChanged += OnConnectionStateChanged;
                }

                void Action()
                {
                    if (IsReady)
                    {
                        currentPeripheral.SetNotifyValue(false, characteristic);
                    }
                    else
                    {
                        taskWithTimeOut.SetFail("Cannot disable notification if peripheral is disconnected");
                    }
                }

                void PostAction()
                {
                    currentPeripheral.UpdatedNotificationState -= OnUpdatedNotificationState;
                    ConnectionStateChanged -= OnConnectionStateChanged;
                }

                void OnUpdatedNotificationState(object? sender, CharacteristicEventArgs args)
                {
                    using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.StateChanged", Port));
                    if (!string.Equals(args.Characterteristic.Uuid, characteristic.Uuid, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    if (args.Error != null)
                    {
                        Logger?.Debug(() => FormattableString.Invariant($"StateChanged returned error for device '{currentPeripheral}' on port '{Port}':{Environment.NewLine}{args.Error.Message}{Environment.NewLine}Code: {args.Error.Code}"));
                        taskWithTimeOut.SetFail(args.Error);
                    }
                    else
                    {
                        Logger?.Debug(() => $"Notifications disabled for port {Port} and characteristic {characteristic.Uuid}");
                        taskWithTimeOut.Complete();
                    }
                }

                void OnConnectionStateChanged(object? sender, DeviceConnectionStatusChangedEventArgs e)
                {
                    if (e.NewConnectionStatus != Bluetooth.ConnectionStatus.Connected)
                    {
                        using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(OnConnectionStateChanged)}", Port));
                        RaiseGattErrorOccurred(new PeripheralError(e.GattStatusCode, string.Empty, ErrorDomain.CBError), $"{nameof(DisableNotificationsAsync)}");
                        taskWithTimeOut.SetFail($"Connection state changed to: {e.NewConnectionStatus} while notifications are being changed, while processing {nameof(DisableNotificationsAsync)} for characteristic {characteristic?.Uuid}.");
                    }
                }

                return taskWithTimeOut.ExecuteAsync(PreAction, Action, PostAction);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Shared disconnect rule for pending waits. It fails the task only when the event's
        /// peripheral is the current one and that peripheral's State is already Disconnected. A
        /// null peripheral on either side fails it with an "Unexpected" message, and disconnects of
        /// other peripherals are ignored.
        /// </summary>
        private void HandleDisconnectedPeripheralForTask<T>(TaskWithTimeOut<T> taskWithTimeOut, IPeripheral? peripheral, IPeripheralError? error, string context)
        {
            using var _ = Logger?.SetScopedContext(new LoggingScope($"{nameof(BluetoothLEDevice)}.{nameof(HandleDisconnectedPeripheralForTask)}", Port));
            if (peripheral == null)
            {
                taskWithTimeOut.SetFail($"{nameof(HandleDisconnectedPeripheralForTask)}: Unexpected - Peripheral is null");
            }
            else if (currentPeripheral == null)
            {
                taskWithTimeOut.SetFail($"{nameof(HandleDisconnectedPeripheralForTask)}: Unexpected - CurrentPeripheral is null");
            }
            else if (peripheral.Equals(currentPeripheral) && currentPeripheral.State == PeripheralState.Disconnected && currentPeripheral.State == PeripheralState.Disconnected)
            {
                // An error is both reported to listeners and used as the failure. An error-free
                // disconnect fails the task with a MediumException message instead.
                if (error != null)
                {
                    RaiseGattErrorOccurred(error, context);
                    taskWithTimeOut.SetFail(error);
                }
                else
                {
                    taskWithTimeOut.SetFail($"Unable to continue task because peripheral was expected to be in connected state for " + peripheral.Identifier);
                }
            }
        }

        /// <summary>
        /// Does its work only once. The disposing flag is set first, so HandleDisposed rejects
        /// calls during teardown. With false, the method returns without doing anything.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed || this.disposing)
            {
                return;
            }

            if (disposing)
            {
                this.disposing = true;
                try
                {
                    // The semaphore is disposed first, so IsReady and ConnectAsync fail afterwards
                    // with ObjectDisposedException.
                    connectionStateSlim?.Dispose();
                    FittingService?.Dispose();
                    FittingService = null;
                    foreach (var pendingReads in pendingCharacteristicReads)
                    {
                        // CompleteAdding makes further Add calls fail, and Dispose frees each
                        // queue. A read still waiting on its task is not completed here.
                        pendingReads.Value?.CompleteAdding();
                        pendingReads.Value?.Dispose();
                    }
                }
                finally
                {
                    // Handler removal sits in the finally block, so it happens even if disposing
                    // the fitting service throws. The member DisconnectedPeripheral removed here
                    // is the handler that ConnectAsync attached.
                    if (bluetoothLEController?.CentralManager is not null)
                    {
                        bluetoothLEController.CentralManager.ConnectedPeripheral -= ConnectedPeripheral;
                        bluetoothLEController.CentralManager.DisconnectedPeripheral -= DisconnectedPeripheral;
                        bluetoothLEController.CentralManager.UpdatedState -= UpdateState;
                    }

                    if (currentPeripheral is not null)
                    {
                        currentPeripheral.UpdatedCharacterteristicValue -= UpdatedCharacteristicValue;
                    }

                    // Should be disposed by clients
                    currentPeripheral = null;
                    disposed = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Wraps a TaskCompletionSource so that event handlers can complete or fail a waiting
        /// operation. Continuations run asynchronously, so a caller resuming from await does not
        /// run inside the event handler that completed the task. Only the first Complete or SetFail
        /// takes effect.
        /// </summary>
        private class TaskWithTimeOut<T>
        {
            protected readonly ILogger? Logger;
            private readonly string port;
            protected readonly string MessagePrefix;
            private readonly int timeout;
            protected TaskCompletionSource<T> source;

            internal TaskWithTimeOut(ILogger? logger, string port, string messagePrefix, int timeout = SupervisionTimeoutInMilliseconds)
            {
                Logger = logger;
                this.port = port;
                MessagePrefix = messagePrefix;
                this.timeout = timeout;
                source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            }

            /// <summary>
            /// Runs in this order: subscribe, issue the request, arm the timer, then await.
            /// Subscribing first means a callback raised during action is not lost, and the timer
            /// starts only after action returns. postAction runs in finally on every outcome, and a
            /// negative timeout arms no timer.
            /// </summary>
            internal async Task<T> ExecuteAsync(Action preAction, Action action, Action postAction)
            {
                try
                {
                    preAction();
                    action();
                    using var cts = timeout >= 0 ? new CancellationTokenSource(timeout) : new CancellationTokenSource();
                    // On expiry the task fails with a TimeoutException rather than a cancellation.
                    // The registration and the token source are disposed when the await ends.
                    using var _ = cts.Token.Register(() => source.TrySetException(new TimeoutException($"{MessagePrefix} timeout: {timeout}.")));
                    return await source.Task.ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger?.Error($"An exception occurred during {nameof(TaskWithTimeOut)} for {MessagePrefix}.", e);
                    // A TaskCanceledException with a positive timeout is rewrapped with the
                    // timeout in its message. Every other exception, including TimeoutException,
                    // is rethrown unchanged after logging.
                    if (e is TaskCanceledException && timeout > 0)
                    {
                        throw new TaskCanceledException($"{nameof(TaskWithTimeOut)}->{nameof(ExecuteAsync)} timed out. Took longer than {timeout} millisec", e);
                    }

                    throw;
                }
                finally
                {
                    postAction();
                }
            }

            internal void Complete(T result)
            {
                Logger?.Debug(() => $"{MessagePrefix} complete for device on port '{port}'.");
                source.TrySetResult(result);
            }

            internal void SetFail(IPeripheralError? error)
            {
                // A null error still fails the task, as an AttMediumException with
                // DEVICE_BLE_ERROR, code 256 and a generic message.
                var errorCode = error?.Code ?? 256;
                var message = error?.Message ?? "Undefined gatt error occurred";
                var warning = FormattableString.Invariant($"{MessagePrefix} failed for device on port '{port}':{Environment.NewLine}{error?.Message}{Environment.NewLine}Code: {error?.Code}");
                Logger?.Warn(warning);
                source.TrySetException(new AttMediumException(ErrorId.DEVICE_BLE_ERROR, errorCode, message, MessagePrefix, false, warning));
            }

            /// <summary>
            /// Fails with a message-only MediumException carrying DEVICE_BLE_ERROR; the overload
            /// below lets the caller choose the ErrorId.
            /// </summary>
            internal void SetFail(string message)
            {
                Logger?.Warn(message);
                source.TrySetException(new MediumException(ErrorId.DEVICE_BLE_ERROR, false, message));
            }

            internal void SetFail(string message, ErrorId errorId)
            {
                Logger?.Warn(message);
                source.TrySetException(new MediumException(errorId, false, message));
            }

            /// <summary>
            /// Passes the exception through unchanged, which WriteWithResponseAsync relies on to
            /// catch AttErrorResponseException.
            /// </summary>
            internal void SetFail(Exception exception)
            {
                var message = FormattableString.Invariant($"{MessagePrefix} failed for device on port '{port}'");
                Logger?.Warn(message, exception);
                source.TrySetException(exception);
            }
        }

        /// <summary>
        /// Variant without a result, whose Complete() stores true, which callers ignore. It keeps
        /// its own copy of port because the base field is private.
        /// </summary>
        private class TaskWithTimeOut : TaskWithTimeOut<bool>
        {
            private readonly string port;

            internal TaskWithTimeOut(ILogger? logger, string port, string messagePrefix, int timeout = SupervisionTimeoutInMilliseconds)
                : base(logger, port, messagePrefix, timeout)
            {
                this.port = port;
            }

            internal void Complete()
            {
                Logger?.Debug(() => $"{MessagePrefix} complete for device on port '{port}'.");
                source.TrySetResult(true);
            }
        }

        /// <summary>
        /// Repeats the base ExecuteAsync while failures are of type T and retries remain.
        /// retryCount only counts down, so an instance is meant for a single call.
        /// </summary>
        private class TaskWithRetry<T> : TaskWithTimeOut
            where T : Exception
        {
            private readonly int retryDelayInMilliseconds;
            private int retryCount;

            internal TaskWithRetry(ILogger? logger, string port, string messagePrefix, int retryDelayInMilliseconds, int retryCount, int timeout = SupervisionTimeoutInMilliseconds)
                : base(logger, port, messagePrefix, timeout)
            {
                this.retryDelayInMilliseconds = retryDelayInMilliseconds;
                this.retryCount = retryCount;
            }

            /// <summary>
            /// The new modifier hides the base method, so retries happen only when the call goes
            /// through a TaskWithRetry-typed reference, as in DoConnectAsync. Each failed attempt
            /// has already run postAction in the base finally block, and the next loop pass runs
            /// preAction again.
            /// </summary>
            internal new async Task ExecuteAsync(Action preAction, Action action, Action postAction)
            {
                while (true)
                {
                    try
                    {
                        await base.ExecuteAsync(preAction, action, postAction).ConfigureAwait(false);
                        return;
                    }
                    catch (T e) when (retryCount > 0)
                    {
                        retryCount--;
                        Logger?.Warn(FormattableString.Invariant($"{MessagePrefix} failed. Retrying because {e.Message}. Remaining attempts {retryCount}."));
                        // A fresh TaskCompletionSource is needed because the old one keeps its
                        // failure. The handlers capture this object, not the source, so they
                        // complete the new attempt's task.
                        source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    }

                    // The delay runs only after a caught failure, because success returns and
                    // uncaught exceptions leave the loop.
                    await Task.Delay(retryDelayInMilliseconds).ConfigureAwait(false);
                }
            }
        }
    }
}
#pragma warning restore MEN005
