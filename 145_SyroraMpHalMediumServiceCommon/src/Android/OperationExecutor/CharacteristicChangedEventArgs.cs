/*
 * Carries the device, the characteristic and the new value of a characteristic change
 * notification.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
    internal class CharacteristicChangedEventArgs : EventArgs, ICharacteristicChangedEventArgs
    {
        /// <summary>
        /// Device and characteristic must not be null. newValue may be null, and its array is
        /// stored by reference, so later writes by the caller show through NewValue.
        /// </summary>
        public CharacteristicChangedEventArgs(IBleDevice device, IGattCharacteristic characteristic, byte[] newValue)
        {
            this.Device = device ?? throw new ArgumentNullException(nameof(device));
            this.Characteristic = characteristic ?? throw new ArgumentNullException(nameof(characteristic));
            this.NewValue = newValue;
        }

        public IBleDevice Device { get; }

        public IGattCharacteristic Characteristic { get; }

        public byte[] NewValue { get; }
    }
}
