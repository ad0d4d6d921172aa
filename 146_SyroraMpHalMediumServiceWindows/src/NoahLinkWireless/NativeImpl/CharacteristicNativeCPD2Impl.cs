/*
 * Holds a second-generation library GATT characteristic together with the UUID of its service. It
 * exposes only the characteristic's full UUID through ICharacteristicWrapper, and gives out the
 * raw characteristic through Characteristic for code that works with the native object directly.
 * Dispose releases nothing.
 */
using System;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung2.GATT.Domain;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class CharacteristicNativeCPD2Impl : ICharacteristicWrapper
    {
        private readonly ICharacteristic characteristic;

        public string ServiceUuid { get; }

        /// <summary>
        /// Returns the same instance given to the constructor, not a copy, so callers act on the
        /// native characteristic itself.
        /// </summary>
        public ICharacteristic Characteristic { get { return characteristic; } }

        public CharacteristicNativeCPD2Impl(ICharacteristic characteristic, string serviceUuid)
        {
            // serviceUuid is stored before the null check on the characteristic and is never
            // validated.
            ServiceUuid = serviceUuid;

            if (characteristic == null)
            {
                throw new ArgumentNullException(nameof(characteristic));
            }

            this.characteristic = characteristic;
        }

        #region Implementation of ICharacteristicWrapper

        public string Uuid
        {
            // Returns null when the characteristic has no UUID.
            get { return characteristic.Uuid?.GetAsFullString(); }
        }

        #endregion
        #region Execution context


        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
