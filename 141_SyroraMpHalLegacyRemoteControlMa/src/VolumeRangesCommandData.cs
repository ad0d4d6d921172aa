/*
 * Decodes six signed bytes into minimum and maximum volumes for normal, streaming and tinnitus
 * use, in that order.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class VolumeRangesCommandData
{
    public static VolumeRanges FromCharacteristicData(byte[] rawVolumeRanges)
    {
        var expectedLength = 6;
        // Fewer than six bytes throws; extra bytes are ignored.
        if (rawVolumeRanges.Length < expectedLength)
        {
            throw new ArgumentException("Data does not contain the expected number of bytes");
        }

        return new VolumeRanges
        {
            MinVolume = (sbyte)rawVolumeRanges[0],
            MaxVolume = (sbyte)rawVolumeRanges[1],
            StreamingMinVolume = (sbyte)rawVolumeRanges[2],
            StreamingMaxVolume = (sbyte)rawVolumeRanges[3],
            TinnitusMinVolume = (sbyte)rawVolumeRanges[4],
            TinnitusMaxVolume = (sbyte)rawVolumeRanges[5],
        };
    }
}
