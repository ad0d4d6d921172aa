/*
 * Wraps a first-generation library GATT characteristic behind ICharacteristicWrapper and
 * ICharacteristicCPD1Wrapper, passing reads, writes and notification switches straight to it.
 * Values leaving the wrapper are copied into new byte arrays. Notifications are tagged with the
 * service UUID given at construction and with the characteristic's full UUID. ATT error responses
 * from acknowledged writes are rethrown as the medium service's AttErrorResponseException, and
 * disposal holds no resources.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung.CPD.Device;
using Nibelung.CPD.GATT;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class CharacteristicNativeCPD1Impl : ICharacteristicWrapper, ICharacteristicCPD1Wrapper
    {
        private readonly ICharacteristic characteristic;

        public string ServiceUuid { get; }

        /// <summary>
        /// Only the characteristic is checked for null; serviceUuid is stored as given, even null.
        /// </summary>
        public CharacteristicNativeCPD1Impl(ICharacteristic characteristic, string serviceUuid)
        {
            ServiceUuid = serviceUuid;

            if (characteristic == null)
            {
                throw new ArgumentNullException(nameof(characteristic));
            }

            this.characteristic = characteristic;
        }

        #region Implementation of ICharacteristicWrapper

        public byte[] Data
        {
            get
            {
                // Each access reads the characteristic again with no caching, and the call is
                // synchronous. A missing value or missing data returns null rather than an empty
                // array.
                GattValue gattValue = characteristic.ReadValue();

                if (gattValue == null || gattValue.Data == null)
                {
                    return null;
                }

                return gattValue.Data.ToArray();
            }
        }

        public string Uuid
        {
            // Returns null when the characteristic has no UUID.
            get { return characteristic.Uuid?.GetAsFullString(); }
        }

        public void EnableNotification(NotificationCallbackWrapper callBack)
        {
            // Each notification copies its value into a new array. The characteristic UUID is read
            // when the notification arrives, not when notification is enabled.
            characteristic.EnableNotification((NotificationEventArgs args) => { callBack(new NotificationEventArgsWrapper(args.Value.ToArray(), ServiceUuid, characteristic.Uuid.GetAsFullString())); });
        }

        public void DisableNotification()
        {
            characteristic.DisableNotification();
        }

        public Task WriteValueWithoutResponseAsync(byte[] newValue)
        {
            return characteristic.WriteValueWithoutResponseAsync(newValue);
        }

        public async Task WriteValueWithResponseAsync(byte[] data)
        {
            try
            {
                await characteristic.WriteValueAsync(data).ConfigureAwait(false);
            } catch (ReSound.Nibelung.ATT.Exceptions.Response.AttErrorResponseException e)
            {
                // The library's error code is narrowed to a byte for the wrapped exception; the
                // original exception is kept as the inner exception.
                throw new AttErrorResponseException(e.ErrorMessage, (byte)e.ErrorCode, e);
            }
        }
        #endregion
        #region Execution context


        /// <summary>
        /// No-op; derived classes can override it to release their own resources.
        /// </summary>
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
