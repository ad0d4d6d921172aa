/*
 * Mutable event data for a service discovery result, holding the GATT object and its status.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android
{
    public class ServicesDiscoveredEventArgs : EventArgs
    {
        public IBluetoothGatt DeviceGatt { get; set; }

        public BluetoothGattStatus Status { get; set; }

        /// <summary>
        /// Status starts as None until set, and DeviceGatt stays null.
        /// </summary>
        public ServicesDiscoveredEventArgs()
        {
            this.Status = BluetoothGattStatus.None;
        }
    }
}
