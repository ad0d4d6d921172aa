/*
 * Converts volume to and from two bytes: a signed volume, then a mute byte that is 0 when muted
 * and 1 otherwise.
 */
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class VolumeCommandData
{
    public static byte[] ToCharacteristicData(int volume, bool muted)
    {
        var characteristicMuted = (byte)(muted ? 0x00 : 0x01);
        // Convert.ToSByte throws outside -128 to 127; -5 is sent as 0xFB.
        return new[] { (byte)Convert.ToSByte(volume), characteristicMuted };
    }

    public static VolumeInfo FromCharacteristicData(byte[] rawVolume, VolumeSource volumeSource)
    {
        return new VolumeInfo
        {
            Source = volumeSource,
            Volume = (sbyte)rawVolume[0],
            Muted = rawVolume[1] == 0,
        };
    }
}
