/*
 * Shares one CP device among several controllers and reports BLE instruments found while scanning.
 * OpenDeviceAsync registers a controller id, creates and initializes the device once from the
 * first enumerated device, then sets the launched LED pattern. CloseDeviceAsync and
 * ForceCloseDeviceAsync release the device only when no controller remains. Scanning either
 * creates a BLE device for each supported identity, or subscribes to scan updates and starts a
 * timed scan. In the timed case the update handler filters by RSSI, address, identity resolution
 * and service/company match, and raises InstrumentDetected once per address. Operations that touch
 * the device take cpDeviceLock, which is not reentrant, so LED updates run outside it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless
{
    /// <summary>
    /// Facade for connecting to a NoahLink Wireless using the Device Layer and Transport Layer. Intended to be used as singleton.
    /// </summary>
    public abstract class NoahLinkWirelessDriverFacadeBase : INoahLinkWirelessDriverFacade, IDisposable
    {
        private readonly IBondingManager bondingManager;
        private readonly ICPDeviceFactoryProvider cPDeviceFactoryProvider;
        /// <summary>
        /// Optional; when it is non-null, its Value replaces the detectionTimeout passed to
        /// OpenDeviceAsync.
        /// </summary>
        private readonly IScanningTimeoutNLWOverride scanningTimeoutNlwOverride;
        private readonly ILogger logger;

        /// <summary>
        /// The single shared CP device: null until OpenDeviceAsync succeeds, and null again after a
        /// close or a failed initialization.
        /// </summary>
        private ICPDeviceWrapper device;
        /// <summary>
        /// Identities the scan-update handler tries to resolve; this is set only when a continuous
        /// scan starts.
        /// </summary>
        private IDeviceIdentity[] deviceIdentitiesToResolve;
        private readonly IDeviceEnumeratorFactory enumeratorFactory;
        private const string PerformanceSensorName = "NoahLinkWirelessDriver";
        /// <summary>
        /// Used as a concurrent set of controller ids that hold the device open; the value is
        /// always true. The device is released only when the set is empty.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> activeControllers = new ConcurrentDictionary<Guid, bool>();

        // Using SemaphoreSlim instead of TaskCompletionSource as operation does not need to move state
        private readonly SemaphoreSlim cpDeviceLock = new SemaphoreSlim(1);
        /// <summary>
        /// Passed to every lock wait; Dispose cancels it, so pending waits throw
        /// OperationCanceledException instead of hanging.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        /// <summary>
        /// Maps a detected BLE address to the AddressValue of the identity it resolved to; it is
        /// cleared at each continuous scan start and exposed as is through ResolvedIdentities.
        /// </summary>
        private readonly Dictionary<string, long> resolvedIdentities = new Dictionary<string, long>();
        /// <summary>
        /// Addresses already reported in the current scan, so InstrumentDetected fires at most once
        /// per address per scan.
        /// </summary>
        private readonly List<string> detectedDevices = new List<string>();
        /// <summary>
        /// Set true only after InitializeAsync succeeds and cleared under the lock on close.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Extra wait after a scan starts, in milliseconds; it stays 0 (no wait) until
        /// OpenDeviceAsync sets it.
        /// </summary>
        private int scanningTimeoutMs = 0;

        /// <summary>
        /// Creates a new <see cref="NoahLinkWirelessDriverFacadeBase" />. Method <see cref="OpenDeviceAsync" /> must be called
        /// before
        /// any other methods in this class besides the constructor. <see cref="CloseDeviceAsync" /> must be called when the
        /// driver <see cref="NoahLinkWirelessDriverFacadeBase" /> are to be released. Only one instance of CP Device will be
        /// used.
        /// </summary>
        /// <param name="bondingManager"></param>
        /// <param name="deviceEnumeratorFactory"></param>
        /// <param name="cPDeviceFactoryProvider"></param>
        /// <param name="loggerProvider"></param>
        /// <param name="scanningTimeoutNlwOverride"></param>
        protected NoahLinkWirelessDriverFacadeBase(
            IBondingManager bondingManager,
            IDeviceEnumeratorFactory deviceEnumeratorFactory,
            ICPDeviceFactoryProvider cPDeviceFactoryProvider,
            ILoggerProvider loggerProvider,
            IScanningTimeoutNLWOverride scanningTimeoutNlwOverride = null)
        {
            this.bondingManager = bondingManager;
            this.cPDeviceFactoryProvider = cPDeviceFactoryProvider;
            this.scanningTimeoutNlwOverride = scanningTimeoutNlwOverride;
            enumeratorFactory = deviceEnumeratorFactory;
            // The logger is null when loggerProvider is null, so every log call uses the
            // null-conditional operator.
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        /// <inheritdoc />
        public bool IsCPDeviceInitialized
        {
            // Both conditions must hold: the setter only changes the flag, so a device whose flag
            // is false still reads as not initialized.
            get => device != null && isInitialized;
            set => isInitialized = value;
        }

        /// <inheritdoc />
        public string CpDeviceSerialNumber => device?.SerialNumber;

        /// <inheritdoc />
        public Dictionary<string, long> ResolvedIdentities => resolvedIdentities;

        /// <inheritdoc />
        public IEnumeratedDeviceWrapper FirstEnumeratedDevice
        {
            get
            {
                using (logger?.CreatePerformanceSensor(PerformanceSensorName))
                {
                    try
                    {
                        // Builds a fresh enumerator on every read and blocks synchronously on the
                        // async enumeration. Any exception becomes a logged warning and a null
                        // result.
                        var enumerator = enumeratorFactory.Create();
                        enumerator.Clear();
                        // FirstOrDefault yields null when no device is enumerated.
                        return enumerator.EnumerateDevicesAsync().GetAwaiter().GetResult().FirstOrDefault();
                    }
                    catch (Exception e)
                    {
                        logger?.Warn($"Error while creating enumerated device wrapper - most likely NLW was disconnected and reconnected rapidly. Exception: {e.Message}");
                        return null;
                    }
                }
            }
        }

        /// <inheritdoc />
        public ProgrammingDeviceInformation ProgrammingDeviceInformation
        {
            get
            {
                using (logger?.CreatePerformanceSensor(PerformanceSensorName))
                {
                    // Goes through ReadDeviceInformation, which takes cpDeviceLock synchronously,
                    // so this getter blocks while a scan holds the lock.
                    return ReadDeviceInformation();
                }
            }
        }

        /// <inheritdoc />
        public event EventHandler<InstrumentDetectedEventArgs> InstrumentDetected = (_, _) => { };

        private ProgrammingDeviceInformation ReadDeviceInformation()
        {
            // A synchronous wait; it throws OperationCanceledException once Dispose has cancelled
            // the token.
            cpDeviceLock.Wait(cancellation.Token);
            try
            {
                return ReadDeviceInformationUnLocked();
            }
            finally
            {
                cpDeviceLock.Release();
            }
        }

        /// <summary>
        /// The caller must hold cpDeviceLock.
        /// </summary>
        private ProgrammingDeviceInformation ReadDeviceInformationUnLocked()
        {
            // Before the device is opened this falls back to a fresh enumeration; afterwards it
            // uses the device's own enumerated device.
            IEnumeratedDeviceWrapper enumeratedDevice = device == null ? FirstEnumeratedDevice : device.EnumeratedDevice;
            if (enumeratedDevice?.ElectronicLabel == null)
            {
                return null;
            }

            // Null is returned only when both values are missing; either one alone is enough to
            // build the result.
            if ((enumeratedDevice.FirmwareVersionNumber == null) && (enumeratedDevice.SerialNumber == null))
            {
                return null;
            }

            // Elements 2 and 0 of ElectronicLabel are passed in that order, so the label needs at
            // least three elements or indexing throws.
            return new ProgrammingDeviceInformation(
                enumeratedDevice.FirmwareVersionNumber,
                enumeratedDevice.SerialNumber,
                enumeratedDevice.ElectronicLabel?[2],
                enumeratedDevice.ElectronicLabel?[0]);
        }

        /// <inheritdoc />
        public async Task SetLedPatternsAsync(LedPatternWrapper currentLedPatternLeft, LedPatternWrapper currentLedPatternRight)
        {
            using (logger?.CreatePerformanceSensor(PerformanceSensorName))
            {
                await cpDeviceLock.WaitAsync(cancellation.Token).ConfigureAwait(false);
                try
                {
                    // When the device is not open this does nothing, although the lock is still
                    // taken and released.
                    if (IsCPDeviceInitialized)
                    {
                        await device.SetLedsAsync(currentLedPatternLeft, currentLedPatternRight).ConfigureAwait(false);
                    }
                }
                catch (WrappedHciCommandException ex)
                {
                    // Only HCI command failures are swallowed; any other exception propagates
                    // after the finally block releases the lock.
                    logger?.Warn("Unable to set LED patterns. Ignoring error", ex); // Already logged in NLW DLL
                }
                finally
                {
                    cpDeviceLock.Release();
                }
            }
        }

        /// <inheritdoc />
        public async Task StartScanningAsync(InstrumentScanMode scanMode, IDeviceIdentity[] deviceIdentities, int period, CancellationToken cancellationToken)
        {
            using (IPerformanceSensor perfSensor = logger?.CreatePerformanceSensor(PerformanceSensorName))
            {
                await cpDeviceLock.WaitAsync(cancellation.Token).ConfigureAwait(false);

                try
                {
                    // This requires an opened device. Identities are narrowed to those the device
                    // supports, and the result may be null, which both branches tolerate.
                    deviceIdentities = device.FilterSupportedIdentities(deviceIdentities);
                    logger?.Debug(() => "Start scanning, number of device identities to resolve is " + deviceIdentities?.Length);
                    if (!device.IsScanning)
                    {
                        // Single-scan mode runs no radio scan: each identity is turned directly
                        // into a BLE device and reported.
                        if (scanMode == InstrumentScanMode.BleSingleScan)
                        {
                            if (deviceIdentities != null)
                            {
                                foreach (IDeviceIdentity identity in deviceIdentities)
                                {
                                    // Cancellation is checked between identities; devices already
                                    // reported stay reported.
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        break;
                                    }

                                    IBleDeviceWrapper bleDevice = await device.CreateDeviceAsync(identity).ConfigureAwait(false);
                                    InstrumentDetected(this, new InstrumentDetectedEventArgs(bleDevice));
                                }
                            }
                        }
                        else
                        {
                            // The handler is subscribed before the scan starts, so the first
                            // updates are not missed; StopScanning removes it.
                            device.OnScannedDevicesUpdates += DeviceOnScannedDevicesUpdatesAsync;
                            deviceIdentitiesToResolve = deviceIdentities;
                            // Per-scan state is reset, so devices reported in an earlier scan are
                            // reported again.
                            resolvedIdentities.Clear();
                            detectedDevices.Clear();
                            try
                            {
                                perfSensor?.Step("Starting scan...");
                                // The scan duration is period seconds; once the start returns, the
                                // extra wait below begins.
                                await device.StartScanningAsync(false, TimeSpan.FromSeconds(period)).ConfigureAwait(false);
                                perfSensor?.Step("Starting additional delay...");
                                const int delayMilliseconds = 100;
                                int delayTotalMs = 0;
                                // This polls in 100 ms steps while still holding cpDeviceLock, so
                                // other lock users wait until the timeout or cancellation. For
                                // example, 1000 ms gives 10 steps, and 250 ms gives 3 steps (300
                                // ms) because the check comes before each step.
                                while (!cancellationToken.IsCancellationRequested && delayTotalMs < scanningTimeoutMs)
                                {
                                    try
                                    {
                                        await Task.Delay(delayMilliseconds, cancellationToken).ConfigureAwait(false);
                                    }
                                    catch (TaskCanceledException)
                                    {
                                        // Task is cancelled because cancellation request. This is expected and should be ignored
                                    }

                                    // The counter advances even after a cancelled delay; the loop
                                    // then exits on the next cancellation check.
                                    delayTotalMs += delayMilliseconds;
                                }
                            }
                            catch (WrappedCPDException ex)
                            {
                                // WrappedCPDException is logged and not rethrown; the lock is
                                // still released in finally.
                                logger?.Error("Unable to scan. Ignoring error", ex);
                            }
                        }
                    }
                    else
                    {
                        // A second start while a scan is running is logged and otherwise ignored.
                        logger?.Error("Start scanning is requested while scanning is still running");
                    }
                }
                finally
                {
                    cpDeviceLock.Release();
                }
            }
        }

        /// <summary>
        /// Runs for each scan update, outside cpDeviceLock. Its checks run in order: RSSI
        /// threshold, already-reported address, identity resolution, then the service-and-company
        /// fallback.
        /// </summary>
        private async Task DeviceOnScannedDevicesUpdatesAsync(object sender, ScannedDeviceUpdateEventArgsWrapper e, CancellationToken cancellationToken)
        {
            IBleDeviceWrapper bleDevice = e.BleDevice;
            // The threshold is re-read from configuration on each update, so a changed app setting
            // applies without a restart.
            int rssiThreshold = GetRssiThreshold();

            int rssi = await bleDevice.GetRssiAsync().ConfigureAwait(false);
            // With a threshold of -80, an RSSI of -85 is dropped and -75 continues.
            if (rssi < rssiThreshold)
            {
                return; // Just ignore if it is less than our threshold
            }

            // Checked before resolution, so a reported device does not pay for another resolve
            // attempt.
            if (detectedDevices.Contains(e.BleDevice.Address))
            {
                return; // Already processed this device, skip it now
            }

            // Log lines in this block carry the device address in their scope.
            using (logger?.SetScopedContext(new LoggingScope(nameof(NoahLinkWirelessDriverFacadeBase) + "." + nameof(DeviceOnScannedDevicesUpdatesAsync), e.BleDevice.Address), logMethodStart: false))
            {
                try
                {
                    // option 1: It is a device we know and has a resolvable id
                    if (await TryResolveIdentityAsync(bleDevice).ConfigureAwait(false))
                    {
                        // Resolved path: the mapping was already stored by
                        // TryResolveIdentityAsync, and the address is now marked as reported.
                        logger?.Debug("Known device found  : {0,-20}, RSSI: {1,4}", new object[] { bleDevice.Address, rssi });
                        InstrumentDetected(this, new InstrumentDetectedEventArgs(bleDevice));
                        detectedDevices.Add(bleDevice.Address);
                        return;
                    }

                    // With this approach we miss a potential older boxer that only send 128 bit uuid in the Scan Response packet.
                    // That is not a ordinary target for the Noahlink Wireless plugin, so will just ignore it
                    const string uuidClass2 = "7D74F4BD-C74A-4431-862C-CCE884371592";
                    // The fallback needs both the advertised service uuid and the company match;
                    // either one alone is not reported.
                    bool isClass2Service = bleDevice.HasService(uuidClass2);
                    bool isSyroraDevice = bleDevice.IsCompany(263);
                    if (isSyroraDevice && isClass2Service)
                    {
                        logger?.Debug("Device found  : {0,-20}, RSSI: {1,4}", new object[] { bleDevice.Address, rssi });
                        InstrumentDetected(this, new InstrumentDetectedEventArgs(bleDevice));
                        detectedDevices.Add(bleDevice.Address);
                    }
                }
                catch (Exception exception)
                {
                    // Any error is logged at debug level, and the address is not added to
                    // detectedDevices, so a later update can try the same device again.
                    logger?.Debug("Detection error: " + exception.ToString());
                }
            }
        }

        /// <summary>
        /// Returns true only when the device matches one of the identities being resolved, and
        /// records that match in resolvedIdentities.
        /// </summary>
        private async Task<bool> TryResolveIdentityAsync(IBleDeviceWrapper bleDevice)
        {
            // Null or empty identity arrays skip resolution.
            if (deviceIdentitiesToResolve is not { Length: > 0 })
            {
                return false;
            }

            // The result is an index into deviceIdentitiesToResolve; -1 means no match.
            int bondedDeviceIndex = await bleDevice.ResolveDeviceIdentityAsync(deviceIdentitiesToResolve).ConfigureAwait(false);

            // The connected CP device may not be identified as a resolved address:
            if (bondedDeviceIndex == -1)
            {
                return false;
            }

            logger?.Debug(() => $"BLE device of Address {bleDevice.Address} is resolved, IsConnected {bleDevice.IsConnected} ");

            // For some unknown reason some devices will be detected with a private address, and then just before pairing the UI sends the public address.
            // By storing it with public address, we optimize so we do not need to pair both addresses:
            resolvedIdentities[bleDevice.Address] = deviceIdentitiesToResolve[bondedDeviceIndex].AddressValue;

            logger?.Debug(() => $"Ble device {bleDevice.ActualAddress} has Device Identity {deviceIdentitiesToResolve[bondedDeviceIndex].Address}");
            return true;
        }

        /// <summary>
        /// By looking at the builds, app.config gets a new version number, but the plugin's dll.config
        /// does not. This means it is impossible for us to check the xml-file app.config from code because we do not know which version it is.
        /// Thats why we only try "ConfigurationManager.AppSettings", and default to -80 if it is not possible.
        /// To overwrite it, pass "-run  -config  -set NoahlinkWirelessRssiThreshold -value  -90" for example.
        /// </summary>
        /// <returns></returns>
        private static int GetRssiThreshold()
        {
            // A missing or unparsable setting falls back to -80; for example, "-90" parses to -90.
            string strValue = ConfigurationManager.AppSettings["NoahlinkWirelessRssiThreshold"];
            if (!int.TryParse(strValue, out int rssiThreshold))
            {
                rssiThreshold = -80;
            }

            return rssiThreshold;
        }

        /// <inheritdoc />
        public void StopScanning()
        {
            using (logger?.CreatePerformanceSensor(PerformanceSensorName))
            {
                // Synchronous lock wait; this blocks while StartScanningAsync holds the lock
                // during its timed wait.
                cpDeviceLock.Wait(cancellation.Token);
                try
                {
                    // On a closed device this returns before unsubscribing the scan handler.
                    if (!IsCPDeviceInitialized)
                    {
                        logger?.Warn("Stop scanning is called when NWL is closed");
                        return;
                    }

                    if (device.IsScanning)
                    {
                        logger?.Debug("Stopping scan on CPD device.");
                        device.StopScanningAsync();
                    }
                    else
                    {
                        logger?.Warn("Scanning is already stopped");
                    }

                    // The handler is removed whether or not a scan was running.
                    device.OnScannedDevicesUpdates -= DeviceOnScannedDevicesUpdatesAsync;
                }
                finally
                {
                    cpDeviceLock.Release();
                }
            }
        }

        /// <inheritdoc />
        public async Task OpenDeviceAsync(Guid controllerId, MediumConnection mediumConnection, int detectionTimeout)
        {
            using (logger?.CreatePerformanceSensor(PerformanceSensorName))
            {
                // Every open registers its controller, even when the device is already open, so
                // each open needs a matching close.
                activeControllers.AddOrUpdate(controllerId, true, (_, _) => true);
                // The override wins over detectionTimeout; this is updated on every open, even
                // when the device is already open.
                scanningTimeoutMs = scanningTimeoutNlwOverride?.Value ?? detectionTimeout;

                // Fast path without the lock; the check is repeated under the lock below.
                if (IsCPDeviceInitialized)
                {
                    return;
                }

                // The lock is taken after the initialized check, so the check is repeated under
                // the lock and only the first of two racing opens creates a device.
                await cpDeviceLock.WaitAsync(cancellation.Token).ConfigureAwait(false);
                try
                {
                    if (IsCPDeviceInitialized)
                    {
                        return;
                    }

                    // The device is assigned before InitializeAsync, so the WrappedCPDException
                    // handler can dispose a partly initialized device.
                    device = await CreateDeviceAsync(mediumConnection).ConfigureAwait(false);
                    await device.InitializeAsync().ConfigureAwait(false);
                    IsCPDeviceInitialized = true;
                }
                catch (WrappedNoNoahLINKWirelessFoundException ex)
                {
                    logger?.Error("Failed to initialize Noahlink Wireless.", ex);
                    // Mapped to a MediumException with the no-device error id; the controller
                    // stays registered.
                    throw new MediumException(ErrorId.NoNoahLinkWirelessFoundException, false, ex.Message);
                }
                catch (WrappedCPDException ex)
                {
                    // Disposing and nulling the device makes the next open start from a fresh
                    // enumeration.
                    device?.Dispose();
                    device = null;
                    throw new MediumException(ErrorId.Unknown, false, ex.Message);
                }
                finally
                {
                    cpDeviceLock.Release();
                }

                // Runs after the lock is released because SetLedPatternsAsync takes the same
                // non-reentrant lock; it runs only when this call created the device.
                await SetLedPatternsAsync(LedPatternWrapper.Launched, LedPatternWrapper.Launched).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Called under cpDeviceLock; the device is normally null here, so the first enumerated
        /// device chooses the factory.
        /// </summary>
        private Task<ICPDeviceWrapper> CreateDeviceAsync(MediumConnection mediumConnection)
        {
            IEnumeratedDeviceWrapper enumeratedDevice = device == null ? FirstEnumeratedDevice : device.EnumeratedDevice;
            ICPDeviceFactory deviceFactory = cPDeviceFactoryProvider.Create(enumeratedDevice);
            return deviceFactory.CreateAsync(bondingManager, mediumConnection);
        }

        /// <inheritdoc />
        public Task CloseDeviceAsync(Guid controllerId, bool isMediumAvailable)
        {
            using (logger?.CreatePerformanceSensor(PerformanceSensorName))
            {
                // An unknown id is only logged; the release check still runs.
                if (!activeControllers.TryRemove(controllerId, out _))
                {
                    logger?.Warn(() => $"Controller with id: {controllerId} could not be removed on closing device");
                }

                // The device is actually released only if no controller remains.
                return CloseDeviceAsync(isMediumAvailable);
            }
        }

        /// <inheritdoc />
        public Task ForceCloseDeviceAsync(bool isMediumAvailable)
        {
            using (logger?.CreatePerformanceSensor(PerformanceSensorName))
            {
                // Dropping all controllers makes the release happen regardless of how many opens
                // are outstanding.
                activeControllers.Clear();
                return CloseDeviceAsync(isMediumAvailable);
            }
        }

        private async Task CloseDeviceAsync(bool isMediumAvailable)
        {
            // Checked outside the lock; the flag is cleared under the lock below.
            if (activeControllers.IsEmpty && IsCPDeviceInitialized)
            {
                if (device?.EnumeratedDevice != null)
                {
                    logger?.Debug(() => $"Noahlink Wireless device with serial number {device.SerialNumber} is released");
                    // Set before taking the lock, because SetLedPatternsAsync acquires it itself.
                    await SetLedPatternsAsync(LedPatternWrapper.NotLaunched, LedPatternWrapper.NotLaunched).ConfigureAwait(false);

                    await cpDeviceLock.WaitAsync(cancellation.Token).ConfigureAwait(false);
                    try
                    {
                        IsCPDeviceInitialized = false;
                        // The device receives the medium-availability flag before it is disposed.
                        device.IsMediumAvailable = isMediumAvailable;
                        device.Dispose();
                        device = null;
                    }
                    finally
                    {
                        cpDeviceLock.Release();
                    }
                }
            }
        }

        #region IDisposable Members

        /// <inheritdoc cref="IDisposable.Dispose" />
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the device and disposes the <see cref="cancellation" />, <see cref="cpDeviceLock" /> and
        /// <see cref="device" /> fields.
        /// </summary>
        /// <param name="disposing">
        /// true to dispose managed resources and needed unmanaged resources, false to dispose unmanaged
        /// resources
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            using (logger?.CreatePerformanceSensor(PerformanceSensorName))
            {
                // Blocks until the forced close finishes; that close releases the device only when
                // it has an enumerated device.
                ForceCloseDeviceAsync(true).GetAwaiter().GetResult();
                // Waits up to one second for an in-flight lock holder; the result is not checked.
                cpDeviceLock?.Wait(TimeSpan.FromSeconds(1));
                // Cancelling wakes any waiters on the lock with OperationCanceledException before
                // the semaphore is disposed.
                cancellation.Cancel();
                cpDeviceLock?.Dispose();
                cancellation.Dispose();
                // This disposes a device still present, for example one whose EnumeratedDevice was
                // null, which the close path skips.
                device?.Dispose();
            }
        }

        #endregion
    }
}
