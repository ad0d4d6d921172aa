/*
 * Decodes a streaming state value: byte 0 is the state, byte 1 the app ID, and byte 2 holds the
 * remote mic flags.
 */
using System.Collections;
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class StreamingStateCommandData
{
    public static StreamingStateInfo FromCharacteristicData(byte[] streamingStateData)
    {
        // BitArray numbers bits from the least significant, so 0x02 means requested but not
        // allowed.
        var flagParameters = new BitArray(new[] { streamingStateData[2] });

        var streamingStateInfo = new StreamingStateInfo
        {
            StreamingState = (StreamingState)streamingStateData[0],
            AppId = streamingStateData[1],
            RemoteMicAllowed = flagParameters[0],
            RemoteMicRequested = flagParameters[1],
        };

        // Only values of 10 bytes or more carry the last used address, bytes 3 to 8, and its
        // handle at byte 9.
        if (streamingStateData.Length >= 10)
        {
            var macAddressLength = 6;
            streamingStateInfo.LastUsedTvaBluetoothAddress = new byte[macAddressLength];
            Array.Copy(streamingStateData, 3, streamingStateInfo.LastUsedTvaBluetoothAddress, 0, macAddressLength);
            streamingStateInfo.LastUsedTvaSourceHandle = streamingStateData[9];
        }

        return streamingStateInfo;
    }
}
