/*
 * Adapts a native CPD2 device object to the ICPDeviceWrapper contract: enumerated devices, scanned
 * devices and created BLE devices come back in their CPD2 wrapper types, and library exceptions
 * are rethrown as wrapped exceptions. Construction starts an asynchronous initialization that
 * reads the device info and, when a serial number is present, derives the 16-byte key that
 * InitializeAsync later passes to the native device. Callers should therefore await Initialization
 * before InitializeAsync so that the derived key is used. Scan updates are relayed through one
 * native subscription, held only while this wrapper has subscribers. Dispose stops scanning,
 * clears the resolving list and releases the native device.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl.Extensions;
using Syrora.MpHal.LoggingInterface;
using Nibelung.Domain;
using Nibelung2.Communication.Base.HCI;
using Nibelung2.CPD;
using Nibelung2.CPD.Device;
using Nibelung2.CPD.Exceptions;
using Nibelung2.GATT;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    class CPDevice2NativeImpl : ICPDeviceWrapper
    {
        #region cctor

        /// <summary>
        /// Owned by this wrapper: Dispose disposes it and sets the field to null, so a second
        /// Dispose finds nothing to do.
        /// </summary>
        private ICPDevice nativeCPDevice;
        /// <summary>
        /// Stays null until InitializeInternalAsync has awaited the enumerated device's own
        /// initialization, so EnumeratedDevice returns null before Initialization completes.
        /// </summary>
        private IEnumeratedDeviceWrapper enumeratedDeviceWrapper;
        private ILoggerProvider loggerProvider;

        public bool IsMediumAvailable { get; set; } = true;

        /// <summary>
        /// Passed as the active-scanning flag on every StartScanningAsync call, so scans here are
        /// passive.
        /// </summary>
        const bool UseActiveScanning = false;

        /// <summary>
        /// Key handed to the native InitializeAsync; it keeps this initial value unless
        /// InitializeInternalAsync finds a non-empty serial number and replaces it.
        /// </summary>
        private byte[] deviceIrk = new byte[] 
                { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


        public CPDevice2NativeImpl(ICPDevice nativeCPDevice, ILoggerProvider loggerProvider)
        {
            this.nativeCPDevice = nativeCPDevice ?? throw new ArgumentNullException(nameof(nativeCPDevice));
            this.loggerProvider = loggerProvider;
            // Started without awaiting; any exception in the initialization ends up in this task
            // and surfaces only when a caller awaits Initialization.
            this.Initialization = this.InitializeInternalAsync();
        }

        /// <summary>
        /// Steps run in order: the enumerated-device wrapper is published only after its own
        /// initialization, then the device info is read and the key is derived from the serial
        /// number.
        /// </summary>
        private async Task InitializeInternalAsync()
        {
            var enumeratedDevice = new EnumeratedDeviceNativeCPD2Impl(this.nativeCPDevice.EnumeratedDevice);
            await enumeratedDevice.Initialization.ConfigureAwait(false);
            this.enumeratedDeviceWrapper = enumeratedDevice;

            var deviceInfo = await nativeCPDevice.DeviceInfoAsync().ConfigureAwait(false);
            // A null device info leaves SerialNumber null, and a null or empty serial keeps the
            // initial key.
            SerialNumber = deviceInfo?.SerialNumber;

            if (!string.IsNullOrEmpty(SerialNumber))
            {
                var ireHash = FIBSCompatibleMD5HashHelper.ComputeHash(Encoding.UTF8.GetBytes(SerialNumber));
                // The 16 hash bytes are interleaved from both ends for the first twelve positions
                // and then taken in order, so the hash must have at least 16 bytes: indices run
                // 0,15,1,14,2,13,3,12,4,11,5,10, then 6,7,8,9.
                this.deviceIrk = new[] { ireHash[0], ireHash[15], ireHash[1], ireHash[14], ireHash[2], ireHash[13], ireHash[3], ireHash[12],
                    ireHash[4], ireHash[11], ireHash[5], ireHash[10], ireHash[6], ireHash[7], ireHash[8], ireHash[9] };
            }
        }

        public Task Initialization { get; }
        #endregion

        #region Implementation of ICPDeviceWrapper

        public bool IsScanning { get { return nativeCPDevice.IsScanning; } }

        public IEnumeratedDeviceWrapper EnumeratedDevice
        {
            get { return enumeratedDeviceWrapper; }
        }

        public string SerialNumber { get; private set; }

        private object lockObject = new object();

        private event AsyncEventHandler<ScannedDeviceUpdateEventArgsWrapper> onScannedDevicesUpdatesInternal;
        public event AsyncEventHandler<ScannedDeviceUpdateEventArgsWrapper> OnScannedDevicesUpdates
        {
            add
            {
                // The lock makes the first-subscriber check and the native attach one step, so two
                // concurrent first subscribers cannot attach the native handler twice.
                lock (lockObject)
                {
                    bool isFirstSubscriber = this.onScannedDevicesUpdatesInternal == null;
                    this.onScannedDevicesUpdatesInternal += value;

                    if (isFirstSubscriber)
                        this.nativeCPDevice.OnScannedDevicesUpdates += this.NativeCpDeviceOnOnScannedDevicesUpdatesImpl;
                }
            }

            remove
            {
                lock (lockObject)
                {
                    this.onScannedDevicesUpdatesInternal -= value;

                    // The native handler is detached only when the last subscriber has left;
                    // removing a handler that was never added leaves the delegate unchanged.
                    if (this.onScannedDevicesUpdatesInternal == null)
                        this.nativeCPDevice.OnScannedDevicesUpdates -= this.NativeCpDeviceOnOnScannedDevicesUpdatesImpl;
                }
            }
        }

        /// <summary>
        /// Wraps each scanned native device in a BleDeviceNativeCPD2Impl and awaits its
        /// initialization, so subscribers receive only initialized wrappers.
        /// </summary>
        private async Task NativeCpDeviceOnOnScannedDevicesUpdatesImpl(object sender, ScannedDeviceUpdateEventArgs e, CancellationToken cancellationToken)
        {
            var bleDeviceNativeImpl = new BleDeviceNativeCPD2Impl(e.BleDevice, this.loggerProvider);
            await bleDeviceNativeImpl.Initialization.ConfigureAwait(false);

            // Checked after the await, because every subscriber may have left while the device
            // wrapper was initializing.
            if (this.onScannedDevicesUpdatesInternal != null)
            {
                await this.onScannedDevicesUpdatesInternal(sender, new ScannedDeviceUpdateEventArgsWrapper(bleDeviceNativeImpl), cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Order matters: the device is initialized with the key first, then the connection policy
        /// is set, then DORMELIA initialization runs with fixed arguments passed unchanged. Library
        /// exceptions are rethrown as wrapped types.
        /// </summary>
        public async Task InitializeAsync()
        {
            try
            {
                await this.nativeCPDevice.InitializeAsync(this.deviceIrk).ConfigureAwait(false); 
                await this.nativeCPDevice.SetConnectionPolicyAsync(BleConnectionPolicy.OneConnectionForActiveAndOneForSecondary, 0, 10f, CancellationToken.None).ConfigureAwait(false);
                await this.nativeCPDevice.InitializeDORMELIAAsync(1250, 8, 2, 0, CancellationToken.None).ConfigureAwait(false);
            }
            catch (NoNoahLINKWirelessFoundException e)
            {
                throw new WrappedNoNoahLINKWirelessFoundException(e.Message, e);
            }
            catch (AlreadyConnectedException e)
            {
                throw new WrappedNoNoahLINKWirelessFoundException(e.Message, e);
            }
            catch (CPDException e)
            {
                throw new WrappedCPDException(e.Message, e);
            }
        }


        /// <summary>
        /// Any exception, including a failure to get the LED object, is rethrown as
        /// WrappedHciCommandException.
        /// </summary>
        public async Task SetLedsAsync(LedPatternWrapper currentLedPatternLeft, LedPatternWrapper currentLedPatternRight)
        {
            try
            {
                var led = await this.nativeCPDevice.GetLEDAsync().ConfigureAwait(false);
                await led.SetLedsAsync(currentLedPatternLeft.ToLedCPD2Pattern(), currentLedPatternRight.ToLedCPD2Pattern(), CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new WrappedHciCommandException(e.Message, e);
            }
        }


        public Task StopScanningAsync()
        {
            try
            {
                return nativeCPDevice.StopScanningAsync();
            }
            catch (HciCommandException e)
            {
                throw new WrappedHciCommandException(e.Message, e);
            }
        }

        /// <summary>
        /// The AggregateException clause unwraps a CPDException that arrives inside an aggregate,
        /// so callers see the same wrapped type either way.
        /// </summary>
        public async Task StartScanningAsync(bool once, TimeSpan period)
        {
            try
            {
                // Clear resolving list to make it easier to catch and create devices in the IDE,
                // since the IRK will be unresolvable since it was generated by a previous instance.
                await nativeCPDevice.ClearResolvingListAsync().ConfigureAwait(false);

                await nativeCPDevice.StartScanningAsync(once, UseActiveScanning, period).ConfigureAwait(false);
            }
            catch (CPDException e)
            {
                throw new WrappedCPDException(e.Message, e.InnerException);
            }
            catch (AggregateException e) when (e.InnerException is CPDException)
            {
                throw new WrappedCPDException(e.InnerException.Message, e.InnerException);
            }
            catch (HciCommandException e)
            {
                throw new WrappedHciCommandException(e.Message, e);
            }
        }

        public async Task<IBleDeviceWrapper> CreateDeviceAsync(IDeviceIdentity bleDeviceIdentity)
        {
            try
            {
                // The cast throws InvalidCastException for identities of another type, and no
                // catch clause here handles that. FilterSupportedIdentities lets callers drop such
                // identities first.
                var nativeDeviceIdentity = ((DeviceIdentityNativeCPD2Impl)bleDeviceIdentity).DeviceIdentity;
                var nativeBleDevice = await nativeCPDevice.CreateBleDeviceAsync(nativeDeviceIdentity, CancellationToken.None).ConfigureAwait(false);
                var ret = new BleDeviceNativeCPD2Impl(nativeBleDevice, this.loggerProvider);
                // The wrapper is returned only after its own initialization has finished.
                await ret.Initialization.ConfigureAwait(false);
                return ret;
            }
            catch (CPDException e)
            {
                throw new WrappedCPDException(e.Message, e.InnerException);
            }
            catch (AggregateException e) when (e.InnerException is CPDException)
            {
                throw new WrappedCPDException(e.InnerException.Message, e.InnerException);
            }
            catch (HciCommandException e)
            {
                throw new WrappedHciCommandException(e.Message, e);
            }
        }

        public IDeviceIdentity[] FilterSupportedIdentities(IDeviceIdentity[] deviceIdentities)
        {
            // The `as` test also drops null entries. A null array throws ArgumentNullException
            // from Where.
            return deviceIdentities.Where(d => (d as DeviceIdentityNativeCPD2Impl) != null).ToArray();
        }

        #endregion

        #region Execution context
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Scanning is stopped first and synchronously, blocking the disposing thread until
                // the native call finishes.
                if (this.nativeCPDevice?.IsScanning == true)
                {
                    this.nativeCPDevice.StopScanningAsync().GetAwaiter().GetResult();
                }

                try
                {
                    // HciException from clearing the resolving list is ignored, so disposal still
                    // reaches the native Dispose and the field reset below.
                    this.nativeCPDevice?.ClearResolvingListAsync().GetAwaiter().GetResult();
                }
                catch (HciException)
                {
                    // Do nothing
                }
                this.nativeCPDevice?.Dispose();
                this.nativeCPDevice = null;
                this.enumeratedDeviceWrapper = null;
            }
        }
        #endregion
    }
}
