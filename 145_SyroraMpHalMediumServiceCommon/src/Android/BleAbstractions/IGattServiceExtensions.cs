/*
 * Finds a characteristic by UUID ignoring case; returns null when none matches, and
 * SingleOrDefault throws if several match.
 */
using System.Linq;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

public static class IGattServiceExtensions
{
    public static IGattCharacteristic FindCharacteristic(this IGattService service, string characteristicUuid)
    {
        return service.Characteristics.SingleOrDefault(c => string.Equals(c.Uuid, characteristicUuid, System.StringComparison.OrdinalIgnoreCase));
    }
}
