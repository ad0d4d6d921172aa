/*
 * Writes bytes to a GATT characteristic given by service and characteristic ids, either without a
 * response or awaiting an ATT response.
 */
using System.Threading.Tasks;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal interface ICharacteristicWriter
    {
        Task WriteGattCharacteristicWithoutResponseAsync(string serviceUid, string characteristicsUid, byte[] data);
        Task<AttResponse> WriteGattCharacteristicAsync(string serviceUid, string characteristicsUid, byte[] data);
    }
}
