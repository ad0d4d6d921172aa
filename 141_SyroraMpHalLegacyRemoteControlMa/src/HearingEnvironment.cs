/*
 * Decodes a hearing-environment characteristic value. Create picks a concrete version from flag
 * bits of byte 0; that version's constructor reads its own fields, while this base reads the
 * shared update-mode header. The static NotifySubscriber then lets the chosen version report
 * itself to the handler. Subclasses set Noise and Speech, which SoundScape combines.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal abstract class HearingEnvironment
{
    protected readonly byte[] characteristicData;

    protected HearingEnvironment(byte[] characteristicData)
    {
        this.characteristicData = characteristicData;

        // Bit 0 of byte 0 clear means per-second updates with the rate in byte 1; set means
        // per-event, leaving UpdateFrequency at 0. For example, bytes 0x00,0x05 give PerSecond at
        // 5.
        if ((characteristicData[0] & 0x01) == 0)
        {
            FrequencyUpdateMode = FrequencyUpdateMode.PerSecond;
            UpdateFrequency = characteristicData[1] & 0xFF;
        }
        else
        {
            FrequencyUpdateMode = FrequencyUpdateMode.PerEvent;
        }
    }

    public static void NotifySubscriber(
        ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler, string connectionId,
        string port, byte[] data)
    {
        var environment = Create(data);
        environment?.NotifySubscriber(legacyRemoteControlEventCallbackHandler, connectionId, port);
    }

    private static HearingEnvironment Create(byte[] characteristicData)
    {
        // Bit 4 is tested before bit 5, so a first byte of 0x30 yields version 8, 0x20 version 7
        // and 0x00 version 6.
        if (((characteristicData[0] & 0x10) >> 4) == 1)
        {
            return new HearingEnvironmentVersion8(characteristicData);
        }

        if (((characteristicData[0] & 0x20) >> 5) == 1)
        {
            return new HearingEnvironmentVersion7(characteristicData);
        }

        if (((characteristicData[0] & 0x20) >> 5) == 0)
        {
            return new HearingEnvironmentVersion6(characteristicData);
        }

        return null;
    }

    protected abstract void NotifySubscriber(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler, string connectionId, string port);

    protected SoundScape SoundScape =>
        (Noise, Speech) switch
        {
            (true, true) => SoundScape.Both,
            (false, true) => SoundScape.Speech,
            (true, false) => SoundScape.Noise,
            _ => SoundScape.NoNoiseNoSpeech
        };

    protected FrequencyUpdateMode FrequencyUpdateMode { get; }
    protected int UpdateFrequency { get; }
    protected bool Noise { get; set; }
    protected bool Speech { get; set; }
}
