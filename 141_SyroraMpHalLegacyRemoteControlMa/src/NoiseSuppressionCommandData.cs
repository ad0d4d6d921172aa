/*
 * Encodes and decodes a noise suppression boost setting inside a raw characteristic value whose
 * length, 7, 8 or 9 bytes, selects the boost byte pattern. Enabling copies the pattern into the
 * bytes from index 2, disabling fills that span with 0xFF, and reading reports boost on only when
 * the span equals the pattern.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class NoiseSuppressionCommandData
{
    private const int PrePolarisBoostCharacteristicLength7 = 7;
    private const int PrePolarisBoostCharacteristicLength8 = 8;
    private const int PolarisBoostCharacteristicLength9 = 9;
    /// <summary>
    /// The 7- and 8-byte entries share a 5-byte pattern and the 9-byte entry has 6 bytes, so the
    /// span from index 2 always fits: 2+5 is at most 7 and 2+6 is at most 9.
    /// </summary>
    private static readonly Dictionary<int, byte[]> boostCharacteristicValues = new()
    {
        { PolarisBoostCharacteristicLength9, new byte[] { 0x03, 0x04, 0x05, 0x05, 0x03, 0x03 } },
        { PrePolarisBoostCharacteristicLength8, new byte[] { 0x02, 0x04, 0x01, 0x01, 0x04 } },
        { PrePolarisBoostCharacteristicLength7, new byte[] { 0x02, 0x04, 0x01, 0x01, 0x04 } },
    };

    public static byte[] ToCharacteristicData(byte[] currentSetting, bool enableBoost)
    {
        if (!boostCharacteristicValues.TryGetValue(currentSetting.Length, out var boostEnableConfiguration))
        {
            // An unsupported length yields an empty array instead of throwing.
            return Enumerable.Empty<byte>().ToArray();
        }

        if (enableBoost)
        {
            // Writes into the caller's array and returns it; bytes 0 and 1 stay, and so does the
            // last byte of an 8- or 9-byte value.
            System.Array.Copy(boostEnableConfiguration, 0, currentSetting, 2, boostEnableConfiguration.Length);
        }
        else
        {
            var disableValue = byte.MaxValue;
            var disableBoostSequence = Enumerable.Repeat(disableValue, boostEnableConfiguration.Length);
            System.Array.Copy(disableBoostSequence.ToArray(), 0, currentSetting, 2, boostEnableConfiguration.Length);
        }

        return currentSetting;
    }

    public static bool FromCharacteristicData(byte[] rawMakeAudible)
    {
        if (!boostCharacteristicValues.TryGetValue(rawMakeAudible.Length, out var boostEnableConfiguration))
        {
            return false;
        }

        return IsBoostEnabled(rawMakeAudible, boostEnableConfiguration);
    }

    private static bool IsBoostEnabled(byte[] rawMakeAudible, byte[] boostEnableConfiguration)
    {
        var boostConfigurationBytes = new byte[boostEnableConfiguration.Length];
        System.Array.Copy(rawMakeAudible, 2, boostConfigurationBytes, 0, boostConfigurationBytes.Length);

        return boostEnableConfiguration.SequenceEqual(boostConfigurationBytes);
    }

    public static bool IsSupported(byte[] rawMakeAudible)
    {
        return rawMakeAudible.Length == PolarisBoostCharacteristicLength9
               || rawMakeAudible.Length == PrePolarisBoostCharacteristicLength8
               || rawMakeAudible.Length == PrePolarisBoostCharacteristicLength7;
    }
}
