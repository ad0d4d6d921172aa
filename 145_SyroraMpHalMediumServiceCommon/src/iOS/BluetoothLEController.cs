/*
 * Finds Bluetooth LE hearing-aid peripherals through an ICentralManager and reports them to a
 * detection callback. Peripherals reach Devices by three routes: advertisements from the
 * DiscoveredPeripheral event that pass the signal, manufacturer-data and service filters; polling
 * of peripherals the stack lists as connected under a fixed service UUID; and an immediate lookup
 * of specific known ports. Each accepted peripheral is cached in knownPeripherals, which later
 * scans ask the stack to connect, and its bonding flag is recorded. A
 * BondedPeripheralsStatusService created in the constructor has its notifications suspended while
 * detection runs and resumed once the callback reports completion.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.iOS
{
    /// <summary>
    /// Implements IBleStateChangeCallback so the device objects it creates, which receive this
    /// controller, can report connection changes that are passed on to GattNotify.
    /// </summary>
    public class BluetoothLEController : BluetoothLEControllerBase<IPeripheral>, IBleStateChangeCallback
    {
        /// <summary>
        /// Service UUID passed to RetrieveConnectedPeripherals; any peripheral the stack lists
        /// under it counts as connected and as bonded throughout this class.
        /// </summary>
        private const string ConnectedPeripheralsServiceUuid = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
        /// <summary>
        /// A discovered peripheral is accepted only when its ServiceUUIDsKey advertisement entry,
        /// read as a string, equals this value.
        /// </summary>
        private const string AdvertisedServiceUuid = "7D74F4BD-C74A-4431-862C-CCE884371592";

        private readonly ILogger logger;

        //A cache used to connect URL identifiable peripheral devices
        private readonly ConcurrentDictionary<string, IPeripheral> knownPeripherals = new ConcurrentDictionary<string, IPeripheral>();

        //Ports and bonding status
        private readonly ConcurrentDictionary<string, bool> instrumentBondingStatus = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Linked to the caller's token for each scan, so StopScanning can end the polling loop
        /// without cancelling the caller's token; null before any scan and after StopScanning.
        /// </summary>
        private CancellationTokenSource cancelScanningSource;
        private readonly IFittingServiceFactory fittingServiceFactory;
        private readonly ICrypto cryptoProvider;
        private readonly IBluetoothLEIOSDeviceFactory bluetoothLeiOsDeviceFactory;
        private readonly BondedPeripheralsStatusService bondedPeripheralsStatusService;
        private string mediumName;

        public BluetoothLEController(ILoggerProvider loggerProvider, ICentralManager centralManager, IFittingServiceFactory fittingServiceFactory, ICrypto cryptoProvider, IBluetoothLEIOSDeviceFactory bluetoothLeiOsDeviceFactory)
            : base(loggerProvider)
        {
            // The logger is null when no provider is given, so every use of it is
            // null-conditional.
            this.logger = loggerProvider?.GetLogger(GetType().ToString());

            this.fittingServiceFactory = fittingServiceFactory;
            this.cryptoProvider = cryptoProvider;
            this.bluetoothLeiOsDeviceFactory = bluetoothLeiOsDeviceFactory;
            CentralManager = centralManager;
            // Stays subscribed until Dispose; the handler's additions take effect only once a scan
            // has set DetectionCallback.
            CentralManager.DiscoveredPeripheral += DiscoveredPeripheral;
            bondedPeripheralsStatusService = new BondedPeripheralsStatusService(loggerProvider, CentralManager, this);
            // AddPeripheral registers these only if DetectionCallback is already set; otherwise it
            // logs a warning and returns.
            AddConnectedPeripherals();
        }

        protected override Task<IBluetoothLeDevice> CreateGenericDeviceAsync(IPeripheral device)
        {
            // The factory works synchronously, so its result is wrapped in a completed task.
            return Task.FromResult(bluetoothLeiOsDeviceFactory.Create(device, this, fittingServiceFactory, cryptoProvider));
        }

        public override async Task StartScanningAsync(IPortEnumerationCallback callback, InstrumentScanMode scanMode = InstrumentScanMode.FastAndAll, CancellationToken token = default, string[] knownBlePorts = null)
        {
            // Paired with the resume scheduled in the finally block, so suspension is undone on
            // every exit path.
            bondedPeripheralsStatusService.SuspendNotificationsBeforeDetection(knownBlePorts);
            try
            {
                //The cached bonding information is reset before each scan
                instrumentBondingStatus.Clear();
                // Throws MediumException when Bluetooth is powered off; the finally block still
                // schedules the resume.
                await VerifyBluetoothOn().ConfigureAwait(false);

                DetectionCallback = callback;
                // Fast path: with known ports and FastAndAllow5vSensitivity there is no radio scan
                // or polling; only ports the stack already lists as connected are reported, and
                // the method returns at once.
                if (knownBlePorts != null && scanMode == InstrumentScanMode.FastAndAllow5vSensitivity)
                {
                    DoImmediateCallbackForSpecificPorts(knownBlePorts);
                    return;
                }

                await DoScanningWithPeriodicCallbacks(scanMode, token).ConfigureAwait(false);
            }
            finally
            {
                // Runs in the background so this method can return before detection ends; waiting
                // on WaitForDetectionCompletion keeps notifications suspended for the whole
                // detection, including after an exception.
                TaskUtilities.FireAndForgetAsync(Task.Run(async () =>
                {
                    await callback.WaitForDetectionCompletion().ConfigureAwait(false);
                    bondedPeripheralsStatusService.ResumeNotificationsAfterDetection(knownBlePorts);
                }), token, logger);
            }
        }

        public override void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            bondedPeripheralsStatusService.StartBleReconnection(ports);
        }

        public override void StopBleReconnection(string[] ports)
        {
            bondedPeripheralsStatusService.StopBleReconnection(ports);
        }

        private async Task DoScanningWithPeriodicCallbacks(InstrumentScanMode scanMode, CancellationToken token)
        {
            // Clearing first lets TryAdd in AddPeripheral report each peripheral again during this
            // scan.
            Devices.Clear();

            // Asks the stack to connect every cached peripheral, whether found by an earlier scan
            // or loaded from KnownDevices; the polling loop picks up those that connect.
            foreach (var port in knownPeripherals)
            {
                if (token.IsCancellationRequested)
                {
                    break;
                }

                CentralManager.ConnectPeripheral(port.Value);
            }

            // Only FastAndAll listens for advertisements; other modes rely on connections and
            // polling alone.
            if (scanMode == InstrumentScanMode.FastAndAll)
            {
                var discoveryValues = GattServices.DiscoveryValues;

                CentralManager.ScanForPeripherals(discoveryValues);
            }

            cancelScanningSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            // Does not return until the scan is cancelled by StopScanning or by the caller's
            // token.
            await LocateConnectedDevices(cancelScanningSource.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Instead of connecting the hearing aid peripherals in the usual way, query the Bluetooth stack directly
        /// for devices that have already been bonded and called back all instruments that are found. This method should
        /// be called when the list of known ports is required immediately as a retrieve call is asynchronous
        /// </summary>
        /// <param name="knownBlePorts">
        /// A list of known ports that we are interested in
        /// </param>
        private void DoImmediateCallbackForSpecificPorts(string[] knownBlePorts)
        {
            // Example: knownBlePorts is [A, B, C] and the stack lists A, C and D as connected;
            // knownConnectedDevices becomes [A, C], 2 is less than 3, B is logged as "1 known
            // devices are not connected: [B]", and only A and C are reported.
            var connectedDevices =
                CentralManager
                    .RetrieveConnectedPeripherals(ConnectedPeripheralsServiceUuid)
                    .ToList();

            var knownConnectedDevices = connectedDevices
                .Where(connectedDevice => knownBlePorts
                    .Contains(connectedDevice.Identifier))
                .ToList();

            if (knownConnectedDevices.Count < knownBlePorts.Length)
            {
                var devicesNotConnected =  knownBlePorts
                    .Except(connectedDevices
                        .Select(connectedDevice =>
                        connectedDevice.Identifier))
                    .ToList();
                var devicesNotConnectedString = string.Join(",", devicesNotConnected);
                logger?.Info($"{knownBlePorts.Length - knownConnectedDevices.Count} known devices are not connected: [{devicesNotConnectedString}]", nameof(DoImmediateCallbackForSpecificPorts));
            }


            // Uses the unconditional variant so ports already in Devices are reported again
            // instead of being skipped.
            foreach (var d in knownConnectedDevices)
            {
                AddPeripheralWithUnconditionalCallback(d, d.Identifier);
            }

        }
        
        /// <summary>
        /// Polls once per second; the OperationCanceledException from Task.Delay is swallowed, so
        /// cancellation ends the scan normally rather than as a failure.
        /// </summary>
        private async Task LocateConnectedDevices(CancellationToken cancellationToken)
        {
            try
            {
                while (true)
                {
                    AddConnectedPeripherals();
                    await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void AddConnectedPeripherals()
        {
            var connectedDevices =
                CentralManager.RetrieveConnectedPeripherals(
                    ConnectedPeripheralsServiceUuid);

            foreach (var connectedDevice in connectedDevices)
            {
                AddPeripheral(connectedDevice, connectedDevice.Identifier);
            }
        }

        public override void StopScanning()
        {
            // Cancelling ends the polling loop, which lets a pending StartScanningAsync complete.
            cancelScanningSource?.Cancel();
            cancelScanningSource = null;
            CentralManager.StopScan();
        }

        public ICentralManager CentralManager { get; }

        private void DiscoveredPeripheral(object sender, DiscoveredPeripheralEventArgs e)
        {
            //Discard peripherals that have a low signal strength
            const int minRSSI = -80;
            // RSSI is in dBm, so for example -85 is discarded and -80 is kept.
            if (e.RSSI < minRSSI)
            {
                return;
            }

            var peripheral = e.Peripheral;
            var advertisementData = e.AdvertisementData;
            var port = peripheral.Identifier;

            // Log entries inside this scope carry the port.
            using (Logger?.SetScopedContext(new LoggingScope(nameof(DiscoveredPeripheral), port)))
            {
                // Missing manufacturer data, or data that is not a byte array, becomes null and
                // fails the check.
                if (!advertisementData.TryGetValue("ManufacturerDataKey", out object manufacturerData) || !IsGalmeriaInstrument(manufacturerData as byte[]))
                {
                    return;
                }

                // A value that is not a string also becomes null here and is rejected.
                if (!advertisementData.TryGetValue("ServiceUUIDsKey", out object services) || services as string != AdvertisedServiceUuid)
                {
                    return;
                }

                AddPeripheral(peripheral, port);
            }
        }

        private void AddPeripheral(IPeripheral peripheral, string port)
        {
            // A peripheral without a name is never added, because PortDetected needs one.
            if (peripheral.Name == null)
            {
                Logger?.Debug(() => FormattableString.Invariant($"Hearing aid ignored {peripheral}, Port = {port} because it has no gap device name"));
                return;
            }
            // TryAdd fails for a port already present, so each port raises at most one
            // PortDetected between clears of Devices; with no callback nothing is added.
            if ((DetectionCallback == null) || !Devices.TryAdd(port, peripheral))
            {
                Logger?.Warn(() => FormattableString.Invariant($"Hearing aid already exists {peripheral}, Port = {port}"));
                return;
            }
            
            UpdateKnownPeripheralAndBondingStatus(peripheral, port);
            Logger?.Debug(() => FormattableString.Invariant($"Hearing aid detected {peripheral}, Port = {port}"));
            DetectionCallback?.PortDetected(port, peripheral.Name);
        }

        private void AddPeripheralWithUnconditionalCallback(IPeripheral peripheral, string port)
        {
            if (peripheral.Name == null)
            {
                Logger?.Debug(() => FormattableString.Invariant($"Hearing aid ignored {peripheral}, Port = {port} because it has no gap device name"));
                return;
            }
            if (DetectionCallback == null)
            {
                Logger?.Warn(() => FormattableString.Invariant($"No callback supplied."));
                return;
            }
            // The indexer overwrites any existing entry, so a repeated port is reported again.
            Devices[port] = peripheral;

            UpdateKnownPeripheralAndBondingStatus(peripheral, port);
            Logger?.Debug(() => FormattableString.Invariant($"Hearing aid detected {peripheral}, Port = {port}"));
            DetectionCallback?.PortDetected(port, peripheral.Name);
        }

        private void UpdateKnownPeripheralAndBondingStatus(IPeripheral peripheral, string port)
        {
            knownPeripherals[port] = peripheral;
            // A peripheral counts as bonded when the stack lists it as connected under the service
            // UUID; a null list gives false.
            var connectedPeripherals = CentralManager.RetrieveConnectedPeripherals(ConnectedPeripheralsServiceUuid);
            var isBonded = connectedPeripherals != null && connectedPeripherals.Contains(peripheral);
            instrumentBondingStatus[port] = isBonded;
        }

        /// <summary>
        /// Null data and data shorter than four bytes are rejected, although only the first two
        /// bytes are compared.
        /// </summary>
        private static bool IsGalmeriaInstrument(byte[] data)
        {
            if (data == null)
            {
                return false;
            }

            // Byte 0 and 1 make up a unique manufacturer identifier
            if (data.Length < 4)
            {
                return false;
            }
            var manufacturerIdentifier0 = data[0];
            var manufacturerIdentifier1 = data[1];
            return (manufacturerIdentifier0 == 0x07 && manufacturerIdentifier1 == 0x01);
        }

        protected override void Dispose(bool disposing)
        {
            // Base cleanup runs before this class releases the status service and the event
            // subscription.
            base.Dispose(disposing);
            if (disposing)
            {
                bondedPeripheralsStatusService.Dispose();
                CentralManager.DiscoveredPeripheral -= DiscoveredPeripheral;
                if (cancelScanningSource != null)
                {
                    cancelScanningSource.Dispose();
                }
            }
        } 

        /// <inheritdoc />
        public override Task ReinitializeAsync(MediumConnection mediumConnection)
        {
            // Unlike InitializeAsync, skips base initialization and only refreshes the medium name
            // and the peripheral cache.
            Initialize(mediumConnection);
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override async Task InitializeAsync(MediumConnection mediumConnection, System.Collections.Generic.IEnumerable<MediumProperty> properties, CancellationToken cancellationToken = default(CancellationToken))
        {
            await base.InitializeAsync(mediumConnection, properties, cancellationToken).ConfigureAwait(false);
            Initialize(mediumConnection);
        }

        private void Initialize(MediumConnection mediumConnection)
        {
            // mediumName is used only in the error message of VerifyBluetoothOn.
            mediumName = mediumConnection?.MediumName;
            PopulateKnownPeripheralsFromIdentifiers(mediumConnection?.KnownDevices);
        }

        private async Task VerifyBluetoothOn()
        {
            // Only PoweredOff is rejected; any other state lets the scan continue, and a null
            // CentralManager skips the check.
            if (CentralManager != null && await CentralManager.GetStateAsync().ConfigureAwait(false) == CentralManagerState.PoweredOff)
            {
                var errorMessage = "Failed to initialize " + mediumName + ". Check if Bluetooth is enabled";
                Logger?.Warn(errorMessage, nameof(VerifyBluetoothOn));
                throw new MediumException(ErrorId.BluetoothTurnedOff, false, errorMessage);
            }
        }

        private void PopulateKnownPeripheralsFromIdentifiers(string[] peripheralIdentifiers)
        {
            // Null or empty input leaves the cache unchanged.
            if(peripheralIdentifiers == null || peripheralIdentifiers.Length < 1)
                return;
            
            // Adds to the cache without removing earlier entries; identifiers the stack cannot
            // resolve simply add nothing.
            var peripherals = CentralManager.RetrievePeripheralsWithIdentifiers(peripheralIdentifiers);
            foreach (var peripheral in peripherals)
                knownPeripherals[peripheral.Identifier] = peripheral;
        }

        /// <summary>
        /// Always has to be updated in advance in order to verify bonding status.
        /// </summary>
        /// <param name="port">Port of the peripheral to check for bonding</param>
        /// <returns>Whether the given instrument is bonded</returns>
        public override Task<bool> IsInstrumentBondedAsync(string port)
        {
            // Reads the stack at call time instead of instrumentBondingStatus, matching Identifier
            // to the port with ordinal, case-sensitive string comparison.
            return Task.FromResult(CentralManager
                .RetrieveConnectedPeripherals(ConnectedPeripheralsServiceUuid)
                .Any(bondedDevice => bondedDevice.Identifier.Equals(port)));
        }

        public Task BleDeviceConnected(string port, string gapDeviceName = "")
        {
            // With no GattNotify the change is dropped, and the returned task is already complete.
            GattNotify?.NotifyBleStateChangeConnected(port, gapDeviceName);
            return Task.CompletedTask;
        }

        public Task BleDeviceDisconnected(string port, string gapDeviceName = "")
        {
            GattNotify?.NotifyBleStateChangeDisconnected(port, gapDeviceName);
            return Task.CompletedTask;
        }

        public override Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync()
        {
            var systemBondedDeviceMacs = CentralManager.GetMediumBondedPortsAsync();
            // Each port the stack reports becomes one MediumBondedDeviceInfo holding only that
            // port.
            return Task.FromResult(systemBondedDeviceMacs.Select(device => new MediumBondedDeviceInfo { Port = device }).ToArray());
        }

        public override BleReconnectionStrategy GetSupportedBleReconnectionStrategy()
        {
            // StartBleReconnection ignores its strategy argument and passes only the ports on.
            return BleReconnectionStrategy.Undefined;
        }

        protected override void AddBondedDevice(string port)
        {
            try
            {
                // Adds the first connected peripheral whose Identifier matches, keeps any entry
                // already stored for the port, and raises no detection callback.
                foreach (var device in CentralManager.RetrieveConnectedPeripherals(ConnectedPeripheralsServiceUuid))
                {
                    if (device.Identifier == port)
                    {
                        Devices.TryAdd(port, device);
                        break;
                    }
                }
            }
            catch
            {
                // just ignore
            }
        }
    }
}
