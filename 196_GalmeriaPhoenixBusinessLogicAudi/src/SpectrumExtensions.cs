using System;
using System.Linq;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

/// <summary>
/// Helper method for Spectrum
/// </summary>
public static class SpectrumExtensions
{
    /// <summary>
    /// Adds two spectrums in the frequencies both is sharing.
    /// </summary>
    /// <param name="spectrum">Base spectrum</param>
    /// <param name="delta">what to add</param>
    public static void Add(this Spectrum spectrum, Spectrum delta)
    {
        // Iterates only the base spectrum's frequencies, so the result keeps its own frequency
        // grid; delta is sampled via GetValue at each of them, in place.
        for (int i = 0; i < spectrum.Frequencies.Length; i++)
        {
            double freq = spectrum.Frequencies[i];
            spectrum.Values[i] += delta.GetValue(freq);
        }
    }

    /// <summary>
    /// Subtracts two spectrums in the frequencies both is sharing.
    /// </summary>
    /// <param name="spectrum">Base spectrum</param>
    /// <param name="delta">what to subtract</param>
    public static void Subtract(this Spectrum spectrum, Spectrum delta)
    {
        // Same in-place pattern as Add: base frequencies are kept and delta is read at each one.
        for (int i = 0; i < spectrum.Frequencies.Length; i++)
        {
            double freq = spectrum.Frequencies[i];
            spectrum.Values[i] -= delta.GetValue(freq);
        }
    }

    /// <summary>
    /// Find the index of a frequency with precision 3.
    /// </summary>
    /// <param name="spectrum">The spectrum to search in</param>
    /// <param name="frequency">The frequency searched for</param>
    /// <returns>index of the spectrum containing the provided frequency</returns>
    public static int FindIndex(this Spectrum spectrum, double frequency)
    {
        // Frequencies are matched at three-digit precision so tiny floating-point differences
        // still count as equal; returns -1 when absent.
        var doubleComparer = new DoubleComparer(fractionalDigits: 3);
        return spectrum.Frequencies.ToList().FindIndex((f) => doubleComparer.Equals(f, frequency));
    }

    /// <summary>
    /// Check if a spectrum has a value at a specific frequency
    /// </summary>
    /// <param name="spectrum">The spectrum to check</param>
    /// <param name="frequency">The frequency to look for a value at</param>
    /// <returns>If the spectrum has a value at the frequency or not</returns>
    public static bool HasValueAt(this Spectrum spectrum, double frequency)
    {
        return FindIndex(spectrum, frequency) >= 0;
    }

    /// <summary>
    /// Helper method to remove values from a spectrum at the given frequencies.
    /// </summary>
    /// <param name="spectrum">The spectrum to remove values from</param>
    /// <param name="frequencies">The frequencies to remove</param>
    internal static void Remove(this Spectrum spectrum, double[] frequencies)
    {
        var doubleComparer = new DoubleComparer(fractionalDigits: 3);
        var frequencyList = spectrum.Frequencies.ToList();
        var valueList = spectrum.Values.ToList();
        // Frequencies not present are ignored, and only the first match is removed per requested
        // frequency, so a duplicated request removes one more entry each time.
        foreach (var frequency in frequencies)
        {
            var index = frequencyList.FindIndex((f) => doubleComparer.Equals(f, frequency));
            if (index >= 0)
            {
                // Frequencies and values are removed at the same index to keep the two arrays
                // aligned.
                frequencyList.RemoveAt(index);
                valueList.RemoveAt(index);
            }
        }
        // Both arrays are replaced with new, shorter ones rather than edited in place.
        spectrum.Frequencies = frequencyList.ToArray();
        spectrum.Values = valueList.ToArray();
    }

    /// <summary>
    /// Clip the spectrum to the limits.
    /// </summary>
    /// <param name="spectrum">Spectrum to clip</param>
    /// <param name="lowLimit">lower limit</param>
    /// <param name="highLimit">higher limit</param>
    public static void ClipToRange(this Spectrum spectrum, double lowLimit, double highLimit)
    {
        // Low limit is applied before high limit; if lowLimit exceeds highLimit, every value ends
        // up at highLimit.
        spectrum.Values = spectrum.Values.Select(v => v < lowLimit ? lowLimit : v).ToArray();
        spectrum.Values = spectrum.Values.Select(v => v > highLimit ? highLimit : v).ToArray();
    }
}
