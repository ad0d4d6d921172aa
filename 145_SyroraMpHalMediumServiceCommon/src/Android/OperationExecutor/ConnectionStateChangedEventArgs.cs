/*
 * Immutable event data for a device connection state change, with the GATT status and the new
 * profile state.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves Device null and NewState at its default value, with GattStatus set explicitly to
        /// None.
        /// </summary>
        public ConnectionStateChangedEventArgs()
        {
            this.GattStatus = BluetoothGattStatus.None;
        }

        public ConnectionStateChangedEventArgs(IBleDevice device, BluetoothGattStatus gattStatus, BluetoothProfileState newState)
        {
            this.Device = device ?? throw new ArgumentNullException(nameof(device));
            this.GattStatus = gattStatus;
            this.NewState = newState;
        }

        public IBleDevice Device { get; }

        public BluetoothGattStatus GattStatus { get; }

        public BluetoothProfileState NewState { get; }
    }
}
