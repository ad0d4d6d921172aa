/*
 * Converts a Spectrum to and from a two-row jagged array, with row 0 holding the frequencies and
 * row 1 the values, and provides internal extensions that combine two spectra band by band or
 * widen a 16-band spectrum to 24 bands. Null passes through both conversions as null. Add and
 * Subtract reuse the first spectrum's frequency array and pair values with Zip, so the result is
 * only as long as the shorter Values array; only Maximum checks that the frequencies match.
 */
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Defines helper methods for the data resource <see cref="Spectrum"/> so it can be converted to and from the external DataResource that is very similar
    /// </summary>
    public static class SpectrumConverter
    {
        /// <summary>Convert an internal <see cref="Spectrum"/> to the external DataResource Spectrum</summary>
        public static double[][] FromSpectrum(this Spectrum value)
        {
            if (value == null)
            {
                return null;
            }
            // ToArray always builds new arrays, so changing the returned rows does not change the
            // Spectrum.
            return new[] { value.Frequencies.ToArray(), value.Values.ToArray() };
        }

        /// <summary>Convert from the external DataResource Spectrum to internal <see cref="Spectrum"/> </summary>
        public static Spectrum ToSpectrum(this double[][] value)
        {
            if (value != null)
            {
                // The rows are assigned directly, so the Spectrum shares storage with the input;
                // an array with fewer than two rows throws IndexOutOfRangeException, and any extra
                // rows are ignored.
                return new Spectrum { Frequencies = value[0], Values = value[1] };
            }
            return null;
        }
    }

    internal static class LocalSpectrumExtensions
    {
        internal static Spectrum Add(this Spectrum spectrum1, Spectrum spectrum2)
        {
            // The result shares spectrum1's Frequencies array rather than copying it.
            return new Spectrum()
            {
                Frequencies = spectrum1.Frequencies,
                Values = spectrum1.Values.Zip(spectrum2.Values, (v1, v2) => v1 + v2).ToArray(),
            };
        }

        internal static Spectrum Subtract(this Spectrum spectrum1, Spectrum spectrum2)
        {
            return new Spectrum()
            {
                Frequencies = spectrum1.Frequencies,
                Values = spectrum1.Values.Zip(spectrum2.Values, (v1, v2) => v1 - v2).ToArray(),
            };
        }

        internal static Spectrum Maximum(this Spectrum spectrum1, Spectrum spectrum2)
        {
            // SequenceEqual compares length, order and each value, so spectra with the same bands
            // in a different order are rejected.
            if (!spectrum1.Frequencies.SequenceEqual(spectrum2.Frequencies))
            {
                throw new System.ArgumentException("The spectrums must have identical frequencies");
            }

            return new Spectrum()
            {
                Frequencies = spectrum1.Frequencies,
                Values = spectrum1.Values.Zip(spectrum2.Values, (v1, v2) => System.Math.Max(v1, v2)).ToArray(),
            };
        }

        /// <summary>
        /// The spectrum's own frequencies are neither read nor checked; the result takes the 24
        /// given frequencies and the widened values.
        /// </summary>
        internal static Spectrum Interpolate16To24(this Spectrum spectrum, double[] frequencies, double[] interpolationConstants16vs24Bands)
        {
            if (frequencies.Length != 24)
            {
                throw new System.ArgumentException("frequencies.length must be 24", nameof(frequencies));
            }

            return new Spectrum()
            {
                Frequencies = frequencies,
                Values = InterpolateSpectrum16To24(spectrum.Values, interpolationConstants16vs24Bands),
            };
        }

        private static double[] InterpolateSpectrum16To24(double[] valuesIn16Bands, double[] interpolationConstants16vs24Bands)
        {
            if (valuesIn16Bands.Length != 16)
            {
                throw new System.ArgumentException("ValuesIn16Bands size must be 16!");
            }

            if (interpolationConstants16vs24Bands.Length != 8)
            {
                throw new System.ArgumentException("InterpolationConstants16vs24Bands size must be 8!");
            }

            // For the constant a at index i, bands 7+i and 8+i are blended as the smaller value
            // plus a times their difference; for example 10 and 14 with a = 0.5 give 10 + 0.5 × 4
            // = 12, a = 0 gives the smaller band and a = 1 the larger, whichever band holds it.
            var interpolatedValues8Bands = interpolationConstants16vs24Bands.Select((a, index) =>
            {
                var val1 = valuesIn16Bands[7 + index];
                var val2 = valuesIn16Bands[7 + index + 1];
                return System.Math.Min(val1, val2) + (a * System.Math.Abs(val1 - val2));
            }).ToArray();

            // Bands 0 to 7 are kept, then each interpolated value is followed by band 8+i, giving
            // b0..b7, i0, b8, i1, b9, …, i7, b15: 8 + 8 × 2 = 24 values, with each interpolated
            // value placed between the two bands it came from.
            return valuesIn16Bands.Take(8).Concat(interpolatedValues8Bands.SelectMany((interpolatedValue, index) => new[] { interpolatedValue, valuesIn16Bands[8 + index] })).ToArray();
        }
    }
}
