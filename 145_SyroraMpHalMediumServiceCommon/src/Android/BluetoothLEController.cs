/*
 * Manages Android Bluetooth LE for the medium service: it detects hearing-instrument ports,
 * creates device objects, forwards bond and adapter broadcasts, and sets up reconnection
 * monitoring. Initialization turns string settings from MediumConnection into the shared
 * DeviceConnectionParameters and records which bonded devices are known. InitializeAsync must run
 * before scanning, because scanning reads knownDevices and connectionAndRetrySpan. Scanning fills
 * the inherited Devices map in one of two ways: from advertisements through detectFlow, or from
 * the bonded-device list. The scan state fields (isScanning, scanMode, scanningCancellationToken)
 * are shared by StartScanningAsync, StopScanning and CreateGenericDeviceAsync. Reconnection goes
 * to bonded-peripheral status services that are created lazily, plus a strategy container shared
 * with every created device.
 */
namespace Syrora.MpHal.MediumService.Common.Android;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using HearingInstrumentCore.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using OperationExecutor;
using ErrorId = MediumService.ErrorId;

using BleAbstractions;

using MediumService;

using Common.Bluetooth;

using Detection;
using Device;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.LoggingInterface;
using System.Threading.Tasks;
using System.Threading;
using Syrora.MpHal.MediumService.Common.Bluetooth.Abstractions;
using System.Collections;
using Syrora.MpHal.MediumService.Common.Android.Device.OperationTasks.Helpers;
using Syrora.MpHal.MediumService.Common.Deserializer;
using Syrora.MpHal.MediumService.Common.Deserializer.GattObjects;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.MediumService.Common.ExecutionQueue.CustomExceptions;
using Common;
using Syrora.MpHal.MediumService.Common.Android.Utils;
using Syrora.MpHal.MediumService.Common.Android.Detection;
using System.Diagnostics;
using Syrora.MpHal.MediumService.Interface.CustomExceptions;
using Syrora.MpHal.MediumService.Protocol;


    public class BluetoothLEController : BluetoothLEControllerBase<IBleDevice>, IBleStateChangeCallback, IBleStreamingCompability, IMediumControllerDetectProgrammingDevice
    {
        /// <summary>
        /// Set at the end of the first disposing Dispose call, so later calls only run the base
        /// cleanup.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Bonded devices whose address appears in MediumConnection.KnownDevices. It is null until
        /// InitializeAsync or ReinitializeAsync runs, and it is read by BondedOnly scans and by
        /// IsDeviceNewAndValid.
        /// </summary>
        private List<IBleDevice> knownDevices;
        /// <summary>
        /// Mode of the latest StartScanningAsync call. StopScanning uses it to decide whether
        /// detectFlow has to be stopped and unsubscribed.
        /// </summary>
        private InstrumentScanMode scanMode;
        private readonly IBluetoothAdapter bluetoothAdapter;
        private readonly IStreamingCompability streamingCompability;
        private readonly IBleReconnectionStrategyContainer reconnectionStrategyContainer;
        private readonly IDetectFlow detectFlow;
        private readonly ICommandResponseFiltersProvider commandResponseFiltersProvider;
        private readonly IBluetoothLEOperationExecutor operationExecutor;
        private readonly IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator;
        private readonly IBluetoothScanCallback bluetoothScanCallback;
        private readonly IBluetoothLEDeviceFactory bluetoothLeDeviceFactory;
        /// <summary>
        /// Created on the first explicit StartBleReconnection and null until then, which is why
        /// every use is null-conditional.
        /// </summary>
        private IBondedPeripheralsStatusService bondedPeripheralsStatusServiceExplicit;
        /// <summary>
        /// Created on the first implicit StartBleReconnection and null until then.
        /// </summary>
        private IBondedPeripheralsStatusService bondedPeripheralsStatusServiceImplicit;
        private readonly IDeviceConnectionService deviceConnectionService;
        /// <summary>
        /// Replaced only on the BondedOnly path that has no known devices. StopScanning cancels it
        /// to end the LocateBondedDevices polling loop.
        /// </summary>
        private CancellationTokenSource cancelScanningSource = new CancellationTokenSource();
        /// <summary>
        /// Connect timeout taken from ConnectionAndRetryTimeout in milliseconds, 6000 ms by
        /// default. It is passed both to device creation and to the connect done while checking
        /// bonded devices.
        /// </summary>
        private TimeSpan connectionAndRetrySpan;
        /// <summary>
        /// Scan guard. Only StopScanning resets it, so a second StartScanningAsync returns early
        /// until StopScanning has been called.
        /// </summary>
        private bool isScanning = false;
        /// <summary>
        /// Token of the running scan, captured by the retry strategy in CreateGenericDeviceAsync.
        /// It goes back to None when StartScanningAsync finishes.
        /// </summary>
        private CancellationToken scanningCancellationToken = CancellationToken.None;
        /// <summary>
        /// Checked before each discovery scan and also handed to detectFlow.
        /// </summary>
        private readonly IBle5In30ScanWindowLimitation scanWindowLimitation;

        /// <summary>
        /// Only stores the dependencies. The reconnection strategy container is built here rather
        /// than injected, and that one instance goes to every device created in
        /// CreateGenericDeviceAsync, so strategies added later are visible to those devices.
        /// </summary>
        [System.Security.SecurityCritical]
        public BluetoothLEController(
            ILoggerProvider loggerProvider,
            IBluetoothAdapter bluetoothAdapter,
            IStreamingCompability streamingCompability,
            IDeviceConnectionService deviceConnectionService,
            IDetectFlow detectFlow,
            ICommandResponseFiltersProvider commandResponseFiltersProvider,
            IBluetoothLEOperationExecutor operationExecutor,
            IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator,
            IBluetoothScanCallback bluetoothScanCallback,
            IBluetoothLEDeviceFactory bluetoothLeDeviceFactory,
            IBle5In30ScanWindowLimitation scanWindowLimitation
        )
            : base(loggerProvider)
        {
            this.bluetoothAdapter = bluetoothAdapter;
            this.streamingCompability = streamingCompability;
            this.detectFlow = detectFlow;
            this.commandResponseFiltersProvider = commandResponseFiltersProvider;
            this.operationExecutor = operationExecutor;
            this.bluetoothBroadcastReceiverDecorator = bluetoothBroadcastReceiverDecorator;
            this.bluetoothScanCallback = bluetoothScanCallback;
            this.deviceConnectionService = deviceConnectionService;
            this.bluetoothLeDeviceFactory = bluetoothLeDeviceFactory;
            this.scanWindowLimitation = scanWindowLimitation;
            this.reconnectionStrategyContainer = new BleReconnectionStrategyContainer();
        }

        /// <inheritdoc />
        public override async Task InitializeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Base initialization runs first; settings are applied only after it succeeds.
            await base.InitializeAsync(mediumConnection, properties, cancellationToken).ConfigureAwait(false);
            Logger?.Debug(() => "Initialize " + mediumConnection.MediumName);
            try
            {
                // Removed again in CloseAsync and Dispose. Without that removal, broadcasts would
                // keep reaching a closed controller.
                bluetoothBroadcastReceiverDecorator.OnReceived += BluetoothBroadcastReceiverOnReceived;
                // Each initialization replaces the parameters object with a fresh one.
                // AssignBasicSettings must come after this line, or it would write into the
                // previous object.
                deviceConnectionService.DeviceConnectionParameters = new DeviceConnectionParameters();
                AssignBasicSettings(mediumConnection);

                if (!string.IsNullOrEmpty(mediumConnection.ConnectionAndRetryTimeout))
                {
                    // A non-numeric value makes Convert.ToInt32 throw; the catch below logs and
                    // rethrows it. Example: "3000" gives a 3-second span.
                    connectionAndRetrySpan = TimeSpan.FromMilliseconds(Convert.ToInt32(mediumConnection.ConnectionAndRetryTimeout));
                }
                else
                {
                    connectionAndRetrySpan = TimeSpan.FromMilliseconds(6000);
                }

                if (!string.IsNullOrEmpty(mediumConnection.IsParallelExecutionEnabled))
                {
                    // Only "true", ignoring case, enables it; a value such as "yes" gives false.
                    // When the setting is missing the default is true, unlike the flags in
                    // AssignBasicSettings, which default to false.
                    deviceConnectionService.DeviceConnectionParameters.IsParallelExecutionEnabled = mediumConnection.IsParallelExecutionEnabled.Equals("true", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    deviceConnectionService.DeviceConnectionParameters.IsParallelExecutionEnabled = true;
                }

                var knownDevicesPorts = mediumConnection?.KnownDevices ?? Array.Empty<string>();
                var bondedDevices = await bluetoothAdapter.GetBondedDevicesAsync().ConfigureAwait(false);
                // Keeps only bonded devices whose address exactly matches a configured entry. A
                // configured address that is not bonded is silently left out here.
                knownDevices = bondedDevices.Where(bondedDevice => knownDevicesPorts.Contains(bondedDevice.Address)).ToList();

                var supportsLeAudio = streamingCompability.PhoneSupportsLeAudio;
                // Publishes the phone's LE Audio and ASHA support as medium properties.
                UpdateMediumProperties(new MediumProperty("SupportsLeAudio", typeof(bool), supportsLeAudio, false));

                var supportsAsha = streamingCompability.PhoneSupportsAsha;
                UpdateMediumProperties(new MediumProperty("SupportsAsha", typeof(bool), supportsAsha, false));
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error, is logged and rethrown to the caller.
                Logger?.Error("Initialize failed", ex, nameof(InitializeAsync));
                throw;
            }
        }

        /// <summary>
        /// Shared by InitializeAsync and ReinitializeAsync. Each setting arrives as a string, and a
        /// null or empty string selects a default: bond-while-detecting false, delayed disconnect
        /// false, bond release timeout 180, maximum connections 5.
        /// </summary>
        private void AssignBasicSettings(MediumConnection mediumConnection)
        {
            if (!string.IsNullOrEmpty(mediumConnection.EnableBondWhileDetecting))
            {
                deviceConnectionService.DeviceConnectionParameters.EnableBondWhileDetecting = mediumConnection.EnableBondWhileDetecting.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                deviceConnectionService.DeviceConnectionParameters.EnableBondWhileDetecting = false;
            }

            if (!string.IsNullOrEmpty(mediumConnection.DelayedDisconnect))
            {
                deviceConnectionService.DeviceConnectionParameters.DelayedDisconnect = mediumConnection.DelayedDisconnect.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                deviceConnectionService.DeviceConnectionParameters.DelayedDisconnect = false;
            }
            if (!string.IsNullOrEmpty(mediumConnection.BondReleaseTimeout))
            {
                // Parsed with Convert.ToInt32, so a non-numeric string throws.
                deviceConnectionService.DeviceConnectionParameters.BondReleaseTimeout = Convert.ToInt32(mediumConnection.BondReleaseTimeout);
            }
            else
            {
                deviceConnectionService.DeviceConnectionParameters.BondReleaseTimeout = 180;
            }
            if (!string.IsNullOrEmpty(mediumConnection.MaxConnections))
            {
                // Example: "3" caps concurrent BLE connections at 3; when the setting is missing
                // the cap is 5.
                deviceConnectionService.DeviceConnectionParameters.MaximumConcurrentBleConnections = Convert.ToInt32(mediumConnection.MaxConnections);
            }
            else
            {
                deviceConnectionService.DeviceConnectionParameters.MaximumConcurrentBleConnections = 5;
            }
        }

        /// <inheritdoc />
        public override async Task CloseAsync()
        {
            // The base closes first and then the operation executor; the broadcast handler is
            // unsubscribed last.
            await base.CloseAsync().ConfigureAwait(false);
            await operationExecutor.CloseAsync().ConfigureAwait(false);
            bluetoothBroadcastReceiverDecorator.OnReceived -= BluetoothBroadcastReceiverOnReceived;
        }

        /// <summary>
        /// Unlike InitializeAsync, this pre-fills Devices with every bonded device, not only the
        /// known ones. It writes settings into the existing parameters object and leaves the
        /// connect timeout and the parallel-execution flag as they were.
        /// </summary>
        public override async Task ReinitializeAsync(MediumConnection mediumConnection)
        {
            if (mediumConnection == null)
            {
                throw new ArgumentNullException(nameof(mediumConnection), "Invalid mediumConnection");
            }
            // Existing entries are disposed before the map is refilled.
            ClearDevices();
            var bondedDevices = await bluetoothAdapter.GetBondedDevicesAsync().ConfigureAwait(false);
            foreach (var bondedDevice in bondedDevices)
            {
                // TryAdd keeps the first entry when two bonded devices report the same address.
                Devices.TryAdd(bondedDevice.Address, bondedDevice);
            }
            var knownDevicesPorts = mediumConnection?.KnownDevices ?? Array.Empty<string>();
            // Rebuilt so that later BondedOnly scans and the discovery filter see the new known
            // list.
            knownDevices = bondedDevices.Where(bondedDevice => knownDevicesPorts.Contains(bondedDevice.Address)).ToList();
            AssignBasicSettings(mediumConnection);
        }

        /// <summary>
        /// Handles system Bluetooth broadcasts. Each handled action is forwarded, in order, to the
        /// connection service, the GattNotify listeners and the operation executor as a posted
        /// message. Other actions are ignored.
        /// </summary>
        private void BluetoothBroadcastReceiverOnReceived(object sender, BluetoothBroadcastReceiverReceivedEventArgs e)
        {
            using (Logger?.SetScopedContext(new LoggingScope(nameof(BluetoothLEController) + "." + nameof(BluetoothBroadcastReceiverOnReceived), e.DeviceAddress)))
            {
                switch (e.Action)
                {
                    case BluetoothBroadcastReceiverReceivedAction.ActionBondStateChanged:
                        {
                            Logger?.Debug(() => $"[BluetoothBroadcastReceiver] Received bonded state changed for Device: {e.DeviceAddress}. Bond state: {e.BondState.Value}");
                            Logger?.Debug(() => "Callback NotifyBleBondingStateChanged " + (GattNotify != null ? "is active" : "does not have any listeners"));
                            // Only the Bonded state counts as bonded here; every other bond state
                            // is passed on as not bonded.
                            deviceConnectionService?.OnBondingStateChange(e.DeviceAddress, e.BondState.Value == BluetoothBond.Bonded);
                            GattNotify?.NotifyBleBondingStateChanged(e.DeviceAddress, e.BondState.Value);
                            BondStateChangedResponse message = new(e.DeviceAddress, e.BondState.Value);
                            operationExecutor.PostMessage(message);

                            break;
                        }

                    case BluetoothBroadcastReceiverReceivedAction.ActionStateChanged:
                        {
                            Logger?.Debug(() => $"[BluetoothBroadcastReceiver] Bluetooth state changed: {e.BluetoothAdapterState.Value}");
                            // Adapter state changes take the same three routes as bond changes.
                            deviceConnectionService?.OnBluetoothStateChange(e.BluetoothAdapterState.Value);
                            BluetoothStateChanged message = new(e.BluetoothAdapterState.Value);
                            operationExecutor.PostMessage(message);
                            break;
                        }
                }
            }
        }

        /// <inheritdoc />
        protected override async Task<IBluetoothLeDevice> CreateGenericDeviceAsync(IBleDevice device)
        {
            // Observers are looked up per address. The retry strategy depends on whether a scan is
            // running when the device is created.
            Logger?.Debug(() => $"Creating BluetoothLeDevice {device.Address}- IsScanning: {isScanning}/{scanMode}.");
            var characteristicObserver = await commandResponseFiltersProvider.GetCharacteristicObserverAsync(device.Address).ConfigureAwait(false);
            var connectionStateObserver = await commandResponseFiltersProvider.GetConnectionStateObserverAsync(device.Address).ConfigureAwait(false);
            // Outside a scan the connect strategy is used. During a scan the default strategy is
            // used and receives the current scan token.
            var retryStrategy = !isScanning ? (IBluetoothLEDeviceRetryStrategy)new BluetoothLEDeviceRetryStrategyConnect() : new BluetoothLEDeviceRetryStrategyDefault(scanningCancellationToken);

            return bluetoothLeDeviceFactory.Create(
                 device,
                 connectionStateObserver,
                 characteristicObserver,
                 connectionAndRetrySpan,
                 BluetoothGattConnectionPriority.High,
                 streamingCompability,
                 reconnectionStrategyContainer,
                 retryStrategy);
        }

        /// <inheritdoc />
        public override async Task StartScanningAsync(IPortEnumerationCallback callback, InstrumentScanMode scanMode = InstrumentScanMode.DiscoverDevices, CancellationToken token = default(CancellationToken), string[] knownBlePorts = null)
        {
            // Stops overlapping scans. The flag is cleared only by StopScanning, not when this
            // method returns.
            if (isScanning)
            {
                Logger?.Warn("Start scanning called when previous scanning is on going", nameof(StartScanningAsync));
                return;
            }

            isScanning = true;
            this.scanMode = scanMode;
            // Cleared in the catch, so on an exception the finally block skips waiting for
            // detection and the exception propagates straight away.
            var waitForDetectionCompletion = true;

            try
            {
                Logger?.Debug("Scanning started");
                scanningCancellationToken = token;
                switch (scanMode)
                {
                    case InstrumentScanMode.DiscoverDevices:
                        // Discovery starts from an empty map. The error subscription made here is
                        // removed by StopScanning only while scanMode is DiscoverDevices.
                        ClearDevices();
                        detectFlow.GattErrorOccurred += DetectFlowOnGattErrorOccurred;
                        await StartScanningDiscoverDevicesAsync(callback, token).ConfigureAwait(false);
                        break;
                    case InstrumentScanMode.BondedOnly:
                        // When explicit ports are given, the existing Devices entries are kept.
                        if (knownBlePorts == null)
                        {
                            ClearDevices();
                        }
                        await StartScanningAlreadyBondedDevicesAsync(callback, token, knownBlePorts).ConfigureAwait(false);
                        break;
                    default:
                        // Any other mode throws, which also skips the detection wait.
                        throw new ArgumentOutOfRangeException(nameof(scanMode), scanMode, null);
                }
            }
            catch
            {
                waitForDetectionCompletion = false;
                throw;
            }
            finally
            {
                if (waitForDetectionCompletion)
                {
                    // After a successful scan, the method returns only once the callback reports
                    // that detection is complete.
                    await callback.WaitForDetectionCompletion().ConfigureAwait(false);
                }
                // Reset after the wait, so devices created while the callback is still finishing
                // still get the scan-bound retry strategy.
                scanningCancellationToken = CancellationToken.None;
                Logger?.Debug("Scanning ended");
            }
        }

        private void DetectFlowOnGattErrorOccurred(object sender, DeviceGattErrorEventArgs e)
        {
            // Relays detect-flow GATT errors to listeners, tagged with this controller's
            // ConnectionId.
            GattNotify?.NotifyGattErrorOccurred(ConnectionId, e.Port, e.GattStatusCode, e.GattErrorDescription, e.ErrorId, e.Context);
        }

        private void ClearDevices()
        {
            // Null entries are skipped; every other device is disposed before the map is emptied.
            foreach (var kv in Devices)
            {
                kv.Value?.Dispose();
            }
            Devices.Clear();
        }

        /// <summary>
        /// Has two paths. With no known devices and no explicit ports, it reports connected bonded
        /// devices and then polls the bonded list until cancelled. Otherwise it reports a fixed
        /// list once and waits for every PortDetected task.
        /// </summary>
        private async Task StartScanningAlreadyBondedDevicesAsync(IPortEnumerationCallback callback, CancellationToken cancellationToken, string[] knownBlePorts)
        {
            if (knownDevices.Count == 0 && knownBlePorts == null)
            {
                await AddBondedConnectedDevices(callback, cancellationToken).ConfigureAwait(false);
                // Linked source, so either the caller's token or StopScanning ends the polling
                // loop.
                cancelScanningSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                await LocateBondedDevices(cancelScanningSource.Token, callback).ConfigureAwait(false);
            }
            else
            {
                // Defaults to the list captured at initialization; explicit ports take precedence
                // over it.
                var knownDevicesList = knownDevices;
                if (knownBlePorts != null)
                {
                    var bondedDevices = await bluetoothAdapter.GetBondedDevicesAsync().ConfigureAwait(false);
                    var knownBondedDevices = bondedDevices.Where(bondedDevice => knownBlePorts.Contains(bondedDevice.Address)).ToList();
                    // Example: ports ["A","B"] with only A bonded gives 1 < 2, so
                    // KnownDevicesAreNotBonded is thrown. A port listed twice also makes the count
                    // fall short of the array length.
                    if (knownBondedDevices.Count < knownBlePorts.Length)
                    {
                        throw new MediumException(ErrorId.KnownDevicesAreNotBonded, false, "Known Devices are not bonded");
                    }
                    knownDevicesList = knownBondedDevices;
                }

                var tasks = new List<Task>();

                foreach (var bluetoothDevice in knownDevicesList)
                {
                    // Cancellation stops reporting further devices, but ports already reported are
                    // still awaited below.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    Devices.TryAdd(bluetoothDevice.Address, bluetoothDevice);
                    // PortDetected is called even when TryAdd finds the address already present.
                    tasks.Add(callback?.PortDetected(bluetoothDevice.Address, bluetoothDevice.Name));
                    Logger?.Debug(() => FormattableString.Invariant($"Hearing aid detected (known device) {bluetoothDevice.Name}, Port = {bluetoothDevice.Address}"));
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reports devices that are currently connected and also bonded. The bonded list is fetched
        /// again for each connected device.
        /// </summary>
        private async Task AddBondedConnectedDevices(IPortEnumerationCallback callback, CancellationToken cancellationToken)
        {
            foreach (var device in deviceConnectionService.GetConnectedDevices(cancellationToken))
            {
                var bondedDevices = await bluetoothAdapter.GetBondedDevicesAsync().ConfigureAwait(false);
                // SingleOrDefault throws if two bonded entries share the address. A device that is
                // connected but not bonded gives null and is skipped.
                var addedDevice = bondedDevices.Where(x => x.Address == device.BluetoothDevice.Address).SingleOrDefault();
                // The bond check comes first, so unbonded connected devices are never added to
                // Devices here.
                if (addedDevice != null && Devices.TryAdd(device.BluetoothDevice.Address, device.BluetoothDevice))
                {
                    callback?.PortDetected(device.BluetoothDevice.Address, device.BluetoothDevice.Name);
                    Logger?.Debug(() => FormattableString.Invariant($"Hearing aid detected (bonded and already connected) {device.BluetoothDevice.Name}, Port = {device.BluetoothDevice.Address}"));
                }
            }
        }

        /// <summary>
        /// Unlike AddBondedConnectedDevices, this has no bond check: every connected device not yet
        /// in Devices is reported.
        /// </summary>
        private void AddConnectedDevices(IPortEnumerationCallback callback, CancellationToken cancellationToken)
        {
            foreach (var device in deviceConnectionService.GetConnectedDevices(cancellationToken))
            {
                if (Devices.TryAdd(device.BluetoothDevice.Address, device.BluetoothDevice))
                {
                    callback?.PortDetected(device.BluetoothDevice.Address, device.BluetoothDevice.Name);
                    Logger?.Debug(() => FormattableString.Invariant($"Hearing aid detected (already connected) {device.BluetoothDevice.Name}, Port = {device.BluetoothDevice.Address}"));
                }
            }
        }

        /// <summary>
        /// Polls the bonded list once a second. A new address is added to Devices before it is
        /// checked, so each address is checked at most once per scan. The exception is an execution
        /// failure: that removes the address, and the next poll checks it again.
        /// </summary>
        private async Task LocateBondedDevices(CancellationToken cancellationToken, IPortEnumerationCallback callback)
        {
            try
            {
                while (true)
                {
                    var bondedDevices = await bluetoothAdapter.GetBondedDevicesAsync().ConfigureAwait(false);
                    foreach (var bluetoothDevice in bondedDevices)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        if(Devices.TryAdd(bluetoothDevice.Address, bluetoothDevice))
                        {
                            // Devices that fail the check stay in Devices without being reported,
                            // so later polls skip them.
                            var galmeriaInstr = await IsGalmeriaInstrument(bluetoothDevice, callback).ConfigureAwait(false);
                            if (galmeriaInstr)
                            {
                                callback?.PortDetected(bluetoothDevice.Address, bluetoothDevice.Name);
                                Logger?.Debug(() => FormattableString.Invariant($"Hearing aid detected (Bonded device) {bluetoothDevice.Name}, Port = {bluetoothDevice.Address}"));
                            }
                        }
                    }

                    // When cancelled, the delay throws OperationCanceledException; the catch below
                    // turns that into a normal return.
                    await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Connects with the configured timeout and discovers services. It returns true only when
        /// both fixed service UUIDs are present, compared after upper-casing with the invariant
        /// culture. Every failure returns false.
        /// </summary>
        private async Task<bool> IsGalmeriaInstrument(IBleDevice bluetoothDevice, IPortEnumerationCallback callback)
        {
            try
            {
                Logger?.Debug($"Connecting and discovering services to check if paired instrument is a galmeria hi");
                await operationExecutor.ConnectAsync(bluetoothDevice, forceConnect: false, connectionAndRetrySpan).ConfigureAwait(false);
                var services = await operationExecutor.DiscoverServicesAsync(bluetoothDevice).ConfigureAwait(false);
                if (services.Any(s => s.Uuid.ToUpper(CultureInfo.InvariantCulture) == "7D74F4BD-C74A-4431-862C-CCE884371592"))
                {
                    if (services.Any(s => s.Uuid.ToUpper(CultureInfo.InvariantCulture) == "0A23AE62-C4C2-43D1-87B1-E8C83839A063"))
                    {
                        // A matching device is disconnected with the plain call; a non-matching
                        // device goes through the call with true below.
                        await operationExecutor.DisconnectAsync(bluetoothDevice).ConfigureAwait(false);
                        return true;
                    }
                }
                await operationExecutor.DisconnectAsync(bluetoothDevice, true).ConfigureAwait(false);
            }
            catch (OperationExecutionException oe)
            {
                // Removing the address lets LocateBondedDevices check it again on its next poll.
                // Listeners also get the GATT status and the executor context for that address.
                Devices.TryRemove(bluetoothDevice.Address, out _);
                GattNotify?.NotifyGattErrorOccurred(ConnectionId, bluetoothDevice.Address, (int)oe.GattStatus, oe.GattStatus.ToString(), ErrorId.VerifyingGalmeriaIdFailed, operationExecutor.GetContext(bluetoothDevice.Address));
            }
            catch (Exception ex)
            {
                // Other exceptions are only logged. The address stays in Devices, so it is not
                // checked again during this scan.
                Logger?.Debug(() => $"Error occurred during verification if instrument is GALMERIA HI, Port = {bluetoothDevice.Address} exception message: {ex}");
            }

            return false;
        }

        /// <summary>
        /// Filter that detectFlow applies to discovered devices. Devices already in Devices are
        /// rejected, compared by Equals on the values. A device passes if it is bonded and its
        /// address is known, or if its advertisement identifies it. Example: an unbonded known
        /// device passes only through IsGalmeriaDevice.
        /// </summary>
        private bool IsDeviceNewAndValid(IDeviceDiscoveredEventArgs deviceArgs)
        {
            var device = deviceArgs.Device;

            if (Devices.Any(da => da.Value.Equals(device)))
            {
                return false;
            }

            var isGalmeriaDeviceEvenWhenUnBonded = deviceArgs.IsGalmeriaDevice();
            var isBonded = device.IsBonded;
            // knownDevices must already be set by initialization; here it is read without a null
            // check.
            var isDeviceKnownAndBonded = (isBonded && knownDevices.Any(kd => kd.Address == device.Address));

            var qualifies = isDeviceKnownAndBonded || isGalmeriaDeviceEvenWhenUnBonded;
            if (qualifies)
            {
                Logger?.Debug(() => $"New valid device found: Name={device.Name}, Address={device.Address}");
                return qualifies;
            }

            return false;
        }

        private async Task StartScanningDiscoverDevicesAsync(IPortEnumerationCallback callback, CancellationToken cancellationToken)
        {
            // Throws before any scanning starts, and the message includes the seconds left in the
            // window.
            if (scanWindowLimitation.IsWithinWindow5Times())
            {
                throw new MediumException($"Android BT detect window limit reached, please wait {scanWindowLimitation.SecondsStillInWindow} seconds.");
            }

            // Devices that are already connected are reported before any advertisement results.
            AddConnectedDevices(callback, cancellationToken);
            // Stored on the base class before scanning starts.
            DetectionCallback = callback;
            try
            {
                var scanningTask = detectFlow.ScanAsync(operationExecutor, IsDeviceNewAndValid, (port, deviceArgs) =>
                                {
                                    // Only the first add for a port reports it, so repeated
                                    // advertisements from the same device are not reported twice.
                                    if (Devices.TryAdd(port, deviceArgs.Device))
                                    {
                                        // The scanning-state filter is notified only when the
                                        // provider is the concrete CommandResponseFiltersProvider;
                                        // other implementations skip this step.
                                        if (commandResponseFiltersProvider is CommandResponseFiltersProvider commandResponseFiltersProviderLclVar)
                                        {
                                            commandResponseFiltersProviderLclVar.scanningStateTrackingFilter.DeviceDiscovered(deviceArgs.Device);
                                        }
                                        callback?.PortDetected(port, deviceArgs.Device.Name);
                                        Logger?.Debug(() => FormattableString.Invariant($"Hearing aid detected (from advertisement) {deviceArgs.Device.Name}, Port = {port}"));
                                    }
                                }, bluetoothAdapter, bluetoothScanCallback, scanWindowLimitation, LoggerProvider)
                                .OnFault(t =>
                                {
                                        Logger?.Debug(() => FormattableString.Invariant($"Scanning failed: {t.Exception?.Message}."));
                                });

                await scanningTask.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so StartScanningAsync skips its wait for detection
                // completion.
                Logger?.Debug(() => FormattableString.Invariant($"Scanning failed: {ex.Message}."));
                throw;
            }
        }

        /// <inheritdoc />
        public override void StopScanning()
        {
            // Safe to call when no scan is running: the flag is cleared, detectFlow is stopped
            // only in discovery mode, and the bonded polling source is cancelled.
            Logger?.Debug("Stop scanning ...");
            isScanning = false;
            if (scanMode.Equals(InstrumentScanMode.DiscoverDevices))
            {
                detectFlow.StopScanning();
                detectFlow.GattErrorOccurred -= DetectFlowOnGattErrorOccurred;
            }

            // Cancels whichever source is current; in discovery mode that is the one left by an
            // earlier bonded scan, or the initial one.
            cancelScanningSource?.Cancel();
        }

        /// <inheritdoc />
        protected override async void AddBondedDevice(string port)
        {
            try
            {
                var bondedDevices = await bluetoothAdapter.GetBondedDevicesAsync().ConfigureAwait(false);
                var reDeviceToAdd = bondedDevices.FirstOrDefault(d => d?.Address == port);
                if (reDeviceToAdd != null)
                {
                    Devices.TryAdd(reDeviceToAdd.Address, reDeviceToAdd);
                }
            }
            catch
            {
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Repeated calls and the non-disposing path only run the base cleanup.
            if (disposed || !disposing)
            {
                base.Dispose(disposing);
                return;
            }

            // Scanning is stopped first, so detectFlow and the polling loop end before the
            // operation executor is disposed.
            StopScanning();
            bondedPeripheralsStatusServiceExplicit?.Dispose();
            bondedPeripheralsStatusServiceImplicit?.Dispose();
            operationExecutor.Dispose();
            bluetoothBroadcastReceiverDecorator.OnReceived -= BluetoothBroadcastReceiverOnReceived;
            commandResponseFiltersProvider.Cleanup();
            cancelScanningSource?.Dispose();
            bluetoothLeDeviceFactory?.Dispose();
            streamingCompability?.Dispose();
            // Devices are disposed and cleared after their executor and factory.
            ClearDevices();
            disposed = true;
            base.Dispose(disposing);
        }

        /// <inheritdoc />
        public override async Task<bool> IsInstrumentBondedAsync(string port)
        {
            var bondedDevices = await bluetoothAdapter.GetBondedDevicesAsync().ConfigureAwait(false);
            // The address comparison is ordinal and case-sensitive.
            return bondedDevices.Any(bondedDevice => bondedDevice.Address.Equals(port));
        }

        /// <inheritdoc />
        public override async Task<bool> GetIsOpenAsync()
        {
            var bluetoothState = await bluetoothAdapter.GetBluetoothStateAsync().ConfigureAwait(false);
            // Only the On state counts as open; every other adapter state gives false.
            return bluetoothState == BluetoothState.On;
        }

        /// <inheritdoc />
        public override async Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync()
        {
            var bondedBleDevices = await bluetoothAdapter.GetMediumBondedPortsAsync().ConfigureAwait(false);
            // Each bonded port string is wrapped in its own info object.
            return bondedBleDevices.Select(device => new MediumBondedDeviceInfo { Port = device }).ToArray();
        }

        /// <inheritdoc />
        public override BleReconnectionStrategy GetSupportedBleReconnectionStrategy()
        {
            if (streamingCompability.PhoneSupportsAsha)
            {
                // At moment Android does not support explicit reconnection for ASHA instruments.
                return BleReconnectionStrategy.Implicit;
            }
            else
            {
                // Reached only without ASHA support. LE Audio gives Implicit, and a phone with
                // neither gives Explicit.
                return streamingCompability.PhoneSupportsLeAudio ? BleReconnectionStrategy.Implicit : BleReconnectionStrategy.Explicit;
            }
        }

        /// <inheritdoc />
        public override void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            // Makes sure the matching service exists first. For an unrecognized strategy a warning
            // is logged and no ports are monitored, yet the strategy is still registered below.
            StartBondedPeripheralsStatusService(bleReconnectionStrategy);

            if (bleReconnectionStrategy == BleReconnectionStrategy.Implicit)
            {
                bondedPeripheralsStatusServiceImplicit.StartMonitoringPorts(ports);
            }
            else if (bleReconnectionStrategy == BleReconnectionStrategy.Explicit)
            {
                bondedPeripheralsStatusServiceExplicit.StartMonitoringPorts(ports);
            }

            // Registered in the container shared with every created device.
            reconnectionStrategyContainer.AddReconnectStrategy(ports, bleReconnectionStrategy);
        }

        /// <inheritdoc />
        public override void StopBleReconnection(string[] ports)
        {
            // Android bug causes reconnect to block all connectGatt calls. Hence we must StopMonitoring explicit reconnection ports even though they were never started.
            bondedPeripheralsStatusServiceImplicit?.StopMonitoringPorts(ports);
            // Null-conditional, because a service is created only once its strategy has been
            // started.
            bondedPeripheralsStatusServiceExplicit?.StopMonitoringPorts(ports);

            // The ports are removed from the shared container after monitoring has been stopped.
            reconnectionStrategyContainer.RemoveReconnectStrategy(ports);
        }

        /// <summary>
        /// Creates each service lazily, at most once, and reuses it after that. Only the explicit
        /// service receives the adapter.
        /// </summary>
        private void StartBondedPeripheralsStatusService(BleReconnectionStrategy bleReconnectionStrategy)
        {
            if (bleReconnectionStrategy == BleReconnectionStrategy.Explicit)
            {
                if (bondedPeripheralsStatusServiceExplicit == null)
                {
                    bondedPeripheralsStatusServiceExplicit = new BondedPeripheralsBroadcastExplicitReconnectStatusService(LoggerProvider, bluetoothBroadcastReceiverDecorator, bluetoothAdapter, this);
                }
            }
            else if (bleReconnectionStrategy == BleReconnectionStrategy.Implicit)
            {
                if (bondedPeripheralsStatusServiceImplicit == null)
                {
                    bondedPeripheralsStatusServiceImplicit = new BondedPeripheralsBroadcastImplicitReconnectStatusService(LoggerProvider, bluetoothBroadcastReceiverDecorator, this);
                }
            }
            else
            {
                Logger?.Warn($"BleReconnectionStrategy incorrect: {bleReconnectionStrategy}", nameof(StartBondedPeripheralsStatusService));
            }
        }

        /// <summary>
        /// Forwards connection events from the status services, which receive this instance, to
        /// GattNotify listeners. It completes synchronously.
        /// </summary>
        public Task BleDeviceConnected(string port, string gapDeviceName = "")
        {
            Logger?.Debug(() => $"Ble device connected: {port}-{gapDeviceName}");
            GattNotify?.NotifyBleStateChangeConnected(port, gapDeviceName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Counterpart of BleDeviceConnected for disconnections, and also completes synchronously.
        /// </summary>
        public Task BleDeviceDisconnected(string port, string gapDeviceName = "")
        {
            Logger?.Debug(() => $"Ble device disconnected: {port}-{gapDeviceName}");
            GattNotify?.NotifyBleStateChangeDisconnected(port, gapDeviceName);
            return Task.CompletedTask;
        }

        public bool SupportsLeAudioStreaming()
        {
            return streamingCompability.PhoneSupportsLeAudio;
        }

        public bool SupportsAshaStreaming()
        {
            return streamingCompability.PhoneSupportsAsha;
        }

        /// <summary>
        /// Wireless is always reported as supported and wired as unsupported. The streaming flags
        /// are bool.ToString values, "True" or "False".
        /// </summary>
        public IDictionary<string, string> DetectProgrammingDevice()
        {
            return new Dictionary<string, string>()
            {
                { "Name", "Android" },
                { "SupportsWireless", bool.TrueString },
                { "SupportsWired", bool.FalseString },
                { "SupportsLeAudio", streamingCompability.PhoneSupportsLeAudio.ToString() },
                { "SupportsAsha", streamingCompability.PhoneSupportsAsha.ToString() },
            };
        }
    }
