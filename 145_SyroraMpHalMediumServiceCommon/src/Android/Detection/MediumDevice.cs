/*
 * Stands in for the Bluetooth medium itself wherever an IBleDevice is expected. It reports that it
 * is never connected, a fixed address and name, zero connects, and a settable IsBluetoothOff flag
 * that it only stores. Reading IsBonded and calling any bond or connect operation throw
 * InvalidOperationException, and disposing it does nothing.
 */
#nullable enable annotations

using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    /// <summary>
    /// A fake BLE device that stands for the Bluetooth medium itself.
    /// </summary>
    internal class MediumDevice : IBleDevice, IDisposable
    {
        /// <summary>
        /// Never raised by this class.
        /// </summary>
        public event EventHandler<BluetoothProfileState>? GattConnectionStateChange;
        private bool isBluetoothOff;

        public bool IsConnected => false;
        /// <summary>
        /// A fixed non-hex text, so PortUtils.StringToByteArray returns null for it.
        /// </summary>
        public string Address => "BluetoothMedium";
        public string Name => "BluetoothMedium";

        /// <summary>
        /// Throws on read, so callers must not query bond state for this device.
        /// </summary>
        public bool IsBonded => throw new InvalidOperationException();
        
        public bool IsBluetoothOff
        {
            set => isBluetoothOff = value;
            get => isBluetoothOff;
        }
        
        public int ConnectCount => 0;
        public bool LastAutoConnect => true;

        public bool CreateBond()
        {
            throw new InvalidOperationException("Cannot create bond in fake medium device.");
        }

        public DeviceInfo Connect(bool autoConnect)
        {
            throw new InvalidOperationException("Cannot connect to a fake medium device.");
        }

        public DeviceInfo Connect()
        {
            throw new InvalidOperationException("Cannot connect to a fake medium device.");
        }

        public void Reconnect(bool autoConnect)
        {
            throw new InvalidOperationException("Cannot connect to a fake medium device.");
        }

        public void CancelConnect(string deviceAddress)
        {
            throw new InvalidOperationException("Cannot connect to a fake medium device.");
        }

        public IBluetoothGatt ConnectGatt(bool autoConnect)
        {
            throw new InvalidOperationException("Cannot connect to a fake medium device.");
        }

        private void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
