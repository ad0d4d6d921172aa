/*
 * Characteristic-level calls: the object holds its last Data and its writes, and turns
 * notifications on or off synchronously.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface ICharacteristicCPD1Wrapper
{
    byte[] Data { get; }
    Task WriteValueWithoutResponseAsync(byte[] newValue);
    void EnableNotification(NotificationCallbackWrapper callBack);
    void DisableNotification();
    Task WriteValueWithResponseAsync(byte[] data);
}
