using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix
{
    public static partial class SpectrumExtensions
    {
        /// <summary>
        /// Both arrays are cloned, so the copy shares nothing with the source; null arrays stay null.
        /// </summary>
        public static Spectrum Copy(this Spectrum spectrum)
        {
            return new Spectrum
            {
                Frequencies = (double[])spectrum.Frequencies?.Clone(),
                Values = (double[])spectrum.Values?.Clone()
            };
        }

        /// <summary>
        /// Amplitude in dB to a linear factor: 20 dB gives 10.
        /// </summary>
        public static double DecibelToLinear(double value)
        {
            return Math.Pow(10, value / 20);
        }

        /// <summary>
        /// Linear factor to an amplitude in dB: 10 gives 20 dB.
        /// </summary>
        public static double LinearToDecibel(double value)
        {
            return 20 * Math.Log10(value);
        }

        /// <summary>
        /// Widens the frequency range to <paramref name="first"/> and <paramref name="last"/>; the new
        /// end points take the value of the nearest existing point.
        /// </summary>
        public static void ExtendLimits(this Spectrum spectrum, double first, double last)
        {
            if (first < spectrum.Frequencies[0])
            {
                spectrum.InsertValue(first, spectrum.Values[0]);
            }

            if (last > spectrum.Frequencies[spectrum.Frequencies.Length - 1])
            {
                spectrum.InsertValue(last, spectrum.Values[spectrum.Values.Length - 1]);
            }
        }

        /// <summary>
        /// Puts the value at its place in the frequency order; a value at an existing frequency
        /// replaces the one there.
        /// </summary>
        public static void InsertValue(this Spectrum spectrum, double frequency, double value)
        {
            var index = Array.IndexOf(spectrum.Frequencies, frequency);
            if (index >= 0)
            {
                spectrum.Values[index] = value;
                return;
            }

            var position = spectrum.Frequencies.Count(f => f < frequency);
            var frequencies = spectrum.Frequencies.ToList();
            var values = spectrum.Values.ToList();
            frequencies.Insert(position, frequency);
            values.Insert(position, value);
            spectrum.Frequencies = frequencies.ToArray();
            spectrum.Values = values.ToArray();
        }

        /// <summary>
        /// The values at the given frequencies, interpolated linearly between the neighbouring
        /// points; outside the range the end values hold.
        /// </summary>
        public static IEnumerable<double> GetValues(this Spectrum spectrum, double[] frequencies)
        {
            var known = spectrum.Frequencies;
            foreach (var frequency in frequencies)
            {
                if (frequency <= known[0])
                {
                    yield return spectrum.Values[0];
                    continue;
                }

                if (frequency >= known[known.Length - 1])
                {
                    yield return spectrum.Values[known.Length - 1];
                    continue;
                }

                var upper = Array.FindIndex(known, f => f >= frequency);
                var lower = upper - 1;
                var fraction = (frequency - known[lower]) / (known[upper] - known[lower]);
                yield return spectrum.Values[lower] + (fraction * (spectrum.Values[upper] - spectrum.Values[lower]));
            }
        }
    }
}
