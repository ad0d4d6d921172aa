/*
 * Reads and writes eight tinnitus band attenuations kept in the first eight bytes of a raw value;
 * extra bytes in longer values are left alone.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class TinnitusBandAttenuationCommandData
{
    private const int TinnitusBandAttenuationCharacteristicLength = 8;

    public static int[] FromCharacteristicData(byte[] rawTinnitusBandAttenuation)
    {
        // A value shorter than eight bytes yields an empty array instead of throwing.
        if (rawTinnitusBandAttenuation.Length >= TinnitusBandAttenuationCharacteristicLength)
        {
            return rawTinnitusBandAttenuation
                .Take(TinnitusBandAttenuationCharacteristicLength)
                .Select(band => (int)band)
                .ToArray();
        }
        else
        {
            return Array.Empty<int>();
        }
    }

    public static byte[] ToCharacteristicData(byte[] rawTinnitusBandAttenuation, int[] bandAttenuation)
    {
        // A short raw value throws InvalidOperationException, while a wrong band count throws
        // ArgumentException.
        if (rawTinnitusBandAttenuation.Length < TinnitusBandAttenuationCharacteristicLength)
        {
            throw new InvalidOperationException("Tinnitus band attenuation not supported");
        }

        if (bandAttenuation.Length != TinnitusBandAttenuationCharacteristicLength)
        {
            throw new ArgumentException($"Tinnitus band attenuation array is expected to have length {TinnitusBandAttenuationCharacteristicLength} actual length {bandAttenuation.Length}");
        }

        for (int i = 0; i < TinnitusBandAttenuationCharacteristicLength; i++)
        {
            // Each attenuation keeps only its low byte, e.g. 300 is written as 44; the caller's
            // array is changed in place.
            rawTinnitusBandAttenuation[i] = (byte)bandAttenuation[i];
        }

        return rawTinnitusBandAttenuation;
    }

    public static bool IsSupported(byte[] rawTinnitusBandAttenuation)
    {
        return rawTinnitusBandAttenuation.Length >= TinnitusBandAttenuationCharacteristicLength;
    }
}
