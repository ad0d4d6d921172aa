using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix
{
    public static partial class SpectrumExtensions
    {
        /// <summary>
        /// How a value between two points is found: on a logarithmic frequency axis or a linear one.
        /// Callers use several names for each.
        /// </summary>
        public enum InterpolationMethod
        {
            Log10,
            Logarithmic = Log10,
            Linear,
            linear = Linear,
            PiecewiseLinear = Linear,
            // Names callers use
            Nearest,
        }

        /// <summary>
        /// How a value outside the frequency range is found: the nearest end value (Flat), or the line
        /// through the two outermost points (Log10 / Linear).
        /// </summary>
        public enum ExtrapolationMethod
        {
            Flat,
            Constant = Flat,
            FirstLast = Flat,
            PreserveFirstLast = Flat,
            None = Flat,
            Log10,
            Linear,
            FirstOrder = Linear,
            // Names callers use
            LinearToZero,
        }

        private static readonly DoubleComparer FrequencyComparer = new DoubleComparer(5);

        /// <summary>
        /// A spectrum without frequencies or values.
        /// </summary>
        public static bool IsEmpty(this Spectrum spectrum)
        {
            return spectrum.Frequencies == null || spectrum.Values == null || !spectrum.Frequencies.Any() || !spectrum.Values.Any();
        }

        /// <summary>
        /// A missing spectrum or one without frequencies or values.
        /// </summary>
        public static bool IsNullOrEmpty(this Spectrum spectrum)
        {
            return spectrum == null || spectrum.IsEmpty();
        }

        /// <summary>
        /// The value at a frequency: the point's value, else interpolated between the neighbours, else
        /// extrapolated outside the range.
        /// </summary>
        public static double GetValue(this Spectrum spectrum, double frequency, InterpolationMethod interpolationMethod = InterpolationMethod.Log10,
            ExtrapolationMethod extrapolationMethod = ExtrapolationMethod.Flat)
        {
            if (spectrum?.Frequencies == null || spectrum.Values == null)
            {
                throw new ArgumentNullException(nameof(spectrum), "Interpolation/extrapolation not possible for input spectrum");
            }

            var frequencies = spectrum.Frequencies;
            var values = spectrum.Values;
            var length = frequencies.Length;
            if (length <= 0)
            {
                throw new ArgumentException("Spectrum can not be empty");
            }

            if (length > 1 && frequencies[0] >= frequencies[length - 1])
            {
                throw new ArgumentException("Invalid frequency range");
            }

            if (frequency < frequencies[0] || frequency > frequencies[length - 1])
            {
                if (extrapolationMethod == ExtrapolationMethod.Flat || length < 2)
                {
                    return frequency < frequencies[0] ? values[0] : values[length - 1];
                }

                var logAxis = extrapolationMethod == ExtrapolationMethod.Log10;
                if (extrapolationMethod == ExtrapolationMethod.LinearToZero)
                {
                    // Linear extrapolation that does not go below zero.
                    return Math.Max(0.0, frequency < frequencies[0]
                        ? Interpolate(frequencies[0], values[0], frequencies[1], values[1], frequency, false)
                        : Interpolate(frequencies[length - 2], values[length - 2], frequencies[length - 1], values[length - 1], frequency, false));
                }

                return frequency < frequencies[0]
                    ? Interpolate(frequencies[0], values[0], frequencies[1], values[1], frequency, logAxis)
                    : Interpolate(frequencies[length - 2], values[length - 2], frequencies[length - 1], values[length - 1], frequency, logAxis);
            }

            var index = Array.BinarySearch(frequencies, frequency, FrequencyComparer);
            if (index >= 0)
            {
                return values[index];
            }

            index = ~index - 1;
            if (interpolationMethod == InterpolationMethod.Nearest)
            {
                return frequency - frequencies[index] <= frequencies[index + 1] - frequency ? values[index] : values[index + 1];
            }

            return Interpolate(frequencies[index], values[index], frequencies[index + 1], values[index + 1], frequency,
                interpolationMethod == InterpolationMethod.Log10);
        }

        /// <summary>
        /// The spectrum on other frequencies (log interpolation, flat extrapolation). The frequency
        /// array is shared with the result.
        /// </summary>
        public static Spectrum ToFrequencies(this Spectrum spectrum, double[] frequencies)
        {
            return new Spectrum
            {
                Frequencies = frequencies,
                Values = frequencies.Select(frequency => spectrum.GetValue(frequency)).ToArray()
            };
        }

        /// <summary>
        /// A spectrum from its jagged form: row 0 the frequencies, row 1 the values.
        /// </summary>
        public static Spectrum ToSpectrum(this double[][] spectrum)
        {
            return new Spectrum { Frequencies = spectrum[0], Values = spectrum[1] };
        }

        /// <summary>
        /// The jagged form of a spectrum: row 0 the frequencies, row 1 the values.
        /// </summary>
        public static double[][] ToJaggedArray(this Spectrum spectrum)
        {
            return new[] { spectrum.Frequencies, spectrum.Values };
        }

        /// <summary>
        /// Adds the delta in place at the spectrum's frequencies (the delta is interpolated there).
        /// </summary>
        public static void Add(this Spectrum spectrum, Spectrum delta)
        {
            for (var i = 0; i < spectrum.Frequencies.Length; i++)
            {
                spectrum.Values[i] += delta.GetValue(spectrum.Frequencies[i]);
            }
        }

        /// <summary>
        /// Subtracts the delta in place at the spectrum's frequencies (the delta is interpolated there).
        /// </summary>
        public static void Subtract(this Spectrum spectrum, Spectrum delta)
        {
            for (var i = 0; i < spectrum.Frequencies.Length; i++)
            {
                spectrum.Values[i] -= delta.GetValue(spectrum.Frequencies[i]);
            }
        }

        private static double Interpolate(double x0, double y0, double x1, double y1, double x, bool logAxis)
        {
            if (FrequencyComparer.Equals(x0, x1) || FrequencyComparer.Equals(y0, y1))
            {
                return y0;
            }

            var fraction = logAxis ? Math.Log10(x / x0) / Math.Log10(x1 / x0) : (x - x0) / (x1 - x0);
            return y0 + (fraction * (y1 - y0));
        }
    }
}
