/*
 * Decodes the version 6 layout: bytes 2 and 3 flag noise and speech, and bytes 4 to 19 hold eight
 * little-endian 16-bit fields. Each field is converted to a double by one of three scalings before
 * the whole set goes to the handler, so the array must hold at least 20 bytes.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal class HearingEnvironmentVersion6 : HearingEnvironment
{
    public HearingEnvironmentVersion6(byte[] characteristicData) : base(characteristicData)
    {
        // Only an exact value of 1 counts as true; any other value, including 2, gives false.
        Noise = characteristicData[2] == 1;
        Speech = characteristicData[3] == 1;
    }

    protected override void NotifySubscriber(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler, string connectionId, string port)
    {
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentChanged(
            connectionId,
            port,
            new HearingEnvironmentInfoVersion6
            {
                FrequencyUpdateMode = FrequencyUpdateMode,
                SoundScape = SoundScape,
                UpdateFrequency = UpdateFrequency,
                InputBroadbandLevel = this.BytesToDecibelLinear(this.characteristicData[4], this.characteristicData[5]),
                InputBroadbandNoiseFloor = this.BytesToDecibelLinear(this.characteristicData[6], this.characteristicData[7]),
                InputBroadbandModulationIndex = this.BytesToDecibelLinear(this.characteristicData[8], this.characteristicData[9]),
                InputBroadbandSignalToNoiseRatio = this.BytesToDecibelLinear(this.characteristicData[10], this.characteristicData[11]),
                NarrowbandSNR = this.BytesToDecibelLinear(this.characteristicData[12], this.characteristicData[13]),
                NarrowbandDirectionalGain = this.BytesToDecibelLogarithmic(this.characteristicData[14], this.characteristicData[15]),
                NarrowbandBetaActivityLevel = this.BytesToDecibel(this.characteristicData[16], this.characteristicData[17]),
                NarrowbandNoiseReductionLevel = this.BytesToDecibelLinear(this.characteristicData[18], this.characteristicData[19])
            });
    }

    /// <summary>
    /// The two bytes form an unsigned value from 0 to 65535, which is divided by 2048 and scaled by
    /// 48.1648; bytes 0x00,0x08 give 2048, so 1.0 times 48.1648.
    /// </summary>
    private double BytesToDecibelLinear(byte byte1, byte byte2)
    {
        return (byte1 | (byte2 << 8)) / Math.Pow(2, 11) * 48.1648;
    }

    private double BytesToDecibelLogarithmic(byte byte1, byte byte2)
    {
        var valueToConvert = (byte1 | (byte2 << 8)) / Math.Pow(2, 11);

        // Values of 0 or less map to 0 rather than negative infinity; bytes 0x00,0x10 give
        // 4096/2048 = 2, about 6.02.
        return valueToConvert <= 0 ? 0 : 20 * Math.Log10(valueToConvert);
    }

    private double BytesToDecibel(byte byte1, byte byte2)
    {
        return (byte1 | (byte2 << 8)) / Math.Pow(2, 11);
    }
}
