/*
 * Device-level BLE data calls in which each read, write or notification change names its
 * characteristic as an argument. In ICharacteristicCPD1Wrapper, the characteristic object carries
 * these calls itself instead. Every call here is asynchronous.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IBleDeviceCPD2Wrapper
{
    Task EnableNotificationAsync(ICharacteristicWrapper characteristic, NotificationCallbackWrapper callbackWrapper);
    Task DisableNotificationAsync(ICharacteristicWrapper characteristicWrapper);
    Task WriteValueWithoutResponseAsync(ICharacteristicWrapper characteristicWrapper, byte[] data);
    Task WriteValueWithResponseAsync(ICharacteristicWrapper characteristicWrapper, byte[] data);
    Task<byte[]> ReadCharacteristicValueAsync(ICharacteristicWrapper characteristicWrapper);
}
