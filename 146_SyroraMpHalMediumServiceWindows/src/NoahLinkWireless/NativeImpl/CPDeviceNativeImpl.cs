/*
 * Adapts a programmer of the first Nibelung library to ICPDeviceWrapper. Each blocking library
 * call runs on the thread pool through Task.Run, and library exceptions are rewrapped in the
 * Wrapped exception types. The constructor derives the identity resolving key from the serial
 * number, and InitializeAsync is where that key is handed to the library. Scan results travel from
 * the library's event through a private event, which stays hooked to the library only while at
 * least one subscriber exists. Dispose stops a running scan before releasing the library device.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl.Extensions;
using Nibelung.CPD;
using Nibelung.CPD.Exceptions;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    /// <summary>
    /// The programmer of the first Nibelung library. Its calls are synchronous; they run on the
    /// thread pool. The identity resolving key is derived from the programmer's serial number the
    /// same way as for the second library.
    /// </summary>
    internal class CPDeviceNativeImpl : ICPDeviceWrapper
    {
        /// <summary>
        /// Passed to StartScanning on every scan, so scans here are always passive.
        /// </summary>
        private const bool UseActiveScanning = false;
        private readonly ILoggerProvider loggerProvider;
        /// <summary>
        /// Guards the subscriber check together with the hooking and unhooking of the library
        /// event, so two subscribers racing cannot hook it twice or leave it unhooked.
        /// </summary>
        private readonly object lockObject = new object();
        private CPDevice nativeCPDevice;
        private IEnumeratedDeviceWrapper enumeratedDeviceWrapper;
        /// <summary>
        /// Must stay 16 bytes long. It is replaced only when the programmer reports a non-empty
        /// serial number; otherwise the initial buffer is what Initialize receives.
        /// </summary>
        private byte[] deviceIrk = new byte[16];
        private event AsyncEventHandler<ScannedDeviceUpdateEventArgsWrapper> onScannedDevicesUpdatesInternal;

        public CPDeviceNativeImpl(CPDevice nativeCPDevice, ILoggerProvider loggerProvider)
        {
            // A null device is rejected here because InitializeAsync, SetLedsAsync and the
            // scanning methods use it without a null check until Dispose clears it.
            this.nativeCPDevice = nativeCPDevice ?? throw new ArgumentNullException(nameof(nativeCPDevice));
            this.loggerProvider = loggerProvider;
            this.enumeratedDeviceWrapper = new EnumeratedDeviceNativeCPD1Impl(nativeCPDevice.EnumeratedDevice);
            SerialNumber = nativeCPDevice.DeviceInfo?.SerialNumber;
            if (!string.IsNullOrEmpty(SerialNumber))
            {
                // The hash is taken over the UTF-8 bytes of the serial number and needs at least
                // 16 bytes, since indices 0 to 15 are read.
                var ireHash = FIBSCompatibleMD5HashHelper.ComputeHash(Encoding.UTF8.GetBytes(SerialNumber));
                // The key interleaves the hash: the first twelve bytes alternate between front and
                // back (0, 15, 1, 14, 2, 13 … 5, 10), and the last four are bytes 6, 7, 8, 9 in
                // order. For hash bytes h0..h15 the key is h0 h15 h1 h14 h2 h13 h3 h12 h4 h11 h5
                // h10 h6 h7 h8 h9.
                this.deviceIrk = new[] { ireHash[0], ireHash[15], ireHash[1], ireHash[14], ireHash[2], ireHash[13], ireHash[3], ireHash[12],
                    ireHash[4], ireHash[11], ireHash[5], ireHash[10], ireHash[6], ireHash[7], ireHash[8], ireHash[9] };
            }
        }

        public bool IsMediumAvailable { get; set; } = true;

        /// <summary>
        /// Reads false once Dispose has cleared the device, instead of throwing.
        /// </summary>
        public bool IsScanning => nativeCPDevice?.IsScanning == true;

        public IEnumeratedDeviceWrapper EnumeratedDevice => enumeratedDeviceWrapper;

        public string SerialNumber { get; }

        public event AsyncEventHandler<ScannedDeviceUpdateEventArgsWrapper> OnScannedDevicesUpdates
        {
            add
            {
                lock (lockObject)
                {
                    // Captured before adding, so only the change from no subscribers to one hooks
                    // the library event.
                    bool isFirstSubscriber = onScannedDevicesUpdatesInternal == null;
                    onScannedDevicesUpdatesInternal += value;
                    if (isFirstSubscriber)
                        nativeCPDevice.OnScannedDevicesUpdates += NativeCpDeviceOnScannedDevicesUpdates;
                }
            }
            remove
            {
                lock (lockObject)
                {
                    onScannedDevicesUpdatesInternal -= value;
                    // The library event stays hooked while any subscriber remains; it is unhooked
                    // only when the last one leaves.
                    if (onScannedDevicesUpdatesInternal == null)
                        nativeCPDevice.OnScannedDevicesUpdates -= NativeCpDeviceOnScannedDevicesUpdates;
                }
            }
        }

        /// <summary>
        /// Each library event is wrapped in a new BleDeviceNativeCPD1Impl, and the async handlers
        /// are awaited synchronously, so the library's raising thread is held until every handler
        /// has finished.
        /// </summary>
        private void NativeCpDeviceOnScannedDevicesUpdates(object sender, ScannedDeviceUpdateEventArgs e)
        {
            // The updates are handed on one after another, in the order the library raised them.
            onScannedDevicesUpdatesInternal?.Invoke(sender, new ScannedDeviceUpdateEventArgsWrapper(new BleDeviceNativeCPD1Impl(e.BleDevice, loggerProvider)), CancellationToken.None).GetAwaiter().GetResult();
        }

        public Task InitializeAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    nativeCPDevice.Initialize(deviceIrk);
                }
                catch (NoNoahLINKWirelessFoundException e)
                {
                    // The library exception stays attached as the inner exception.
                    throw new WrappedNoNoahLINKWirelessFoundException(e.Message, e);
                }
                catch (AlreadyConnectedException e)
                {
                    // An already-connected programmer is reported to callers as the same
                    // no-programmer-found exception as a missing one.
                    throw new WrappedNoNoahLINKWirelessFoundException(e.Message, e);
                }
                catch (CPDException e)
                {
                    throw new WrappedCPDException(e.Message, e);
                }
            });
        }

        public Task SetLedsAsync(LedPatternWrapper currentLedPatternLeft, LedPatternWrapper currentLedPatternRight)
        {
            return Task.Run(() =>
            {
                try
                {
                    nativeCPDevice.GetLED().SetLeds(currentLedPatternLeft.ToLedPattern(), currentLedPatternRight.ToLedPattern());
                }
                catch (Exception e)
                {
                    // Every failure, not only library ones, comes out as a
                    // WrappedHciCommandException.
                    throw new WrappedHciCommandException(e.Message, e);
                }
            });
        }

        public Task StopScanningAsync() => Task.Run(() => nativeCPDevice.StopScanning());

        public Task StartScanningAsync(bool once, TimeSpan period)
        {
            return Task.Run(() =>
            {
                try
                {
                    // The resolving list is emptied before each start, so a scan begins without
                    // entries from an earlier one.
                    nativeCPDevice.ClearResolvingList();
                    nativeCPDevice.StartScanning(once, UseActiveScanning, period);
                }
                catch (CPDException e)
                {
                    // Unlike InitializeAsync, the wrapped exception carries the library
                    // exception's own inner exception, not the library exception itself.
                    throw new WrappedCPDException(e.Message, e.InnerException);
                }
            });
        }

        public Task<IBleDeviceWrapper> CreateDeviceAsync(IDeviceIdentity bleDeviceIdentity)
        {
            return Task.Run<IBleDeviceWrapper>(() =>
            {
                try
                {
                    // An identity of any other type fails this cast with an InvalidCastException,
                    // which the CPDException handler does not catch. FilterSupportedIdentities
                    // gives the set that passes.
                    var nativeDeviceIdentity = ((DeviceIdentityNativeImpl)bleDeviceIdentity).DeviceIdentity;
                    return new BleDeviceNativeCPD1Impl(nativeCPDevice.CreateBleDevice(nativeDeviceIdentity), loggerProvider);
                }
                catch (CPDException e)
                {
                    throw new WrappedCPDException(e.Message, e.InnerException);
                }
            });
        }

        public IDeviceIdentity[] FilterSupportedIdentities(IDeviceIdentity[] deviceIdentities)
        {
            // Keeps only identities bonded through this library and drops second-library ones; an
            // empty input gives an empty array.
            return deviceIdentities.Where(d => d is DeviceIdentityNativeImpl).ToArray();
        }

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing.
            if (nativeCPDevice != null)
            {
                // Scanning is stopped before the library device is disposed.
                if (nativeCPDevice.IsScanning)
                {
                    nativeCPDevice.StopScanning();
                }

                nativeCPDevice.Dispose();
                nativeCPDevice = null;
                enumeratedDeviceWrapper = null;
            }
        }
    }
}
