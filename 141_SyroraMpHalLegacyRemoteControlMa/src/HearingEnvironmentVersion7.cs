/*
 * Decodes the version 7 layout, where bits 6 and 7 of byte 0 flag noise and speech and bytes 2 to
 * 19 pack 6-bit values, four to every three bytes. Bytes 2-4 give four level estimates, bytes 5-7
 * four signal-to-noise estimates and bytes 8-19 sixteen noise level estimates. Each value is
 * offset or scaled before all of them go to the handler, so the array needs at least 20 bytes.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal class HearingEnvironmentVersion7 : HearingEnvironment
{
    public HearingEnvironmentVersion7(byte[] characteristicData) : base(characteristicData)
    {
        Noise = (this.characteristicData[0] & 0x40) > 0;
        Speech = (this.characteristicData[0] & 0x80) > 0;
    }

    protected override void NotifySubscriber(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler, string connectionId, string port)
    {
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentChanged(
            connectionId,
            port,
            new HearingEnvironmentInfoVersion7
            {
                FrequencyUpdateMode = FrequencyUpdateMode,
                SoundScape = SoundScape,
                UpdateFrequency = UpdateFrequency,
                NoiseLevelEstimates = this.ExtractNoiseLevelEstimates(),
                LevelEstimates = this.ExtractLevelEstimates(),
                SignalToNoiseRatioEstimates = this.ExtractSignalToNoiseRatioEstimates()
            });
    }

    private double[] ExtractSignalToNoiseRatioEstimates()
    {
        var data = new byte[3];
        Array.Copy(this.characteristicData, 5, data, 0, 3);
        var values = ExtractValues(data);

        var signalToNoiseRatioEstimates = new double[values.Length];
        for (var i = 0; i < values.Length; i++)
        {
            // Each raw value runs from 0 to 63, so the results run from 1 to 8.875 in steps of
            // 0.125.
            signalToNoiseRatioEstimates[i] = 1 + ((double)values[i] / 8);
        }

        return signalToNoiseRatioEstimates;
    }

    private int[] ExtractLevelEstimates()
    {
        var data = new byte[3];
        Array.Copy(this.characteristicData, 2, data, 0, 3);
        var values = ExtractValues(data);

        var levelEstimates = new int[values.Length];
        for (var i = 0; i < values.Length; i++)
        {
            // Raw values 0 to 63 become 30 to 93.
            levelEstimates[i] = values[i] + 30;
        }

        return levelEstimates;
    }

    private int[] ExtractNoiseLevelEstimates()
    {
        var data = new byte[12];
        Array.Copy(this.characteristicData, 8, data, 0, 12);
        var values = ExtractValues(data);

        var noiseLevelEstimates = new int[values.Length];
        for (var i = 0; i < values.Length; i++)
        {
            // Uses the same offset as the level estimates, giving sixteen values from 30 to 93.
            noiseLevelEstimates[i] = values[i] + 30;
        }

        return noiseLevelEstimates;
    }

    private short[] ExtractValues(byte[] data)
    {
        // Bits are taken from the high end of each byte first: bytes 0xFF,0x00,0xC3 give 63, 48, 3
        // and 3. The input length must be a multiple of 3, otherwise indexing past the end throws.
        var extracted24Bits = new List<int>();
        for (var i = 0; i < data.Length; i += 3)
        {
            var first = data[i] & 0xFF;
            var second = data[i + 1] & 0xFF;
            var third = data[i + 2] & 0xFF;
            extracted24Bits.Add(first >> 2);
            extracted24Bits.Add(((first & 0x03) << 4) | (second >> 4));
            extracted24Bits.Add(((second & 0x0F) << 2) | (third >> 6));
            extracted24Bits.Add(third & 0x3F);
        }

        var returnValue = new short[extracted24Bits.Count];
        for (var j = 0; j < extracted24Bits.Count; j++)
        {
            returnValue[j] = (short)extracted24Bits[j];
        }

        return returnValue;
    }
}
