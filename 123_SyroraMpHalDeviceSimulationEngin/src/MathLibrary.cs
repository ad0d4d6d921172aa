/*
 * Static helpers for the simulation's signal path: element-wise arithmetic on vectors and jagged
 * matrices of doubles and complex values, conversion between linear values and decibels, mapping
 * of filterbank channels to bands, polynomial evaluation and linear interpolation of responses
 * over frequency. In-place methods overwrite their first argument. The other methods copy the
 * first operand with DeepCopy or build a new array with LINQ, so their inputs are left unchanged.
 * Paired arguments are checked by CheckLength, which throws ArgumentException when the lengths
 * differ.
 */
using System;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Element-wise vector and matrix arithmetic of the signal path simulation. Matrices are
    /// row-major jagged arrays (row = filterbank channel or band, column = frequency or frame).
    /// Level conversions use <c>factor * log10</c> (20 for amplitudes, 10 for powers) and never
    /// take the logarithm of zero.
    /// </summary>
    internal static class MathLibrary
    {
        /// <summary>Smallest value taken into a logarithm.</summary>
        private const double Epsilon = 1e-30;

        #region Copies

        /// <summary>
        /// Clone copies the values, so the copy can be changed without touching the source; a null
        /// array gives null instead of throwing.
        /// </summary>
        public static double[] DeepCopy(this double[] values) => (double[])values?.Clone();

        public static Complex[] DeepCopy(this Complex[] values) => (Complex[])values?.Clone();

        /// <summary>
        /// Each row is cloned separately, so the copy shares no row with the source; a null row
        /// stays null through the vector overload.
        /// </summary>
        public static double[][] DeepCopy(this double[][] values) => values?.Select(DeepCopy).ToArray();

        public static Complex[][] DeepCopy(this Complex[][] values) => values?.Select(DeepCopy).ToArray();

        /// <summary>
        /// Copies down to the innermost Complex arrays by chaining the jagged overloads.
        /// </summary>
        public static Complex[][][] DeepCopy(this Complex[][][] values) => values?.Select(DeepCopy).ToArray();

        #endregion

        #region Addition and subtraction

        /// <summary>
        /// A length mismatch throws before any element changes.
        /// </summary>
        public static void AddInPlace(double[] target, double[] addend)
        {
            CheckLength(target, addend);
            for (var i = 0; i < target.Length; i++)
            {
                target[i] += addend[i];
            }
        }

        public static void AddInPlace(double[] target, double addend)
        {
            for (var i = 0; i < target.Length; i++)
            {
                target[i] += addend;
            }
        }

        /// <summary>Adds each element of the vector to its row of the matrix (one value per channel or band).</summary>
        public static void AddInPlace(double[][] target, double[] addend)
        {
            // The vector has one entry per row, not per column: a 3-row matrix needs a 3-element
            // addend, and every element of row r gets addend[r] added.
            CheckLength(target, addend);
            for (var row = 0; row < target.Length; row++)
            {
                AddInPlace(target[row], addend[row]);
            }
        }

        public static void AddInPlace(double[][] target, double addend)
        {
            foreach (var row in target)
            {
                AddInPlace(row, addend);
            }
        }

        public static double[] Add(double[] a, double[] b)
        {
            // Copies a first, so neither input changes; AddInPlace checks the lengths.
            var result = a.DeepCopy();
            AddInPlace(result, b);
            return result;
        }

        public static double[] Subtract(double[] a, double[] b)
        {
            CheckLength(a, b);
            return a.Select((value, i) => value - b[i]).ToArray();
        }

        public static double[] Subtract(double[] a, double b) => a.Select(value => value - b).ToArray();

        /// <summary>
        /// Operand order matters: with the scalar first, each element is a minus b[i], so
        /// Subtract(1, {0.25, 2}) gives {0.75, -1}.
        /// </summary>
        public static double[] Subtract(double a, double[] b) => b.Select(value => a - value).ToArray();

        /// <summary>Adds the second matrix to the first, element by element.</summary>
        public static void SumElementsInPlace(Complex[][] target, Complex[][] addend)
        {
            // Row counts are checked here and each row's length inside the loop, so a mismatch in
            // a later row throws after earlier rows have already been summed.
            CheckLength(target, addend);
            for (var row = 0; row < target.Length; row++)
            {
                CheckLength(target[row], addend[row]);
                for (var column = 0; column < target[row].Length; column++)
                {
                    target[row][column] += addend[row][column];
                }
            }
        }

        public static void SumElementsInPlace(double[] target, double[] addend) => AddInPlace(target, addend);

        /// <summary>Power sum: every element becomes the root of the sum of both squared magnitudes.</summary>
        public static void PowerSummationInPlace(Complex[] target, double[] addend)
        {
            // Phases are dropped and the result is real and non-negative: a target of 3i with an
            // addend of 4 becomes 5 + 0i. SumElementsInPlace instead adds the complex values
            // directly.
            CheckLength(target, addend);
            for (var i = 0; i < target.Length; i++)
            {
                target[i] = Math.Sqrt(target[i].Magnitude * target[i].Magnitude + addend[i] * addend[i]);
            }
        }

        public static void PowerSummationInPlace(Complex[] target, Complex[] addend)
        {
            CheckLength(target, addend);
            for (var i = 0; i < target.Length; i++)
            {
                target[i] = Math.Sqrt(target[i].Magnitude * target[i].Magnitude + addend[i].Magnitude * addend[i].Magnitude);
            }
        }

        public static void PowerSummationInPlace(double[] target, double[] addend)
        {
            // Signs are lost as well: -3 and 4 give 5.
            CheckLength(target, addend);
            for (var i = 0; i < target.Length; i++)
            {
                target[i] = Math.Sqrt(target[i] * target[i] + addend[i] * addend[i]);
            }
        }

        #endregion

        #region Multiplication

        public static void MultiplyElementsInPlace(double[] target, double[] factor)
        {
            CheckLength(target, factor);
            for (var i = 0; i < target.Length; i++)
            {
                target[i] *= factor[i];
            }
        }

        public static void MultiplyElementsInPlace(Complex[] target, double[] factor)
        {
            CheckLength(target, factor);
            for (var i = 0; i < target.Length; i++)
            {
                target[i] *= factor[i];
            }
        }

        public static void MultiplyElementsInPlace(Complex[] target, Complex[] factor)
        {
            CheckLength(target, factor);
            for (var i = 0; i < target.Length; i++)
            {
                target[i] *= factor[i];
            }
        }

        public static void MultiplyElementsInPlace(Complex[] target, double factor)
        {
            for (var i = 0; i < target.Length; i++)
            {
                target[i] *= factor;
            }
        }

        public static void MultiplyElementsInPlace(double[] target, double factor)
        {
            for (var i = 0; i < target.Length; i++)
            {
                target[i] *= factor;
            }
        }

        /// <summary>Multiplies every row of the matrix by the vector, element by element.</summary>
        public static void MultiplyElementsInPlace(Complex[][] target, double[] factor)
        {
            // Each row must be as long as the factor, so the vector scales columns and every row
            // gets the same per-column factors.
            foreach (var row in target)
            {
                MultiplyElementsInPlace(row, factor);
            }
        }

        public static void MultiplyElementsInPlace(Complex[][] target, Complex[] factor)
        {
            foreach (var row in target)
            {
                MultiplyElementsInPlace(row, factor);
            }
        }

        /// <summary>Multiplies the rows from <paramref name="firstRow"/> on by the factor.</summary>
        public static void MultiplyElementsInPlace(Complex[][] target, double factor, int firstRow)
        {
            // Rows before firstRow are left unchanged, and a firstRow at or past the row count
            // changes nothing.
            for (var row = firstRow; row < target.Length; row++)
            {
                MultiplyElementsInPlace(target[row], factor);
            }
        }

        public static double[] MultiplyElements(double[] a, double[] b)
        {
            // Copies a, so both inputs stay unchanged.
            var result = a.DeepCopy();
            MultiplyElementsInPlace(result, b);
            return result;
        }

        public static Complex[] MultiplyElements(Complex[] a, Complex[] b)
        {
            var result = a.DeepCopy();
            MultiplyElementsInPlace(result, b);
            return result;
        }

        public static Complex[] MultiplyElements(Complex[] a, double[] b)
        {
            var result = a.DeepCopy();
            MultiplyElementsInPlace(result, b);
            return result;
        }

        /// <summary>
        /// Multiplication is commutative, so the operands are swapped to reuse the overload that
        /// takes the Complex array first.
        /// </summary>
        public static Complex[] MultiplyElements(double[] a, Complex[] b) => MultiplyElements(b, a);

        public static double[] MultiplyElements(double factor, double[] values) => values.Select(value => factor * value).ToArray();

        /// <summary>Multiplies every column of the matrix by the vector's magnitudes, element by element (row i by |vector[i]|).</summary>
        public static void MultiplyAbsoluteVectorOnMatrixColumnsInPlace(Complex[][] matrix, double[] vector)
        {
            // Only the row count is checked against the vector, and rows may have any length.
            // Because the absolute value is used, a gain of -2 scales a row by 2 and does not flip
            // its phase.
            CheckLength(matrix, vector);
            for (var row = 0; row < matrix.Length; row++)
            {
                for (var column = 0; column < matrix[row].Length; column++)
                {
                    matrix[row][column] *= Math.Abs(vector[row]);
                }
            }
        }

        #endregion

        #region Minimum and maximum

        public static double[] Max(double[] a, double[] b)
        {
            CheckLength(a, b);
            return a.Select((value, i) => Math.Max(value, b[i])).ToArray();
        }

        /// <summary>
        /// With a scalar this acts as a floor, so Max({-1, 3}, 0) gives {0, 3}; Min with a scalar
        /// acts as a ceiling.
        /// </summary>
        public static double[] Max(double[] a, double b) => a.Select(value => Math.Max(value, b)).ToArray();

        public static double[] Min(double[] a, double[] b)
        {
            CheckLength(a, b);
            return a.Select((value, i) => Math.Min(value, b[i])).ToArray();
        }

        public static double[] Min(double[] a, double b) => a.Select(value => Math.Min(value, b)).ToArray();

        #endregion

        #region Levels

        /// <summary>
        /// This always uses the amplitude convention (divide by 20): 20 dB gives 10 and -6 dB about
        /// 0.5. A power level made by SafeToDb with factor 10 comes back as its square root, so 10
        /// dB gives about 3.16.
        /// </summary>
        public static double FromDbToLinear(double db) => Math.Pow(10.0, db / 20.0);

        public static double[] FromDbToLinear(double[] db) => db.Select(FromDbToLinear).ToArray();

        public static void FromDbToLinearInPlace(double[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = FromDbToLinear(values[i]);
            }
        }

        public static void FromDbToLinearInPlace(double[][] values)
        {
            foreach (var row in values)
            {
                FromDbToLinearInPlace(row);
            }
        }

        /// <summary><paramref name="factor"/> * log10 of the value; values at or below zero count as the smallest positive level.</summary>
        public static double SafeToDb(double value, double factor) => factor * Math.Log10(Math.Max(value, Epsilon));

        /// <summary>
        /// Overwrites each element with its level. Because of the Epsilon floor, zero or negative
        /// values become -600 dB with factor 20 and -300 dB with factor 10.
        /// </summary>
        public static void SafeToDbInPlace(double[] values, double factor)
        {
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = SafeToDb(values[i], factor);
            }
        }

        public static void SafeToDbInPlace(double[][] values, double factor)
        {
            foreach (var row in values)
            {
                SafeToDbInPlace(row, factor);
            }
        }

        /// <summary>Root of the sum of squared magnitudes along each row: one value per channel or band (row).</summary>
        public static double[] RootSumSquare(Complex[][] matrix) => matrix.Select(RootSumSquare).ToArray();

        public static double[] RootSumSquare(double[][] matrix) => matrix.Select(RootSumSquare).ToArray();

        /// <summary>
        /// An empty vector sums to zero and gives 0; {3, 4} gives 5.
        /// </summary>
        public static double RootSumSquare(double[] vector) => Math.Sqrt(vector.Sum(v => v * v));

        /// <summary>
        /// Taking magnitudes drops the phase, so {3i, 4} also gives 5.
        /// </summary>
        public static double RootSumSquare(Complex[] vector) => Math.Sqrt(vector.Sum(v => v.Magnitude * v.Magnitude));

        #endregion

        #region Channel and band mapping

        /// <summary>
        /// Sums the rows (channels) that the map assigns to the same band; map[channel] is the band
        /// index, the result has one row per band.
        /// </summary>
        public static Complex[][] BandSum(Complex[][] channels, int[] map)
        {
            // Each channel needs exactly one map entry; any other count throws before any band is
            // built.
            if (map.Length != channels.Length)
            {
                throw new ArgumentException($"The map has {map.Length} entries for {channels.Length} channels", nameof(map));
            }

            // The column count is taken from the first channel, so every channel is expected to
            // have that length. With no channels there are no columns.
            var columns = channels.Length == 0 ? 0 : channels[0].Length;
            // The band count is the highest band index plus one, and bands that no channel maps to
            // stay all zero: map {0, 0, 2} gives three bands and band 1 stays zero.
            var bands = new Complex[map.Length == 0 ? 0 : map.Max() + 1][];
            for (var band = 0; band < bands.Length; band++)
            {
                bands[band] = new Complex[columns];
            }

            for (var channel = 0; channel < channels.Length; channel++)
            {
                for (var column = 0; column < columns; column++)
                {
                    // Complex values are added, so phases combine: with map {0, 0, 1}, band 0 is
                    // channel 0 plus channel 1 and band 1 is channel 2.
                    bands[map[channel]][column] += channels[channel][column];
                }
            }
            return bands;
        }

        /// <summary>
        /// Expands band values to channels: element i of the result is the value of band map[i].
        /// </summary>
        public static T[] SelectUsingMap<T>(T[] bandValues, int[] map) => map.Select(band => bandValues[band]).ToArray();

        #endregion

        #region Polynomials and interpolation

        /// <summary>Value of the polynomial with the given coefficients (highest power first) at x.</summary>
        public static Complex Polyval(Complex[] coefficients, Complex x)
        {
            // Horner's scheme with the highest power first: coefficients {2, 3, 1} at x = 2 give
            // ((2)·2 + 3)·2 + 1 = 15. An empty coefficient array gives zero.
            var result = Complex.Zero;
            foreach (var coefficient in coefficients)
            {
                result = result * x + coefficient;
            }
            return result;
        }

        public static Complex Polyval(double[] coefficients, Complex x)
        {
            // Same Horner evaluation with real coefficients, each promoted to Complex when it is
            // added.
            var result = Complex.Zero;
            foreach (var coefficient in coefficients)
            {
                result = result * x + coefficient;
            }
            return result;
        }

        /// <summary>
        /// Linear interpolation of the response given at <paramref name="frequencies"/> onto
        /// <paramref name="newFrequencies"/>. Outside the given range the end values are held, or,
        /// with <paramref name="extrapolate"/>, the end segments are continued.
        /// </summary>
        public static double[] Interpolate(double[] newFrequencies, double[] frequencies, double[] response, bool extrapolate = false)
        {
            // Frequencies and response must pair up. newFrequencies may have any length and gives
            // one output per entry.
            CheckLength(frequencies, response);
            return newFrequencies.Select(f => InterpolateAt(f, frequencies, i => response[i], extrapolate)).ToArray();
        }

        public static Complex[] Interpolate(double[] newFrequencies, double[] frequencies, Complex[] response, bool extrapolate = false)
        {
            CheckLength(frequencies, response);
            // Real and imaginary parts are interpolated separately, so the magnitude is not linear
            // between points: halfway between 1 and i gives 0.5 + 0.5i, whose magnitude is about
            // 0.707.
            return newFrequencies.Select(f => new Complex(
                InterpolateAt(f, frequencies, i => response[i].Real, extrapolate),
                InterpolateAt(f, frequencies, i => response[i].Imaginary, extrapolate))).ToArray();
        }

        private static double InterpolateAt(double f, double[] x, Func<int, double> y, bool extrapolate)
        {
            // A single point gives a constant response because no segment can be formed. The
            // search below expects x in ascending order.
            if (x.Length == 1)
            {
                return y(0);
            }

            // upper is the first point at or above f, or -1 when f lies above every point.
            var upper = Array.FindIndex(x, value => value >= f);
            // When f is at or below the first point, the first value is held unless extrapolating.
            // When f equals x[0], y(0) is returned either way.
            if (upper == 0 && (!extrapolate || f == x[0]))
            {
                return y(0);
            }

            // Above the last point without extrapolation, the last value is held.
            if (upper < 0 && !extrapolate)
            {
                return y(x.Length - 1);
            }

            // Extrapolation continues the nearest end segment: points 0 and 1 below the range and
            // the last two points above it, so t falls outside 0 to 1.
            if (upper <= 0)
            {
                upper = upper == 0 ? 1 : x.Length - 1;
            }

            var lower = upper - 1;
            // With x = {100, 200, 400}, f = 300 gives upper 2, lower 1 and t = 0.5, the midpoint
            // of y(1) and y(2). With extrapolation, f = 500 gives t = 1.5 on the last segment.
            var t = (f - x[lower]) / (x[upper] - x[lower]);
            return y(lower) + t * (y(upper) - y(lower));
        }

        #endregion

        /// <summary>
        /// Compares lengths only, for arrays of any element types; contents are not checked.
        /// </summary>
        private static void CheckLength<TA, TB>(TA[] a, TB[] b)
        {
            if (a.Length != b.Length)
            {
                throw new ArgumentException($"Length mismatch: {a.Length} and {b.Length} elements");
            }
        }
    }
}
