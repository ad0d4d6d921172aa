/*
 * Decodes two big-endian 32-bit second counts, time since boot in bytes 0 to 3 and total usage in
 * bytes 4 to 7, into TimeSpans.
 */
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class UsageInfoCommandData
{
    public static UsageInfo FromCharacteristicData(byte[] rawUsageInfo)
    {
        // E.g. 00 00 0E 10 gives 3600 seconds, one hour.
        var secondsSinceBoot = (rawUsageInfo[0] << 24) + (rawUsageInfo[1] << 16) + (rawUsageInfo[2] << 8) + rawUsageInfo[3];
        var totalUsageSeconds = (rawUsageInfo[4] << 24) + (rawUsageInfo[5] << 16) + (rawUsageInfo[6] << 8) + rawUsageInfo[7];

        return new UsageInfo
        {
            TimeSinceBoot = TimeSpan.FromSeconds(secondsSinceBoot),
            TotalUsageTime = TimeSpan.FromSeconds(totalUsageSeconds),
        };
    }
}
