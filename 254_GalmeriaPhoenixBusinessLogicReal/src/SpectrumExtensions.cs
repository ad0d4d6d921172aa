namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

/// <summary>
/// Add and Subtract change the target spectrum in place and keep its frequency set; the delta is
/// read only through GetValue.
/// </summary>
public static class SpectrumExtensions
{
    /// <summary>
    /// Adds a spectrum to a spectrum. Missing frequencies in the added spectrum will be added with 0dB.
    /// </summary>
    /// <param name="spectrum">The spectrum</param>
    /// <param name="delta">The spectrum to add.</param>
    public static void Add(this Spectrum spectrum, Spectrum delta)
    {
        for (var i = 0; i < spectrum.Frequencies.Length; i++)
        {
            var freq = spectrum.Frequencies[i];
            // Per the summary, frequencies missing from delta add 0 dB; frequencies only in delta
            // are ignored.
            spectrum.Values[i] += delta.GetValue(freq);
        }
    }

    /// <summary>
    /// Subtracts a spectrum to a spectrum. Missing frequencies in the added spectrum will be subtracted with 0dB.
    /// </summary>
    /// <param name="spectrum">The spectrum</param>
    /// <param name="delta">The spectrum to subtract</param>
    public static void Subtract(this Spectrum spectrum, Spectrum delta)
    {
        for (var i = 0; i < spectrum.Frequencies.Length; i++)
        {
            var freq = spectrum.Frequencies[i];
            // Same in-place rule as Add, with the sign reversed.
            spectrum.Values[i] -= delta.GetValue(freq);
        }
    }

    /// <summary>
    /// Will find the index of a given frequency.
    /// </summary>
    /// <param name="spectrum">The spectrum</param>
    /// <param name="frequency">The frequency</param>
    /// <returns>The index of the frequency. If no value is found then -1 is returned.</returns>
    public static int FindIndex(this Spectrum spectrum, double frequency)
    {
        // Frequencies are compared with three digits of tolerance, so values from interpolation or
        // parsing that differ slightly still match.
        var doubleComparer = new DoubleComparer(3);
        return spectrum.Frequencies.ToList().FindIndex(f => doubleComparer.Equals(f, frequency));
    }

    /// <summary>
    /// Checks if a given frequency exists in the spectrum.
    /// </summary>
    /// <param name="spectrum">The spectrum</param>
    /// <param name="frequency">The frequency</param>
    /// <returns>True if the frequency has a value in the spectrum, other false</returns>
    public static bool HasValueAt(this Spectrum spectrum, double frequency)
    {
        // Uses the same tolerant comparison as FindIndex.
        return spectrum.FindIndex(frequency) >= 0;
    }

    /// <summary>
    /// Clip the spectrum values to the specified range
    /// </summary>
    /// <param name="spectrum">The spectrum</param>
    /// <param name="lowLimit">The smallest value allowed in the spectrum. Values lower than this are set to this value</param>
    /// <param name="highLimit">The biggest value allowed in the spectrum. Values higher than this are set to this value</param>
    public static void ClipToRange(this Spectrum spectrum, double lowLimit, double highLimit)
    {
        // When lowLimit is above highLimit the second pass wins, so every value ends at highLimit.
        spectrum.Values = spectrum.Values.Select(v => v < lowLimit ? lowLimit : v).ToArray();
        spectrum.Values = spectrum.Values.Select(v => v > highLimit ? highLimit : v).ToArray();
    }
}
