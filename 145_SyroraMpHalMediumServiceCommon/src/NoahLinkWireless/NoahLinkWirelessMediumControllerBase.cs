/*
 * Drives a NoahLink Wireless programming device as a BLE medium on top of
 * BluetoothLEControllerBase, passing radio work to the driver facade and LED feedback to the LED
 * controller. InitializeAsync opens the device, StartScanningAsync collects detected instruments
 * into Devices and records their bonding status, CreatePortControllerAsync turns a detected port
 * into a port controller, and StopScanning ends detection. Per-port side bindings decide which LED
 * side shows each controller state. Dispose closes the device under this controller's Guid and
 * releases every device wrapper it still holds, including connected ones kept back from earlier
 * scans.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentCore.Extensions;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.MediumServiceProperties;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless
{
    public abstract class NoahLinkWirelessMediumControllerBase
        : BluetoothLEControllerBase<IBleDeviceWrapper>, IExtendedMediumController
    {
        /// <summary>
        /// Identifies this controller to the facade; the same Guid is passed when opening in
        /// InitializeAsync and when closing in Dispose.
        /// </summary>
        private readonly Guid _controllerId = Guid.NewGuid();

        protected readonly INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade;
        private readonly ILedController _ledController;
        /// <summary>
        /// Devices handed to port controllers, keyed by BLE address and filled by
        /// CreateGenericDeviceAsync; SetAvailabilityAsync reports a connection error to each one
        /// before emptying the map.
        /// </summary>
        private readonly ConcurrentDictionary<string, BluetoothLeDevice> _connectedDevices = new();
        /// <summary>
        /// Bonding result per port, recorded on detection and cleared at the start of every scan;
        /// IsInstrumentBondedAsync reads it.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _instrumentBondingStatus = new();
        protected readonly IBondingManager bondingManager;
        private readonly IDataTransferStrategyFactory _dataTransferStrategyFactory;
        private readonly IMediumUpgradeFactory mediumUpgradeFactory;
        private readonly IMediumConfiguration mediumConfiguration;
        /// <summary>
        /// The instrument side each port is bound to, which picks the LED side for a port's state;
        /// it is cleared at the start of every scan.
        /// </summary>
        private readonly ConcurrentDictionary<string, InstrumentSide> _portSideBindings = new();
        /// <summary>
        /// Devices still connected when a new scan cleared Devices; they are kept here and disposed
        /// only together with the medium.
        /// </summary>
        private readonly IList<IBleDeviceWrapper> _devicesToBeDisposedWithMedium = new List<IBleDeviceWrapper>();
        private bool _disposed;

        /// <summary>
        /// Starts true, is changed only by SetAvailabilityAsync, and is passed to the facade when
        /// the device is closed.
        /// </summary>
        public bool IsMediumAvailable { get; private set; } = true;

        /// <inheritdoc/>
        public override Task<bool> GetIsOpenAsync()
        {
            // The open state is read directly from the facade's initialization flag, so no
            // asynchronous work takes place.
            return Task.FromResult(this.noahLinkWirelessDriverFacade.IsCPDeviceInitialized);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoahLinkWirelessMediumControllerBase"/> class.
        /// </summary>
        /// <param name="noahLinkWirelessDriverFacade">Driver for the use of NoahLink Wireless.</param>
        /// <param name="ledController">Controller responsible for controlling the LEDs of the device.</param>
        /// <param name="loggerProvider">Loger provider</param>
        /// <param name="bondingManager">Used for bonding instrument to medium</param>
        /// <param name="dataTransferStrategyFactory">The data transfer strategy factory</param>
        /// <param name="mediumUpgradeFactory">Factory for use of creating medium upgrade instance.</param>
        /// <param name="mediumConfiguration">The configuration of the medium to be controlled by this MediumControllerBase</param>
        public NoahLinkWirelessMediumControllerBase(INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade,
                                                    ILedController ledController,
                                                    IBondingManager bondingManager,
                                                    IDataTransferStrategyFactory dataTransferStrategyFactory,
                                                    IMediumUpgradeFactory mediumUpgradeFactory,
                                                    ILoggerProvider loggerProvider,
                                                    IMediumConfiguration mediumConfiguration = null) : base(loggerProvider)
        {
            this.noahLinkWirelessDriverFacade = noahLinkWirelessDriverFacade;
            this._ledController = ledController;
            this.bondingManager = bondingManager;
            this._dataTransferStrategyFactory = dataTransferStrategyFactory;
            this.mediumUpgradeFactory = mediumUpgradeFactory;
            this.mediumConfiguration = mediumConfiguration;
        }

        /// <iheritdoc />
        public override async Task InitializeAsync(
            MediumConnection mediumConnection,
            IEnumerable<MediumProperty> properties,
            CancellationToken cancellationToken = default)
        {
            // Base initialization and the USB subscription run before the try block, so their
            // exceptions propagate unwrapped.
            await base.InitializeAsync(mediumConnection, properties, cancellationToken).ConfigureAwait(false);

            this.SubscribeUsbDetectEvent();

            try
            {
                this.Logger?.Debug($"Initializing mediumcontroller for port {mediumConnection.Port}");

                // The passed properties are merged first, so a supplied scanning-timeout override
                // can be found by the lookup.
                this.UpdateMediumProperties(properties.ToArray());
                this.mediumProperties.TryGetValue(NoahlinkWirelessMediumPropertiesConfiguration.DefaultScanningTimeoutMsPropertyName,
                                                  out MediumProperty override_defaultScanningTimeoutMS);
                // The override's Value is cast to int?; a missing property or a null value falls
                // back to the default, while a non-int value throws InvalidCastException, which
                // the general catch turns into a MediumException.
                int scanningTimeoutMS = (int?)override_defaultScanningTimeoutMS?.Value ??
                                         NoahlinkWirelessMediumPropertiesConfiguration.DefaultScanningTimeoutMs;

                await this.noahLinkWirelessDriverFacade
                    .OpenDeviceAsync(this._controllerId, mediumConnection, scanningTimeoutMS).ConfigureAwait(false);

                // Cancellation is checked only after the open has finished; the resulting
                // OperationCanceledException is also wrapped by the general catch as a
                // NoAcknowledgeFromDevice MediumException.
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (MediumException exception)
            {
                // A MediumException is logged and rethrown unchanged, so it keeps its own error
                // id.
                this.Logger?.Error(exception.Message, exception, nameof(InitializeAsync));
                throw;
            }
            catch (Exception exception)
            {
                string message = "Initialization of NoahLink Wireless failed";
                this.Logger?.Error(message, exception, nameof(InitializeAsync));
                // Any other failure becomes a NoAcknowledgeFromDevice MediumException, with the
                // original exception attached as its inner exception.
                throw new MediumException(ErrorId.NoAcknowledgeFromDevice, false, message, exception);
            }
        }

        public async Task SetAvailabilityAsync(bool value)
        {
            this.Logger?.Debug(() => $"Medium available {value}");

            // The flag is stored before the branch, so when the medium is lost,
            // ForceCloseDeviceAsync below receives false.
            this.IsMediumAvailable = value;

            // Making the medium available again only sets the flag; nothing is reopened here.
            if (!value)
            {
                // Each connected device is told of a ConnectionError before the map is emptied.
                foreach (var device in this._connectedDevices)
                {
                    this.Logger?.Debug(() => "Report Connection error " + device.Key);
                    device.Value.RaiseConnectionStateChanged(ConnectionStatus.ConnectionError);
                }

                this._connectedDevices.Clear();

                this.Logger?.Warn("Noahlink Wireless device is disconnected");

                await this.noahLinkWirelessDriverFacade
                    .ForceCloseDeviceAsync(this.IsMediumAvailable).ConfigureAwait(false);
            }
        }

        /// <summary>Detects programming device asynchronous.</summary>
        /// <param name="onlyFirstInstance">if set to <c>true</c> [only first instance].</param>
        /// <param name="cancellationToken">The cancellation token to stop the run.</param>
        /// <returns>
        ///   Collection of dictionaries containing information about the detected programming devices.
        /// </returns>
        public virtual Task<ICollection<IDictionary<string, string>>> DetectProgrammingDeviceAsync(bool onlyFirstInstance,
                                                                         CancellationToken cancellationToken)
        {
            // Detection does no scanning: it reports at most one instance, and only when the
            // facade already holds programming device information; otherwise the returned list is
            // empty.
            ProgrammingDeviceInformation pdi = this.noahLinkWirelessDriverFacade.ProgrammingDeviceInformation;

            List<IDictionary<string, string>> instances = new List<IDictionary<string, string>>(1);

            if (pdi != null)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                dict["Name"] = "NoahLinkWireless";
                dict["SupportsWireless"] = "True";
                dict["SupportsWired"] = "False";
                dict["ProgrammingMediumType"] = "NoahLinkWireless";

                IMediumUpgrade mediumUpgrade = this.mediumUpgradeFactory.Create();

                // Firmware entries are added only when upgrade info can be read; otherwise they
                // are absent, but HardwareVersion is still added.
                if (mediumUpgrade.GetMediumUpgradeInfo(out MediumUpgradeInfo mui))
                {
                    dict.Add("CanBeUpgraded", mui.CanBeUpgraded.ToString());
                    dict.Add("AvailableFirmwareVersion", mui.AvailableVersion?.ToString());
                    dict.Add("FirmwareVersion", mui.CurrentVersion?.ToString());
                    dict.Add("SerialNo", mui.SerialNumber);
                    // A missing DLL version becomes the string form of a default Version, which is
                    // 0.0.
                    dict.Add("DllVersion", mui.NibelungDllVersion ?? new Version().ToString());
                }
                else
                {
                    this.Logger?.Error("Unable to get NoahlinkWireless firmware information, perhaps NoahlinkWireless is detached.");
                }

                string hardwareVersion = pdi.HardwareVersion;
                dict.Add("HardwareVersion", hardwareVersion);

                instances.Add(dict);
            }

            return Task.FromResult((System.Collections.Generic.ICollection<System.Collections.Generic.IDictionary<string, string>>)instances);
        }

        public string MediumHardwareProtocol(string mediumSoftwareProtocol)
        {
            // Matching ignores case through ToUpperInvariant, so "ble" maps to BLE and "pif2" to
            // IIC; any other value throws NotSupportedException, and a null argument fails at the
            // ToUpperInvariant call.
            switch (mediumSoftwareProtocol.ToUpperInvariant())
            {
                case "PIF2":
                    return "IIC";
                case "BLE":
                    return "BLE";
                default:
                    throw new NotSupportedException(mediumSoftwareProtocol + " is not supported!");
            }
        }

        /// <inheritdoc />
        public override async Task StartScanningAsync(
            IPortEnumerationCallback callback,
            InstrumentScanMode scanMode = default,
            CancellationToken token = default,
            string[] knownBlePorts = default)
        {
            // Results and bindings from the previous scan are dropped, so the next BindSideToPort
            // counts as a first binding and resets the LEDs.
            this._instrumentBondingStatus.Clear();
            this._portSideBindings.Clear();

            await this._ledController.SetDetectionStateAsync(true).ConfigureAwait(false);

            // clear devices so old devices are no long considering connected
            this.Devices.ForEach(d =>
            {
                if (d.Value.IsConnected)
                {
                    // A connected device cannot be disposed yet, so it is kept until the medium
                    // itself is disposed.
                    this._devicesToBeDisposedWithMedium.Add(d.Value);
                }
                else
                {
                    d.Value.Dispose();
                }
            });

            // From here on Devices holds only instruments reported by the new scan, so
            // CreatePortControllerAsync finds only those.
            this.Devices.Clear();

            // Identities are refreshed before they are handed to the facade as the scan's known
            // identities.
            this.bondingManager.UpdateDeviceIdentities(false);

            this.Logger?.Debug("Start scanning");
            // The callback is set before subscribing, so the first detection already finds it.
            this.DetectionCallback = callback;

            this.noahLinkWirelessDriverFacade.InstrumentDetected += InstrumentDetected;

            // The timeout is the default in milliseconds divided by 1000 with integer division, so
            // 2500 would give 2; this uses the constant, not the override read in InitializeAsync.
            await this.noahLinkWirelessDriverFacade.StartScanningAsync(scanMode,
                                                                       this.bondingManager.DeviceIdentities.ToArray(),
                                                                       NoahlinkWirelessMediumPropertiesConfiguration.DefaultScanningTimeoutMs / 1000,
                                                                       token).ConfigureAwait(false);
        }

        private void InstrumentDetected(object sender, InstrumentDetectedEventArgs e)
        {
            // The instrument's address serves as the port key in every map of this class.
            string port = e.Instrument.Address;

            Dictionary<string, long> resolvedIdentities = this.noahLinkWirelessDriverFacade.ResolvedIdentities;

            if (!this.Devices.TryAdd(port, e.Instrument))
            {
                // Security check, ignore answers from self (should not happen, but has happened)
                return;
            }

            // If the facade has resolved this address to a stored identity that the bonding
            // manager lists under another port, that identity's port is updated and saved before
            // the bonding check below.
            if (resolvedIdentities.TryGetValue(port, out long identityAddress))
            {
                IDeviceIdentity identity = this.bondingManager.GetDeviceIdentity(identityAddress);

                if (identity is not null && identity.Port != port)
                {
                    // Update/save new port identity
                    identity.Port = port;
                    this.bondingManager.UpdateDeviceIdentities(true);

                    this.Logger?.Info("Port changed " + port);
                };
            }

            bool isBonded = this.bondingManager.IsPortBonded(port);

            // TryAdd keeps the first status recorded for a port within a scan.
            this._instrumentBondingStatus.TryAdd(port, isBonded);
            this.Logger?.Debug(() => FormattableString.Invariant(
                    $"Hearing aid with Name: {e.Instrument.DeviceName}, Address: {e.Instrument.Address} is detected on Port: {port}, IsBonded = {isBonded}"));

            // After StopScanning the callback is null, so a detection is recorded but not
            // reported.
            this.DetectionCallback?.PortDetected(port, e.Instrument.DeviceName);
        }

        public override void StopScanning()
        {
            this.Logger?.Debug("Stop scanning");

            // The callback is cleared and the handler removed before the facade stops, so a
            // detection arriving during the stop is neither recorded nor reported.
            this.DetectionCallback = null;

            this.noahLinkWirelessDriverFacade.InstrumentDetected -= InstrumentDetected;

            try
            {
                this.noahLinkWirelessDriverFacade.StopScanning();
            }
            catch (WrappedHciCommandException wrappedException)
            {
                this.Logger?.Error("Failed to stop scanning: " + wrappedException.Message, wrappedException);

                // An HCI failure is rethrown as a MediumException whose message includes the
                // original text; in that case the LED detection state below is not reset.
                throw new MediumException(
                    ErrorId.NoAcknowledgeFromDevice,
                    false,
                    "Can not communicate with Noahlink Wireless:"
                    + wrappedException.Message);
            }

            // This override is synchronous, so it blocks on the LED update.
            this._ledController.SetDetectionStateAsync(false).GetAwaiter().GetResult();
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls, and calls made with disposing false, do nothing.
            if (this._disposed || !disposing)
            {
                return;
            }

            this.UnsubscribeUsbDetectEvent();

            // Connected-device entries are dropped without raising any state change, unlike in
            // SetAvailabilityAsync.
            this._connectedDevices.Clear();

            // Wrappers kept back from earlier scans are disposed first, then those of the current
            // scan.
            foreach (var wrapper in _devicesToBeDisposedWithMedium)
            {
                wrapper.Dispose();
            }

            _devicesToBeDisposedWithMedium.Clear();

            foreach (var device in this.Devices)
            {
                device.Value.Dispose();
            }

            // If the facade is null the whole close is skipped; otherwise it blocks while passing
            // this controller's id and availability flag.
            this.noahLinkWirelessDriverFacade?.CloseDeviceAsync(this._controllerId, this.IsMediumAvailable).GetAwaiter().GetResult();

            // Set this.disposed to true before calling base.Dispose(), because
            // base.Dispose() can be called through CloseDeviceAsync()
            this._disposed = true;

            base.Dispose(disposing);
        }

        protected override Task<IBluetoothLeDevice> CreateGenericDeviceAsync(IBleDeviceWrapper device)
        {
            // A new BluetoothLeDevice is built on every call, and it replaces any earlier entry
            // for the same address in the connected map.
            var bluetoothLeDevice = new BluetoothLeDevice(this.noahLinkWirelessDriverFacade,
                                                          this.bondingManager,
                                                          this.LoggerProvider,
                                                          device,
                                                          this._dataTransferStrategyFactory,
                                                          this.mediumConfiguration);

            this._connectedDevices[device.Address] = bluetoothLeDevice;
            return Task.FromResult((IBluetoothLeDevice)bluetoothLeDevice);
        }

        public async Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler, string mediumType)
        {
            // Set state to firmware update to make sure that led pattern is correct for state 'firmware update'
            await SetControllerStateAsync(null, ControllerState.FirmwareUpdate).ConfigureAwait(false);
            // The finally block sets the LEDs back to Initialized even when the upgrade throws,
            // and the exception still propagates.
            try
            {
                // A fresh upgrade object is created for each call.
                IMediumUpgrade mediumUpgrade = this.mediumUpgradeFactory.Create();
                await mediumUpgrade.UpgradeMediumAsync(mediumUpgradeCallbackHandler).ConfigureAwait(false);
            }
            finally
            {
                await SetControllerStateAsync(null, ControllerState.Initialized).ConfigureAwait(false);
            }
        }

        public override void SetApplicationId(int appId)
        {
            // The application id goes to the bonding manager along with the current app domain's
            // friendly name and the base directory.
            this.bondingManager.Initialize(appId, AppDomain.CurrentDomain?.FriendlyName, AppContext.BaseDirectory);
        }

        public override void BindSideToPort(string connectionId, string port, InstrumentSide side)
        {
            // NotSpecified cannot be shown on a side LED, so the call only logs a warning.
            if (side == InstrumentSide.NotSpecified)
            {
                this.Logger?.Warn(() => $"Cannot bind {side} to port {port}");
                return;
            }

            // If first binding then reset all bindings
            if (this._portSideBindings.IsEmpty)
            {
                // With a null port, SetControllerStateAsync uses NotSpecified, so every LED goes
                // to NotConnected before the first side is lit.
                this.SetControllerStateAsync(null, ControllerState.NotConnected).GetAwaiter().GetResult();
            }

            this.Logger?.Debug(() => $"Led pattern Bind side {side} to port {port}");

            // Add binding
            if (!this._portSideBindings.TryAdd(port, side))
            {
                // Unable to add binding, operation is the inverse
                InstrumentSide oppositeSide =
                    side == InstrumentSide.Left ? InstrumentSide.Right :
                                         InstrumentSide.Left;

                // TryUpdate replaces only the opposite side. Binding port A to Left and then to
                // Right turns the Left LED NotConnected and stores Right. Binding A to Left twice
                // fails both TryAdd and TryUpdate and simply lights Left again below.
                if (this._portSideBindings.TryUpdate(port, side, oppositeSide))
                {
                    this.Logger?.Debug(() => $"Led pattern Binding changed for port {port} from {oppositeSide} to {side}");
                    // Set old binding to NotConnected
                    this.SetControllerStateAsyncInternal(port, oppositeSide, ControllerState.NotConnected).GetAwaiter().GetResult();
                }
            }

            // The bound side is set to Connected in every case, whether the binding is new,
            // changed or repeated.
            this.SetControllerStateAsyncInternal(port, side, ControllerState.Connected).GetAwaiter().GetResult();
        }

        public override async Task SetControllerStateAsync(string port, ControllerState controllerState)
        {
            // A null port means no particular side, so the state is sent to the NotSpecified LED
            // target.
            InstrumentSide side = InstrumentSide.NotSpecified;

            // Unable to find InstrumentSide assignet to port
            if (port != null && !this._portSideBindings.TryGetValue(port, out side))
            {
                // Unknown port - No binding
                return;
            }

            await this.SetControllerStateAsyncInternal(port, side, controllerState).ConfigureAwait(false);
        }

        private async Task SetControllerStateAsyncInternal(string port, InstrumentSide side, ControllerState controllerState)
        {
            this.Logger?.Debug(() => $"{side}: Led pattern set {controllerState}, {port}");

            await this._ledController.UpdateAsync(side, controllerState).ConfigureAwait(false);
        }

        protected override async Task<IMediumPortController> CreatePortControllerAsync(string port)
        {
            // Devices holds only what the current scan detected, so a port from before the last
            // StartScanningAsync yields null rather than an exception.
            if (!this.Devices.TryGetValue(port, out var peripheral))
            {
                this.Logger?.Error($"Unable to locate peripheral for port: {port}");
                return null;
            }

            var device = await this.CreateGenericDeviceAsync(peripheral).ConfigureAwait(false);
            // The port is already a string, so this stores the same text.
            device.Port = port.ToString(CultureInfo.InvariantCulture);

            this.Logger?.Debug(" Created controller for port " + port);

            var result = new BluetoothLePortController(this.LoggerProvider, device, this);
            // Both events are wired to this controller's handlers before the port controller is
            // returned.
            result.CharacteristicValueChanged += this.PortControllerOnCharacteristicValueChanged;
            result.ConnectionStateChanged += this.PortControllerOnConnectionStateChanged;
            return result;
        }

        public override Task<bool> IsInstrumentBondedAsync(string port)
        {
            // An unknown port, or one detected only in an earlier scan, reports false.
            _ = this._instrumentBondingStatus.TryGetValue(port, out bool isBonded);

            return Task.FromResult(isBonded);
        }

        public override async Task CloseAsync()
        {
            // After Dispose the LEDs are left as they are; otherwise they go to NotLaunched and
            // then NotConnected, in that order, with no particular side.
            if (!this._disposed)
            {
                await this._ledController.UpdateAsync(InstrumentSide.NotSpecified, ControllerState.NotLaunched).ConfigureAwait(false);
                await this._ledController.UpdateAsync(InstrumentSide.NotSpecified, ControllerState.NotConnected).ConfigureAwait(false);
            }
        }
    }
}
