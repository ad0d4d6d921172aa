/*
 * Decodes the version 8 layout, where bits 6 and 7 of byte 0 flag noise and speech and each field
 * is one byte that ExtractValue reads as a fixed-point number. Bytes 2-5 give noise level
 * estimates and bytes 6-9 signed signal-to-noise estimates. Bit 3 of byte 0 enables the voice
 * detectors in bytes 10 and 11, and bit 2 enables the A-weighted level in byte 12 and the feedback
 * descriptors in bytes 13 to 19. A field whose flag is clear is reported as 0, or as null for the
 * feedback descriptor.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal class HearingEnvironmentVersion8 : HearingEnvironment
{
    public HearingEnvironmentVersion8(byte[] characteristicData) : base(characteristicData)
    {
        Noise = (this.characteristicData[0] & 0x40) > 0;
        Speech = (this.characteristicData[0] & 0x80) > 0;
    }

    private double[] ExtractNoiseLevelEstimates()
    {
        var data = new byte[4];
        Array.Copy(this.characteristicData, 2, data, 0, 4);

        // Unsigned with one fractional bit, so 0x05 gives 2.5.
        return this.ExtractAllValues(data, false, 1);
    }

    private double[] ExtractSignalToNoiseRatioEstimates()
    {
        var data = new byte[4];
        Array.Copy(this.characteristicData, 6, data, 0, 4);

        // Signed with two fractional bits, so 0xFE is -2 as an sbyte and gives -0.5.
        return this.ExtractAllValues(data, true, 2);
    }

    private double ExtractOwnVoiceDetector()
    {
        var ownVoiceDetector = (double)0;
        // Each detector needs both the flag and a byte at its index, so a short array leaves 0
        // instead of throwing. Values are in 128ths, so 0x40 gives 0.5.
        if (((this.characteristicData[0] & 0x08) >> 3) == 1 && this.characteristicData.Length > 10)
        {
            ownVoiceDetector = this.ExtractValue(this.characteristicData[10], false, 7);
        }

        return ownVoiceDetector;
    }

    private double ExtractVoiceDetector()
    {
        var voiceDetector = (double)0;
        if (((this.characteristicData[0] & 0x08) >> 3) == 1 && this.characteristicData.Length > 11)
        {
            voiceDetector = this.ExtractValue(this.characteristicData[11], false, 7);
        }

        return voiceDetector;
    }

    private double ExtractAWeightedLevelEstimate()
    {
        var aWeightedLevelEstimate = (double)0;
        // No length is checked here, so with bit 2 set the array must reach index 12, and index 19
        // for the feedback descriptor.
        if (((this.characteristicData[0] & 0x04) >> 2) == 1)
        {
            aWeightedLevelEstimate = this.ExtractValue(this.characteristicData[12], false, 1);
        }

        return aWeightedLevelEstimate;
    }

    private FeedbackManagerDescriptor ExtractFeedbackManagerDescriptor()
    {
        if (((this.characteristicData[0] & 0x04) >> 2) == 1)
        {
            // Mean and Max are unsigned eighths; MaxFrequency is the raw byte value from 0 to 255.
            var onlineFeedbackManagerDescriptor = new OnlineFeedbackManagerDescriptor
            {
                Mean = this.ExtractValue(this.characteristicData[13], false, 3),
                Max = this.ExtractValue(this.characteristicData[14], false, 3),
                MaxFrequency = this.characteristicData[15] & 0xFF
            };
            // The path maxima are signed halves, so 0xFF gives -0.5.
            var feedbackPathsDescriptor = new FeedbackPathsDescriptor
            {
                MaxF1 = this.ExtractValue(this.characteristicData[16], true, 1),
                MaxF1Frequency = this.characteristicData[17] & 0xFF,
                MaxF2 = this.ExtractValue(this.characteristicData[18], true, 1),
                MaxF2Frequency = this.characteristicData[19] & 0xFF,
            };

            return new FeedbackManagerDescriptor
            {
                OnlineFeedbackManagerDescriptor = onlineFeedbackManagerDescriptor,
                FeedbackPathsDescriptor = feedbackPathsDescriptor
            };
        }

        return null;
    }

    private double[] ExtractAllValues(byte[] data, bool signed, int fractionalBitsCount)
    {
        var values = new double[data.Length];
        for (var i = 0; i < data.Length; i++)
        {
            values[i] = this.ExtractValue(data[i], signed, fractionalBitsCount);
        }

        return values;
    }

    private double ExtractValue(byte data, bool signed, int fractionalBitsCount)
    {
        // When signed is true the byte is read as -128 to 127, otherwise as 0 to 255; dividing by
        // 2 to the power of fractionalBitsCount sets the binary point.
        var unsignedValue = signed ? (sbyte)data : (data & 0xFF);

        return unsignedValue / Math.Pow(2, fractionalBitsCount);
    }

    protected override void NotifySubscriber(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler, string connectionId, string port)
    {
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentChanged(
            connectionId,
            port,
            new HearingEnvironmentInfoVersion8
            {
                FrequencyUpdateMode = FrequencyUpdateMode,
                SoundScape = SoundScape,
                UpdateFrequency = UpdateFrequency,
                VoiceDetector = this.ExtractVoiceDetector(),
                OwnVoiceDetector = this.ExtractOwnVoiceDetector(),
                NoiseLevelEstimates = this.ExtractNoiseLevelEstimates(),
                AWeightedLevelEstimate = this.ExtractAWeightedLevelEstimate(),
                SignalToNoiseRatioEstimates = this.ExtractSignalToNoiseRatioEstimates(),
                FeedbackManagerDescriptor = this.ExtractFeedbackManagerDescriptor()
            });
    }
}
