/*
 * Builds the 8-byte value for selecting a streaming device: a fixed leading byte, the 6-byte
 * address, then the device handle.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class StreamingDeviceCommandData
{
    public static byte[] ToCharacteristicData(int deviceHandle, byte[]? macAddress)
    {
        const int deviceAddressLength = 6;
        const int resultBufferLength = 8;

        // A null address makes the comparison null != 6, which is true, so null is rejected too.
        if (macAddress?.Length != deviceAddressLength)
        {
            throw new ArgumentException($"Invalid length of {nameof(macAddress)}, expected: {deviceAddressLength} actual: {macAddress?.Length}");
        }

        if (deviceHandle < 0)
        {
            throw new ArgumentException($"{nameof(deviceHandle)} cannot be a negative value");
        }

        var rawStreamingDeviceInfo = new byte[resultBufferLength];
        rawStreamingDeviceInfo[0] = 0x10;
        System.Array.Copy(macAddress!, 0, rawStreamingDeviceInfo, 1, macAddress!.Length);
        // Handles above 255 keep only the low byte, e.g. 257 becomes 1.
        rawStreamingDeviceInfo[7] = (byte)deviceHandle;
        return rawStreamingDeviceInfo;
    }
}
