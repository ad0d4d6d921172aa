/*
 * Writes eight streaming band gains into the second half of a 16-byte equalizer value, leaving the
 * first eight tinnitus attenuation bytes untouched.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class EqualizerCommandData
{
    private const int TinnitusBandAttenuationCharacteristicLength = 8;
    private const int StreamingBandGainCharacteristicLength = 8;

    public static byte[] ToCharacteristicData(byte[] equalizerSettings, int[] bandGainsDb)
    {
        // Both length checks run before any byte is written, so a rejected call leaves the buffer
        // unchanged.
        if (equalizerSettings.Length != TinnitusBandAttenuationCharacteristicLength + StreamingBandGainCharacteristicLength)
        {
            throw new ArgumentException($"Invalid length of {nameof(equalizerSettings)}, expected: {TinnitusBandAttenuationCharacteristicLength + StreamingBandGainCharacteristicLength} actual: {equalizerSettings.Length}");
        }

        if (bandGainsDb.Length != StreamingBandGainCharacteristicLength)
        {
            throw new ArgumentException($"{nameof(bandGainsDb)} array is expected to have length {StreamingBandGainCharacteristicLength} actual length {bandGainsDb.Length}");
        }

        // Translate band gain settings to bytes and add them to the equalizer bytes at index 8 because the last 8 bytes are used for streaming
        for (var i = 0; i < StreamingBandGainCharacteristicLength; i++)
        {
            // Each gain keeps only its low byte, e.g. -3 becomes 0xFD.
            equalizerSettings[i + StreamingBandGainCharacteristicLength] = (byte)bandGainsDb[i];
        }

        // The caller's array is changed in place and returned.
        return equalizerSettings;
    }
}
