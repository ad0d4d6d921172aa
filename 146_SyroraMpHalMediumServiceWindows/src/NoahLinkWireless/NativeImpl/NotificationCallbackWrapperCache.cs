/*
 * A thread-safe map from a (service UUID, characteristic UUID) pair to the notification callback
 * registered for it, with helpers that take the two strings separately.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using System.Collections.Concurrent;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class NotificationCallbackWrapperCache : ConcurrentDictionary<(string SericeUuid, string CharacteristicUuid), NotificationCallbackWrapper>
    {
        public bool TryGetCallback(string serviceUuid, string characteristicUuid, out NotificationCallbackWrapper notificationCallbackWrapper) =>
            TryGetValue((serviceUuid, characteristicUuid), out notificationCallbackWrapper);

        /// <summary>
        /// An existing callback for the same pair is replaced, not kept. Keys compare as string
        /// tuples, so UUID text that differs only in case counts as a different key.
        /// </summary>
        public void AddOrUpdate(string serviceUuid, string characteristicUuid, NotificationCallbackWrapper notificationCallbackWrapper) =>
            AddOrUpdate((serviceUuid, characteristicUuid), notificationCallbackWrapper, (_, __) => notificationCallbackWrapper);

        public bool TryRemoveCallback(string serviceUuid, string characteristicUuid, out NotificationCallbackWrapper removedItem) =>
            TryRemove((serviceUuid, characteristicUuid), out removedItem);
    }
}
