/*
 * Port-bound form of the GATT controller contract: the same operations without the port argument,
 * plus events for characteristic value and connection state changes on that port.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

public interface IGattMediumPortController
{
    int GetMTU();
    Task<int> GetRssiAsync();
    Task<string[]> GetGattServicesAsync();
    Task<string[]> GetGattCharacteristicsForServicesAsync(string serviceUuid);
    Task<byte[]> ReadGattCharacteristicAsync(string serviceUuid, string characteristicsUid);
    Task SetNotificationAsync(bool enable, string serviceUuid, params string[] characteristicsUids);
    Task<AttResponse> WriteGattCharacteristicAsync(string serviceUuid, string characteristicsUid, byte[] data);
    /// <summary>
    /// Returns only a Task; of the write methods, only WriteGattCharacteristicAsync yields an
    /// AttResponse.
    /// </summary>
    Task WriteGattCharacteristicWithoutResponseAsync(string serviceUuid, string characteristicsUid, byte[] data);
    event EventHandler<CharacteristicValueOnPortChangedEventArgs> CharacteristicValueChanged;
    event EventHandler<ConnectionStateOnPortChangedEventArgs> ConnectionStateChanged;
}
