/*
 * Mutable event data for a device connection change: the GATT object, the device and the new
 * profile state.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android
{
    public class DeviceConnectionChangedEventArgs : EventArgs
    {
        public IBluetoothGatt DeviceGatt { get; set; }
        public IBleDevice Device { get; set; }
        public BluetoothProfileState ConnectionState { get; set; }
    }
}
