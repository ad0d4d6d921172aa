using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.HearingInstrumentCore.Extensions.Spectrum
{
    /// <summary>
    /// An spectrum is represented by two arrays of doubles. The overall meaning is that index i in the
    /// lower frequency e.g. contains a measurement value that is enhanced by applying the second array similarly at
    /// index i, i.e. it is a different representation of an x/y graph. 
    /// By having the lower frequency in the first array and the gain in the second allows flexible manipulation of the spectrums.
    /// </summary>
    public static class SpectrumExtensions
    {
        /// <summary>
        /// Frequencies are matched with this comparer at 5 decimals, so two frequencies that agree
        /// to that precision count as the same point in lookups, inserts and removals.
        /// </summary>
        private static readonly DoubleComparer DoubleComparer = new DoubleComparer(5);
        private static readonly Func<double, double, double, double, double, double> FuncLogInterpolate = MathLib.LogInterpolate;
        private static readonly Func<double, double, double, double, double, double> FuncLinearInterpolate = MathLib.LinearInterpolate;
        
        /// <summary>
        /// Flat repeats the nearest end value; Log10 and Linear extend the line through the two
        /// outermost points.
        /// </summary>
        public enum ExtrapolationMethod
        {
            Flat,
            Log10,
            Linear,
            Overall = Linear,
        }

        public enum InterpolationMethod
        {
            Log10,
            Linear,
            PiecewiseLinear = Linear,
        }

        /// <summary>
        /// Produces a deep copy of the spectrum
        /// </summary>
        /// <param name="spectrum">The double[][] that should be stored in this spectrum</param>
        /// <returns>A complete copy of the input spectrum</returns>
        public static double[][] Copy(this double[][] spectrum)
        {
            if (spectrum == null)
            {
                return null;
            }

            if (spectrum.Length != 2)
            {
                throw new ArgumentOutOfRangeException(nameof(spectrum), "Invalid length");
            }

            return new[]
            {
                CopyArray(spectrum[0]),
                CopyArray(spectrum[1])
            };
        }

        /// <summary>
        /// Buffer.BlockCopy counts bytes, hence Length times sizeof(double); a null array stays
        /// null in the copy.
        /// </summary>
        private static double[] CopyArray(double[] doubleArray)
        {
            if (doubleArray == null)
            {
                return null;
            }

            var target = new double[doubleArray.Length];
            Buffer.BlockCopy(doubleArray, 0, target, 0, doubleArray.Length * sizeof(double));
            return target;
        }

        /// <summary>
        /// Returns whether the spectrum contains any frequencies and amplitudes
        /// </summary>
        /// <returns>True if the spectrum does not contain any data, false otherwise</returns>
        public static bool IsEmpty(this double[][] spectrum)
        {
            // Both arrays must be non-null; a spectrum whose arrays differ in length is empty as
            // soon as either one has no elements.
            return !spectrum[0].Any() || !spectrum[1].Any();
        }

        /// <summary>
        /// Inserts a value into the spectrum, correctly inserting values in both at the same index
        /// </summary>
        /// <param name="frequency">The value to be inserted into the frequency array</param>
        /// <param name="value">The value to be inserted into the value array</param>
        public static void InsertValue(this double[][] spectrum, double frequency, double value)
        {
            // An empty spectrum is replaced by a single point, so the first insert needs no
            // search.
            if (IsEmpty(spectrum))
            {
                spectrum[0] = new[] { frequency };
                spectrum[1] = new[] { value };

                return;
            }


            // An existing frequency keeps its position and only its value is overwritten, so
            // frequencies stay unique and sorted.
            if (FindFrequencyIndex(spectrum, frequency, out int index)) 
            {
                spectrum[1][index] = value;

                return;
            }


            // The index is that of the nearest lower frequency, or -1 below the first point, so
            // inserting at index + 1 keeps the array sorted. Example: inserting 150 into {100,
            // 200} gives index 0 and {100, 150, 200}.
            List<double> newValues = new List<double>(spectrum[1]);
            newValues.Insert(index + 1, value);

            List<double> newFrequencies = new List<double>(spectrum[0]);
            newFrequencies.Insert(index + 1, frequency);

            // Both arrays are replaced rather than resized, so anyone holding the old arrays keeps
            // seeing the old data.
            spectrum[1] = newValues.ToArray();
            spectrum[0] = newFrequencies.ToArray();
        }

        /// <summary>
        /// Interpolates a value at a given frequency
        /// </summary>
        /// <param name="frequency">The frequency where the value is sought</param>
        /// <param name="interpolationMethod">The type of interpolation, either logarithmic or linear</param>
        /// <param name="extrapolationMethod">The type of extrapolation, needed if the given frequency is outside the spectrums frequency range. For ExtrapolationMethod.Log10 and .Linear, the spectrum must have at least two data points in each field</param>
        public static double GetValue(this double[][] spectrum, double frequency, InterpolationMethod interpolationMethod = InterpolationMethod.Log10,
            ExtrapolationMethod extrapolationMethod = ExtrapolationMethod.Flat)
        {
            if (spectrum == null || spectrum[0] == null || spectrum[1] == null)
            {
                throw new ArgumentNullException(nameof(spectrum), "Interpolation/extrapolation not possible for input spectrum");
            }

            int spectrumLength = spectrum[0].Length;
            if (spectrumLength <= 0)
            {
                throw new ArgumentException("double[][] can not be empty");
            }
            
            // With two or more points the first frequency must be below the last; only the ends
            // are checked, not the order in between.
            if (spectrumLength > 1 && spectrum[0][0] >= spectrum[0][spectrumLength - 1])
            {
                throw new ArgumentException("Invalid frequency range");
            }
              
            Func<double, double, double, double, double, double> interpolationDelegate = interpolationMethod == InterpolationMethod.Log10  
                ? FuncLogInterpolate 
                : FuncLinearInterpolate;

            // Flat also gets the linear delegate here, but Extrapolate never calls it for Flat.
            Func<double, double, double, double, double, double> extrapolationDelegate = extrapolationMethod == ExtrapolationMethod.Log10 
                ? FuncLogInterpolate 
                : FuncLinearInterpolate;

            // Frequencies exactly on the first or last point are interpolated, not extrapolated.
            if (frequency < spectrum[0][0] || frequency > spectrum[0][spectrumLength - 1]) // Extrapolate
            {
                return Extrapolate(spectrum, frequency, extrapolationMethod, extrapolationDelegate);
            }

            // A miss gives the lower neighbour, and the range check above guarantees index + 1
            // exists. Example: {100, 200} looked up at 150 uses points 0 and 1.
            if (!FindFrequencyIndex(spectrum, frequency, out var index)) // Interpolate
            {
                return interpolationDelegate(spectrum[0][index], spectrum[1][index],
                    spectrum[0][index + 1],spectrum[1][index + 1], frequency);
            }
            
            return spectrum[1][index];
        }

        /// <summary>
        /// Method for getting an enumerable list of values. Uses logarithmic interpolation and flat extrapolation.
        /// </summary>
        /// <param name="frequencies"> Array of frequencies which should get the corresponding values </param>
        public static IEnumerable<double> GetValues(this double[][] spectrum, params double[] frequencies)
        {
            return frequencies.Select(frequency => spectrum.GetValue(frequency));
        }

        /// <summary>
        /// Method for getting an enumerable list of values.
        /// </summary>
        /// <param name="interpolationMethod"> Settings for whether logarithmic or linear interpolation is used </param>
        /// <param name="extrapolationMethod"> Settings for whether logarithmic, linear or flat extrapolation is used </param>
        /// <param name="frequencies"> Array of frequencies which should get the corresponding values </param>
        public static IEnumerable<double> GetValues(this double[][] spectrum, InterpolationMethod interpolationMethod = InterpolationMethod.Log10, 
            ExtrapolationMethod extrapolationMethod = ExtrapolationMethod.Flat, params double[] frequencies)
        {
            return frequencies.Select(frequency => spectrum.GetValue(frequency, interpolationMethod, extrapolationMethod));
        }

        /// <summary>
        /// Extrapolates a given frequency outside the spectrum range == [startFrequency, targetFrequency]
        /// </summary>
        /// <param name="frequency">The frequency where the value is sought</param>
        /// <param name="extrapolationMethod">The type of extrapolation, needed if the given frequency is outside the spectrum frequency range. </param>
        /// <param name="interpolationDelegate">The interpolation method that should be extrapolated</param>
        public static double Extrapolate(double[][] spectrum, double frequency, ExtrapolationMethod extrapolationMethod, Func<double, double, double, double, double, double> interpolationDelegate)
        {
            // Throws unless the frequency lies strictly outside the first and last frequency.
            if (!(frequency < spectrum[0].First()) && !(frequency > spectrum[0].Last()))
            {
                throw new ArithmeticException(
                    "Extrapolation requires a frequency either below or above the spectrums frequency range");
            }

            if (extrapolationMethod != ExtrapolationMethod.Flat && spectrum[1].Length < 2)
            {
                throw new InvalidOperationException("To use interpolation for extrapolation, at least two data points must be available");
            }

            double newValue;
            var extrapolateBelowFrequencyRange = frequency < spectrum[0].First();
            
            if (extrapolationMethod == ExtrapolationMethod.Flat)
            {
                newValue = extrapolateBelowFrequencyRange ? spectrum[1].First() : spectrum[1].Last();
            }
            else
            {
                if (extrapolateBelowFrequencyRange)
                {
                    newValue = interpolationDelegate(spectrum[0][0], spectrum[1][0], spectrum[0][1],
                        spectrum[1][1], frequency);
                }
                else
                {
                    // GetUpperBound(0) is Length - 1, so the line through the last two points is
                    // used.
                    var upperBound = spectrum[0].GetUpperBound(0);
                    newValue = interpolationDelegate(spectrum[0][upperBound - 1], spectrum[1][upperBound - 1],
                        spectrum[0][upperBound], spectrum[1][upperBound], frequency);
                }
            }

            return newValue;
        }

        /// <summary>
        /// Finds the index of the given frequency. If it is not present, the index of the frequency just below it is returned.
        /// </summary>
        private static bool FindFrequencyIndex(this double[][] spectrum, double frequency, out int index)
        {
            // The frequencies must be sorted ascending for BinarySearch; a near match within 5
            // decimals counts as found.
            index = Array.BinarySearch(spectrum[0], frequency, DoubleComparer);
            if (index < 0) //not found
            {
                // BinarySearch return a negated index as the closest index of where the number should have been inserted
                index = ~index;
                // Returns -1 when the frequency lies below every point, so callers must not index
                // with it directly.
                index -= 1; // The array is sorted, we return the item before where the number should have been inserted
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        ///  Calculates the average of values in 1 octave frequency bands using linear-scale, and return a decibel-scale result.
        ///  The frequency bands are created from center frequency and the frequency limits.
        /// </summary>
        /// <param name="minimalAudibleField"> First band begins from this frequency </param>
        /// <param name="centerFrequencies"> Array of center frequencies </param>
        /// <param name="crossoverFrequencies"> Array of frequencies that define the start and end of each band</param>
        /// <returns> An array of doubles contaning the average values</returns>
        public static double[][] GetAverageInBands(this double[][] minimalAudibleField, double[] centerFrequencies, double[] crossoverFrequencies)
        {
            // Values are averaged as linear amplitudes, not in dB, then converted back to dB.
            var spectrumInLinear = minimalAudibleField.DecibelToLinear();
            var calculatedSpectrum = spectrumInLinear.CalculateInBands(centerFrequencies, crossoverFrequencies,
                (spectrum, lower, upper) => upper == lower
                    ? spectrum[1][lower]
                    : spectrum[1].Skip(lower).Take(upper - lower + 1).Average());
            
            return calculatedSpectrum.LinearToDecibel();
        }

        /// <summary>
        ///  Calculates the sum of values in 1 octave frequency bands using waves-scale, and return a decibel-scale result.
        ///  The frequency bands are created from center frequency and the frequency limits.
        /// </summary>
        /// <param name="inputSpectrum"> Spectrum consisting of at least one sweep of the dut </param>
        /// <param name="centerFrequencies"> Array of center frequencies </param>
        /// <param name="crossoverFrequencies"> Array of frequencies that define the start and end of each band</param>
        /// <returns> An double[][] containing the sum values</returns>
        public static double[][] GetSumInBands(this double[][] inputSpectrum, double[] centerFrequencies, double[] crossoverFrequencies)
        {
            var calculatedSpectrum = inputSpectrum.CalculateInBands(centerFrequencies, crossoverFrequencies,
                (spectrum, lower, upper) =>
                {
                    // Currently calculates the sum by interpreting each dB value as if it is an energy
                    var energySum = spectrum[1].Skip(lower).Take(upper - lower + 1).Select(v => Math.Pow(10, v / 10))
                        .Sum();
                    // An energy sum that rounds to zero at 3 decimals is clamped so Log10 never
                    // sees zero or a tiny value.
                    const int decimalPrecision = 3;
                    var comparer = new DoubleComparer(decimalPrecision);
                    if (comparer.Equals(0, energySum))
                    {
                        energySum = 0.00001; // minimum dB level: log10(0.00001) = -5, -5 * 10(dbPower) = -50(dB)
                    }

                    return Math.Log10(energySum) * 10;
                }
            );
            
            return calculatedSpectrum;
        }

        /// <summary>
        /// Restructures the spectrum by recalculating all values according to the given frequency span. The new values are calculated by 
        /// the result of a given delegate for all values in the original spectrum that is within the frequency band defined by the given frequency span.
        /// </summary>
        /// <param name="source">The source spectrum</param>
        /// <param name="newFrequencies">The frequencies that should exist in the new spectrum</param>
        /// <param name="bandLimits">The frequencies that define the lower and upper band limit of the frequency bands</param>
        /// <param name="calculateFunction">The delegate that determines the value calculations</param>
        private static double[][] CalculateInBands(this double[][] source, double[] newFrequencies, double[] bandLimits, Func<double[][], int, int, double> calculateFunction)
        {
            // Starts empty; the first InsertValue replaces both arrays.
            var newSpectrum = new[] { Array.Empty<double>(), Array.Empty<double>() };

            // bandLimits needs at least newFrequencies.Length + 1 entries, since band i runs from
            // limit i to limit i + 1.
            for (var i = 0; i < newFrequencies.Length; i++)
            {
                var lowerLimitIndex = source.FindIndexOrLargerIndex(bandLimits[i], index => index);
                // On a miss the upper index drops back one, so a point exactly at the next band's
                // lower limit is not counted in this band.
                var upperLimitIndex = source.FindIndexOrLargerIndex(bandLimits[i + 1], index => index - 1);

                double amplitude;
                if (lowerLimitIndex == -1)  // lowest band is above all frequencies in the source spectrum
                {
                    amplitude = source[1].Last();
                }
                else if (upperLimitIndex == -1)  // highest band is below all frequencies in the source spectrum
                {
                    amplitude = source[1].First();
                }
                else if (lowerLimitIndex > upperLimitIndex)  // Lower and upper limits are the same, or e.g. X.5 to X+1. Interpolation is relaxed since we already now know the band is empty, and there unknown since extrapolation is flat. 
                {
                    amplitude = source.GetValue(newFrequencies[i], InterpolationMethod.Linear, ExtrapolationMethod.Flat);    
                }
                else  
                {
                    amplitude = calculateFunction(source ,lowerLimitIndex, upperLimitIndex);
                }

                newSpectrum.InsertValue(newFrequencies[i], amplitude);
            }

            // Pads the ends so the result covers from the first to the last center frequency;
            // InsertValue ignores frequencies already present.
            newSpectrum.ExtendLimits(newFrequencies.First(), newFrequencies.Last());
            return newSpectrum;
        }

        /// <summary>
        /// Returns the index where the frequency exactly matches the frequency argument, or the frequency after that,
        /// if is a higher frequency and no exact match exists
        /// </summary>
        /// <param name="toFind">The frequency to obtain the index of</param>
        /// <param name="onNoMatchPostProcessing">The YOU DEFINE what should be done if no matching frequency where found. Ie if you pass in index => index - 1, your return will the frequency item just before where toFind is located in the array, else it is the index itself</param>
        /// <returns>If no frequency match is located, -1 will be returned. If a match is found, or the found index after no match could be located, the index will be returned</returns>
        private static int FindIndexOrLargerIndex(this double[][] source, double toFind, Func<int, int> onNoMatchPostProcessing)
        {
            // A value outside the range is clamped to the first or last index, so the -1 checks in
            // CalculateInBands only fire if onNoMatchPostProcessing returns -1.
            if (toFind < source[0].First())
            {
                return 0;
            }

            if (toFind > source[0].Last())
            {
                return source[0].Length - 1;
            }
            
            // Band limits match at 3 decimals, a looser tolerance than the 5 used for point
            // lookups.
            var comparer = new DoubleComparer(3);
            var assumedIndex = Array.BinarySearch(source[0], toFind, comparer);
            if (assumedIndex >= 0)
            {
                return assumedIndex;
            }
            
            // Reverse the bitmask applied to the index, see Array.BinarySearch() documentation
            assumedIndex = ~assumedIndex;
            
            return onNoMatchPostProcessing(assumedIndex);
        }

        /// <summary>
        /// If either of the values are outside the current spectrums frequency range, they are added.
        /// Values are added with intact values of lowest/highest frequency. 
        /// (This means if the current spectrums frequency range is 100 - 200 (Hz, and after insertion due to values is 50 - 200, then the values at 50 will equal the value at 100)
        /// </summary>
        /// <param name="first">The new lower limit of the spectrums frequency range</param>
        /// <param name="last">The new upper limit of the spectrums frequency range</param>
        public static void ExtendLimits(this double[][] spectrum, double first, double last)
        {
            if (spectrum.IsEmpty())
            {
                 throw new ArgumentException("double[][] not allowed to be empty", nameof(spectrum));
            }
            
            // A new end point copies the current end value, giving a flat edge.
            if(spectrum[0].First() > first)
            {
                spectrum.InsertValue(first, spectrum[1].First());
            }

            if (spectrum[0].Last() < last)
            {
                spectrum.InsertValue(last, spectrum[1].Last());
            }
        }

        /// <summary>
        /// Converts all values in the spectrum from dB to linear values
        /// </summary>
        public static double[][] DecibelToLinear(this double[][] spectrum)
        {
            return new [] { spectrum[0].Copy(), spectrum[1].Select(DecibelToLinear).ToArray() };
        }

        /// <summary>
        /// Converts all values in the spectrum from linear to dB values
        /// </summary>
        public static double[][] LinearToDecibel(this double[][] spectrum)
        {
            return new [] { spectrum[0].Copy(), spectrum[1].Select(LinearToDecibel).ToArray() };
        }

        /// <summary>
        /// Converts a value from dB to a linear amplitude value
        /// </summary>
        public static double DecibelToLinear(double value)
        {
            // Amplitude dB: 20 dB gives 10, -6 dB gives about 0.5.
            return Math.Pow(10.0, value * 0.05);
        }

        /// <summary>
        /// Converts a value to dB from a linear amplitude value
        /// </summary>
        public static double LinearToDecibel(double value)
        {
            // Zero is allowed and gives negative infinity.
            if (value < 0)
            {
                throw new ArgumentException("Mathlib.LinearToDB: value < 0.0", nameof(value));
            }
            
            return 20.0 * Math.Log10(value);
        }

        /// <summary>
        /// Calculates the average of values in a n-th octave frequency bands using linear-scale, and returns the resulting dB-scale spectrum. 
        /// The frequency bands are created from the new frequencies.
        /// </summary>
        /// <param name="spectrum">The source spectrum that must contain at least the range from the first to the last given frequencies</param>
        /// <param name="inputFrequencies">Array of frequencies that must be in the source spectrum</param>
        /// <param name="octave">The octave value to use when calculating the band limits. Eg 3 for 1/3 octave</param>
        /// <returns></returns>
        public static double[][] Smooth(this double[][] spectrum, double[] inputFrequencies, double octave)
        {
            // Convert back to linear
            var newSpectrum = spectrum.Copy();
            for (var i = 0; i < newSpectrum[0].Length; i++)
            {
                newSpectrum[1][i] = Math.Pow(10, newSpectrum[1][i] / 20);
            }

            // Calculate n-th octave band
            var newValues = new double[inputFrequencies.Length];
            // The band runs from 2^(-1/(2n)) to 2^(1/(2n)) times the center. Example: n = 3 at
            // 1000 Hz gives about 891 to 1122 Hz.
            var bandIncrementer = Math.Pow(2, 1 / (2 * octave));
            var bandDecrementer = 1 / bandIncrementer;

            for (var inCount = 0; inCount < inputFrequencies.Length; inCount++)
            {
                var top = bandIncrementer * inputFrequencies[inCount];
                var bot = bandDecrementer * inputFrequencies[inCount];

                var sum = 0.0;
                var binCount = 0;

                for (var i = 0; i < newSpectrum[0].Length; i++)
                {
                    // Both limits are exclusive; a band that contains no points divides by zero
                    // and gives NaN.
                    if (bot < newSpectrum[0][i] && newSpectrum[0][i] < top)
                    {
                        sum += newSpectrum[1][i];
                        binCount++;
                    }
                }

                newValues[inCount] = Math.Log10(sum / binCount) * 20;
            }

            return new[] { inputFrequencies.Copy(), newValues.Copy()};
        }

        /// <summary>
        /// Restructures the given spectrum by recalculating the gains at the given frequency span from the current gains. Spline interpolation and extrapolation is performed if needed.
        /// </summary>
        /// <param name="frequencies">The frequency span that should exist in the new spectrum</param>
        public static double[][] ToFrequencies(this double[][] spectrum, double[] frequencies)
        {
            var vector = spectrum.GetValues(frequencies);
            // The frequencies array is shared, not copied, so later changes to it show up in the
            // result. Values use log interpolation and flat extrapolation.
            return new [] { frequencies, vector.ToArray() };
        }

        /// <summary>
        /// Calculates the median of the elements in a sequence.
        /// </summary>
        /// <param name="vector">The sequence whose elements' medians are to be calculated.</param>
        /// <returns>The median of the sequence.</returns>
        public static double Median(this IEnumerable<double> vector)
        {
            var list = new List<double>(vector);

            if (!list.Any())
            {
                return double.NaN;
            }

            if (list.Count == 1)
            {
                return list.First();
            }
            
            list.Sort();

            // An even count averages the two middle values. Example: {1, 2, 3, 4} gives 2.5.
            if ((list.Count & 1) == 0)
            {
                var medianIndex = (int) Math.Floor(list.Count / 2D);
                return (list[medianIndex - 1] + list[medianIndex]) / 2D;
            }

            return list[list.Count / 2];
        }

        /// <summary>
        /// Calculates the peak value in 1 octave frequency bands.
        /// The frequency bands are created from center frequency and the frequency limits.
        /// </summary>
        /// <param name="inputSpectrum"> Spectrum consisting of at least one sweep of the dut </param>
        /// <param name="centerFrequencies"> Array of center frequencies </param>
        /// <param name="crossoverFrequencies"> Array of frequencies that define the start and end of each band</param>
        public static double[][] GetPeakInBands(this double[][] inputSpectrum, double[] centerFrequencies, double[] crossoverFrequencies)
        {
            var calculatedSpectrum = inputSpectrum.CalculateInBands(centerFrequencies, crossoverFrequencies, 
                (_, lower, upper) => inputSpectrum[1].Skip(lower).Take(upper - lower + 1).Max());
            
            return calculatedSpectrum;
        }

        /// <summary>
        /// Subtract the values of the right spectrum from the left spectrum
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public static void Subtract(this double[][] left, double[][] right)
        {
            for (int i = 0; i < left[0].Length; i++)
            {
                // Fast path only when both spectra have the same length and match at this index;
                // otherwise right is log-interpolated at left's frequency.
                var subtractor = left[0].Length == right[0].Length && DoubleComparer.Equals(left[0][i], right[0][i])
                    ? right[1][i]
                    : right.GetValue(left[0][i]);

                left[1][i] -= subtractor;
            }
        }

        /// <summary>
        /// Add the values of the right spectrum to the left spectrum
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public static void Add(this double[][] left, double[][] right)
        {
            for (int i = 0; i < left[0].Length; i++)
            {
                var addition = left[0].Length == right[0].Length && DoubleComparer.Equals(left[0][i], right[0][i])
                    ? right[1][i]
                    : right.GetValue(left[0][i]);

                left[1][i] += addition;
            }
        }

        /// <summary>
        /// Removes the value and frequency at the given frequency if it exists
        /// </summary>
        /// <param name="spectrum"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static bool RemoveAt(this double[][] spectrum, double frequency)
        {
            // Removes only within comparer tolerance; a missing frequency leaves the spectrum
            // unchanged.
            if (spectrum.FindFrequencyIndex(frequency, out var toBeRemoved))
            {
                spectrum[0] = spectrum[0].Where((_, idx) => idx != toBeRemoved).ToArray();
                spectrum[1] = spectrum[1].Where((_, idx) => idx != toBeRemoved).ToArray();
                
                return true;
            }

            return false;
        }
    }
}
