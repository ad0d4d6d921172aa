/*
 * Extracts eight streaming band gains from a 16-byte equalizer value as ints 0 to 255; any other
 * length yields an empty array.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class StreamingBandGainsCommandData
{
    private const int TinnitusBandAttenuationCharacteristicLength = 8;
    private const int StreamingBandGainCharacteristicLength = 8;

    public static int[] FromCharacteristicData(byte[] equalizerSettings)
    {
        if (equalizerSettings.Length == 16)
        {
            // Reversing, taking eight and reversing back selects indices 8 to 15 in their original
            // order.
            return equalizerSettings
                .Reverse()
                .Take(TinnitusBandAttenuationCharacteristicLength)
                .Reverse()
                .Select(x => (int)x)
                .ToArray();
        }
        else
        {
            return Array.Empty<int>();
        }
    }

    public static bool IsSupported(byte[] equalizerSettings)
    {
        return equalizerSettings.Length == 16;
    }
}
