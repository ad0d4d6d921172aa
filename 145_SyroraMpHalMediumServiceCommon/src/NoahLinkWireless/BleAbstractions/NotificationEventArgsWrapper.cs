/*
 * Carries a received notification: the raw bytes plus the service and characteristic UUID strings
 * that identify where it came from.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// Wraps NoahLink_Wireless_Device_API.NotificationEventArgs
    /// </summary>
    public class NotificationEventArgsWrapper
    {
        public NotificationEventArgsWrapper(byte[] value, string serviceUuid, string characteristicUuid)
        {
            Value = value;
            ServiceUuid = serviceUuid;
            CharacteristicUuid = characteristicUuid;
        }

        /// <summary>
        /// Only Value can be reassigned after construction, and only inside this assembly; the
        /// array is stored as passed.
        /// </summary>
        public byte[] Value { get; internal set; }

        public string ServiceUuid { get; }

        public string CharacteristicUuid { get; }
    }
}
