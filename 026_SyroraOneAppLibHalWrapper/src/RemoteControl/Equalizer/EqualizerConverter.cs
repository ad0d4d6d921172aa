using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer;

/// <summary>
/// Provides methods for performing the needed conversion calculations for the equalizer.
/// </summary>
public static class EqualizerConverter
{
    /// <summary>
    /// Handles the rounding calculations as dictated.
    /// </summary>
    /// <param name="bands">Take the value provided in -128 to 127 range.</param>
    /// <returns>Resulting <see cref="BandGains"/> band gains.</returns>
    public static BandGains AdjustBands(int[] bands)
    {
        // Non-empty input needs at least 8 entries, or the range slices throw.
        if (bands.Length == 0)
        {
            return BandGains.None;
        }

        double[] values = ConvertToDecibels(bands);
        values = Array.ConvertAll(values, Math.Round);
        // Band 0 is low, bands 1-3 are mid and bands 4-7 are high; each group takes its smallest
        // gain.
        int[] roundedBands = Array.ConvertAll(values, value => (int)Math.Clamp(Math.Round(value), int.MinValue, int.MaxValue));

        int low = roundedBands[0];
        int mid = roundedBands[1..4].Min();
        int high = roundedBands[4..8].Min();

        return new BandGains(low, mid, high);
    }

    /// <summary>
    /// Converts the given decibel values to SByte.
    /// </summary>
    /// <param name="inputValues">Take the value provided in -128 to 127 range.</param>
    /// <returns>Resulting values.</returns>
    public static int[] ConvertFromDecibelsToIntegers(double[] inputValues)
    {
        var returnBandGains = new int[inputValues.Length];

        for (int i = 0; i < inputValues.Length; i++)
        {
            var sbyteDBValue = ToSByte(inputValues[i]);
            // The sbyte is reinterpreted as unsigned, e.g. -32 becomes 224, matching the 0 to 255
            // range ConvertToDecibels expects.
            byte swappedValue = (byte)sbyteDBValue;
            returnBandGains[i] = swappedValue;
        }

        return returnBandGains;
    }

    /// <summary>
    /// Converts a BandGains structure into a integer vector for HAL.
    /// </summary>
    /// <remarks>The HAL Function for setting the values is called "SetStaticEq".
    ///          As the HAL Design is, it expect a int8 vector of 8 entries.
    ///          positions 0 correspond to band low, posisiton 1-3 to band mid and postion 4-7 to Band high.</remarks>
    /// <param name="bandGains">the band gains to set.</param>
    /// <returns>HAL compatible format.</returns>
    public static int[] ConvertBandGainsToHalFormat(BandGains bandGains)
    {
        // HAL is a different formate than we use so we will convert it here.
        double[] valuesHal = ConvertToHalVector(bandGains.Low, bandGains.Mid, bandGains.High);

        return ConvertFromDecibelsToIntegers(valuesHal);
    }

    /// <summary>
    /// Converts the given values into readable decibels.
    /// </summary>
    /// <param name="inputValues">Take the value provided in 0 to 255 range.</param>
    /// <returns>Readable decibels.</returns>
    public static double[] ConvertToDecibels(int[] inputValues)
    {
        var returnBandGains = new double[inputValues.Length];

        for (int i = 0; i < inputValues.Length; i++)
        {
            // Out of range inputs are clamped before the cast to sbyte, so 300 is treated as 255,
            // which is -1.
            var negativeinputValue = (byte)Math.Clamp(inputValues[i], 0, 255);
            var sbyteDBValue = (sbyte)negativeinputValue;

            var realDBValue = ToDecibels(sbyteDBValue);
            returnBandGains[i] = realDBValue;
        }

        return returnBandGains;
    }

    /// <summary>
    /// Converts band gains into a vector the Hearing Aids expect.
    /// </summary>
    /// <param name="lowBand">The low band.</param>
    /// <param name="midBand">The mid band.</param>
    /// <param name="highBand">The high band.</param>
    /// <returns>HAL compatible format.</returns>
    public static double[] ConvertToHalVector(double lowBand, double midBand, double highBand)
    {
        // HAL is a different formate than we use so we will convert it here.
        // HAL expect a vector of 8. where values 0, 1-3 and 4-7 correspond to each of the bands.
        double[] valuesHalFormat = new double[8];
        for (int i = 0; i < valuesHalFormat.Length; i++)
        {
            if (i < 1)
            {
                valuesHalFormat[i] = lowBand;
            }
            else if (i < 4)
            {
                valuesHalFormat[i] = midBand;
            }
            else
            {
                valuesHalFormat[i] = highBand;
            }
        }

        return valuesHalFormat;
    }

    private static sbyte ToSByte(double value)
    {
        // One step is k/32 dB with k = 20*log10(2), about 6.02, so one step is about 0.188 dB;
        // 6.02 dB maps to 32.
        var k = 20 * Math.Log10(2);
        var SoundRange = Math.Pow(2, 5);

        // Handle NaN and infinite cases
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return 0; // Default to 0 dB for invalid inputs
        }

        // Clamping bounds the result to about -24.1 to +23.9 dB; NaN and infinity were mapped to 0
        // earlier.
        var dB = (value / k) * SoundRange;

        // Clamp to valid range [-128, 127]
        var clampedDb = Math.Clamp(dB, sbyte.MinValue, sbyte.MaxValue);
        return (sbyte)Math.Round(clampedDb);
    }

    private static double ToDecibels(sbyte value)
    {
        var k = 20 * Math.Log10(2);
        var SoundRange = Math.Pow(2, 5);
        // Inverse of ToSByte: 127 gives about 23.9 dB and -128 gives about -24.1 dB.
        return value * (k / SoundRange);
    }
}
