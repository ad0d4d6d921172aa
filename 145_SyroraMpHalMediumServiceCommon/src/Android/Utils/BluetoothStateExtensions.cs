/*
 * Sorts Bluetooth adapter states into not ready and ready.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.Android.Utils
{
    internal static class BluetoothStateExtensions
    {
        public static bool IsBluetoothNotReady(this BluetoothState state)
        {
            // Off, TurningOn, TurningOff and BleTurningOff are not ready. On, BleOn, BleTurningOn
            // and Disconnected count as ready. Any other value throws ArgumentOutOfRangeException.
            switch (state)
            {
                case BluetoothState.Off:
                case BluetoothState.TurningOn:
                case BluetoothState.TurningOff:
                case BluetoothState.BleTurningOff:
                    return true;
                case BluetoothState.On:
                case BluetoothState.BleOn:
                case BluetoothState.BleTurningOn:
                case BluetoothState.Disconnected:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }
    }
}
