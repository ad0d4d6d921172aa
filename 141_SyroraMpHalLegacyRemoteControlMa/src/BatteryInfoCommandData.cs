/*
 * Builds a BatteryInfo from the first three bytes of a raw battery value: level, lifespan, then
 * threshold.
 */
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class BatteryInfoCommandData
{
    public static BatteryInfo FromCharacteristicData(byte[] batteryInfo)
    {
        return new BatteryInfo
        {
            Level = batteryInfo[0],
            LifeSpan = batteryInfo[1],
            Threshold = batteryInfo[2],
        };
    }
}
