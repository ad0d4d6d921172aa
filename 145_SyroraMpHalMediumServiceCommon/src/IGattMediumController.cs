/*
 * Port-addressed GATT access for a medium: MTU, RSSI, service and characteristic listing, reads,
 * notifications and writes, with UUIDs passed as strings.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

public interface IGattMediumController
{
    int GetMTU(string port);
    Task<int> GetRssiAsync(string port);
    Task<string[]> GetGattServicesAsync(string port);
    Task<string[]> GetGattCharactericsForServicesAsync(string port, string serviceUuid);
    Task<byte[]> ReadGattCharacteristicAsync(string port, string serviceUuid, string characteristicsUid);
    /// <summary>
    /// The params array lets one call cover several characteristics of a single service.
    /// </summary>
    Task SetNotificationAsync(string port, bool enable, string serviceUuid, params string[] characteristicsUids);
    /// <summary>
    /// Returns an AttResponse, whereas the without-response variant returns only a Task.
    /// </summary>
    Task<AttResponse> WriteGattCharacteristicAsync(string port, string serviceUid, string characteristicsUid, byte[] data);
    Task WriteGattCharacteristicWithoutResponseAsync(string port, string serviceUuid, string characteristicsUid, byte[] data);
}
