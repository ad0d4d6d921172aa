/*
 * Reads a little-endian 32-bit program info version from bytes 0 to 3; e.g. 01 00 00 00 gives 1.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class ProgramInfoVersionCommandData
{
    public static int FromCharacteristicData(byte[] programInfoVersionBytes)
    {
        var programInfoVersion = (programInfoVersionBytes[3] << 24) | (programInfoVersionBytes[2] << 16) | (programInfoVersionBytes[1] << 8) | programInfoVersionBytes[0];
        return programInfoVersion;
    }
}
