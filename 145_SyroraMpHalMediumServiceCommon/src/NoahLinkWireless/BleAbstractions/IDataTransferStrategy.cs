/*
 * The same data calls as IBleDeviceCPD2Wrapper, but with the characteristic already bound, so
 * callers pass only data and callbacks.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IDataTransferStrategy
{
    Task EnableNotificationsAsync(NotificationCallbackWrapper callbackWrapper);
    Task DisableNotificationsAsync();
    Task WriteValueWithoutResponseAsync(byte[] data);
    Task WriteValueWithResponseAsync(byte[] data);
    Task<byte[]> ReadCharacteristicValueAsync();
}
