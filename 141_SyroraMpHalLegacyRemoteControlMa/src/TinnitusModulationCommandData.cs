/*
 * Converts tinnitus modulation settings to and from a raw value with the enabled flag in byte 0
 * and the type in byte 1.
 */
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class TinnitusModulationCommandData
{
    public static TinnitusModulationInfo FromCharacteristicData(byte[] rawTinnitusInfo)
    {
        var tinnitusInfo = new TinnitusModulationInfo
        {
            Enabled = rawTinnitusInfo[0] == 1,
            TinnitusModulationType = (TinnitusModulationType)rawTinnitusInfo[1],
        };

        return tinnitusInfo;
    }

    public static byte[] ToCharacteristicData(byte[] rawTinnitusInfo, bool isEnabled, TinnitusModulationType tinnitusModulationType)
    {
        rawTinnitusInfo[0] = (byte)(isEnabled ? 1 : 0);
        rawTinnitusInfo[1] = (byte)tinnitusModulationType;
        return rawTinnitusInfo;
    }
}
