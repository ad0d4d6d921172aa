/*
 * Turns per-frequency dB responses into per-band dB levels, derives minimum and maximum level
 * limits from them, and smooths a level curve so neighbouring steps stay within given limits.
 * SumInBands makes one forward pass over ascending input frequencies. For each band between
 * adjacent crossover edges, it turns dB into power, weights it by a bandwidth factor, sums it and
 * converts back to dB. The maximum levels take the minimum levels as a lower bound, so
 * CalculateMinimumLevelValues has to run first. ReduceLevelVariation edits its array in place,
 * working outward from the point nearest a central frequency.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    public static class TinnitusCommonAlgorithms
    {
        internal const string DefaultBelmerexRationale = "FVM.FittingRationale.VACPlus";
        /// <summary>
        /// Serves two purposes: a tolerance when comparing frequencies with band edges, and the
        /// floor for a near-zero power sum, which then gives 10*log10(1e-5) = -50 dB.
        /// </summary>
        internal const Double Epsilon = 0.00001;

        internal static Double[] CalculateMinimumLevelValues(Double[] stdFrequencies, Double[] fitCrossOverFrequencies, Double[] bandWidthCorrection)
        {
            // Each correction becomes a dB offset of -10 minus itself, so a correction of 3 gives
            // -13 dB.
            var bandWidthBias = bandWidthCorrection.Map(x => -10 - x);
            var minLevelValues = SumInBands(stdFrequencies, bandWidthBias, fitCrossOverFrequencies, SpectrumResponseType.PSD, SpectrumResponseScale.Octave24);
            var lowerLimit = -20;
            for (int i = 0, n = minLevelValues.Length; i < n; i++)
            {
                // Rounds down, then clamps from below: -23.4 becomes -24 and then -20, while 5.7
                // becomes 5.
                minLevelValues[i] = Math.Max(Math.Floor(minLevelValues[i]), lowerLimit);
            }
            return minLevelValues;
        }

        internal static Double[] CalculateMaximumLevelValues(Double[] stdFrequencies, Double[] fitCrossOverFrequencies, Double[] minLevelValues, Double[] maxUserMpoResponse711)
        {
            var maxLevelValues = SumInBands(stdFrequencies, maxUserMpoResponse711, fitCrossOverFrequencies, SpectrumResponseType.Spectrum, SpectrumResponseScale.Octave24);
            for (int i = 0, n = maxLevelValues.Length; i < n; i++)
            {
                // The 120 cap is tested before the minimum, so a floored value of 123 (from 123.6)
                // becomes 120. A value of 40.2 with a minimum of 45 becomes 45.
                var m = Math.Floor(maxLevelValues[i]);
                if (m > 120)
                {
                    maxLevelValues[i] = 120;
                }
                else if (m < minLevelValues[i])
                {
                    maxLevelValues[i] = minLevelValues[i];
                }
                else
                {
                    maxLevelValues[i] = m;
                }
            }
            return maxLevelValues;
        }

        /// <summary>
        /// Takes n+1 ascending edges in crossOverFrequencies and returns n band levels. There must
        /// be fewer bands than input points, and inputFrequencies must be ascending for the single
        /// shared scan to work.
        /// </summary>
        internal static Double[] SumInBands(Double[] inputFrequencies, Double[] inputResponse, Double[] crossOverFrequencies, SpectrumResponseType responseType, SpectrumResponseScale responseScale)
        {
            int inputCount = inputFrequencies.Length;
            if (inputResponse.Length != inputCount)
            {
                throw new ArgumentException("Different count of response values, than frequencies", "inputResponse");
            }

            var outputCount = crossOverFrequencies.Length - 1;
            if (outputCount >= inputCount)
            {
                throw new ArgumentException("Cannot sum in bands to narrower bands!", "crossOverFrequencies");
            }

            var bw = GetBandWidthScaling(inputFrequencies, responseType, responseScale, inputCount);

            Double[] outputResponse = new Double[outputCount];

            // The index carries over from band to band, so each band picks up the scan where the
            // previous one stopped instead of starting again from zero.
            int index = 0;
            for (int i = 0; i < outputCount; i++)
            {
                var lastFrequency = crossOverFrequencies[i] - Epsilon;
                if (index > 0)
                {
                    // Steps back one point because the previous band also took a point lying
                    // exactly on its upper edge. That point is more than lastFrequency, so it is
                    // not skipped here and is counted in both bands: with an edge at 1000 Hz, a
                    // 1000 Hz point feeds both neighbours.
                    index--;
                }
                while (index < inputCount && inputFrequencies[index] <= lastFrequency)
                {
                    index++;
                }
                var powerInfo = GetPowerSpectrumElement(inputFrequencies, inputResponse, bw, crossOverFrequencies[i+1], inputCount, index);
                outputResponse[i] = powerInfo.Power;
                index = powerInfo.Index;
            }
            return outputResponse;
        }

        /// <summary>
        /// Returns one weight per input point. Spectrum gives weight 1, so power is summed
        /// directly. PSD gives the width in Hz each point covers, turning density into power.
        /// </summary>
        private static double[] GetBandWidthScaling(double[] inputFrequencies, SpectrumResponseType responseType, SpectrumResponseScale responseScale, int count)
        {
            var bw = new double[count];
            if (responseType == SpectrumResponseType.Spectrum)
            {
                FillConstantBandwidthScaling(bw, 1.0);
            }
            else if (responseType == SpectrumResponseType.PSD)
            {
                switch (responseScale)
                {
                    case SpectrumResponseScale.Octave24:
                        FillBandwidthScaling(bw, inputFrequencies, 48);
                        break;
                    case SpectrumResponseScale.Octave12:
                        FillBandwidthScaling(bw, inputFrequencies, 24);
                        break;
                    case SpectrumResponseScale.Octave3:
                        FillBandwidthScaling(bw, inputFrequencies, 6);
                        break;
                    case SpectrumResponseScale.Octave1:
                        FillBandwidthScaling(bw, inputFrequencies, 2);
                        break;
                    case SpectrumResponseScale.Linear:
                        // Uses the spacing of the first two points for every point.
                        FillConstantBandwidthScaling(bw, inputFrequencies[1] - inputFrequencies[0]);
                        break;
                    default:
                        throw new ArgumentException("No PSD for the provided responseScale: " + responseScale, "responseScale");
                }
            }
            else
            {
                throw new ArgumentException("Sum in bands not available for the given response type: " + responseType, "responseType");
            }
            return bw;
        }

        private static void FillConstantBandwidthScaling(double[] bw, double value)
        {
            for (int i = 0, n = bw.Length; i < n; i++)
            {
                bw[i] = value;
            }
        }

        private static void FillBandwidthScaling(double[] bw, double[] inputFrequencies, int powerOf2)
        {
            var b = Math.Pow(2, 1.0/powerOf2);
            // For powerOf2 = k this gives 2^(1/k) - 2^(-1/k), the width of a band centred on f
            // with edges at f*2^(±1/k), as a fraction of f. For Octave24 (k = 48) that is about
            // 0.02888, so a 1000 Hz point covers about 28.9 Hz.
            b -= 1.0/b; /* Convert Octave-steps cross fades into Hz values */
            for (int i = 0, n = inputFrequencies.Length; i < n; i++)
            {
                bw[i] = b*inputFrequencies[i];
            }
        }
        /// <summary>
        /// Holds a band's dB level together with the index of the first unused input point, which
        /// SumInBands resumes from.
        /// </summary>
        private struct PowerInfo
        {
            public double Power;
            public int Index;
        }

        private static PowerInfo GetPowerSpectrumElement(double[] inputFrequencies, double[] inputResponse, double[] bw, double crossOverFrequencyHigh, int inputCount, int index)
        {
            var upperLimit = crossOverFrequencyHigh + Epsilon;
            /* Calculate the result. Methodology: multiply the power (not dB) each frequency (using the bandwidth scaling) and take the sum; convert back to a dB quantity */
            double sum = 0;
            // Includes points up to and exactly on the upper edge, and leaves index on the first
            // point above it.
            for (; index < inputCount && inputFrequencies[index] < upperLimit; index++)
            {
                // Converts dB to power, so 60 dB becomes 1e6.
                var powerLevel = Math.Pow(10.0, 0.1 * inputResponse[index]);
                sum += bw[index] * powerLevel;
            }
            /* prevent that the code NEVER flags warnings in case MPO < MSNH + 15 dB */
            if (sum < 0.0000000001)
            {
                // A band with no input points sums to 0, and log10(0) would give negative
                // infinity. The floor gives -50 dB instead.
                sum = Epsilon;
            } 
            return new PowerInfo { Power= 10*Math.Log10(sum), Index= index };
        }

        /// <summary>
        ///   Based on a central frequency scan from that frequency enforce neighboring values to linearly increase their values limited by maxDeviation
        /// </summary>
        internal static void ReduceLevelVariation(Double[] frequencies, Double[] values, Double[] maxDeviation, Double centralFrequency)
        {
            // maxDeviation has one limit per step between neighbours, so it holds one entry fewer
            // than values.
            var count = values.Length - 1;
            if (maxDeviation.Length != count)
            {
                throw new ArgumentException("Maximum deviation array incompatible with the passed values", "maxDeviation");
            }

            bool performReduction = false;
            // If every step is already within its limit, the method returns without touching the
            // array.
            for (int i = 0; i < count; i++)
            {
                if (Math.Abs(values[i+1] -values[i]) > maxDeviation[i])
                {
                    performReduction = true;
                    break;
                }
            }
            if (!performReduction)
            {
                return;
            }

            var startIndex = FindReferenceFrequencyIndex(frequencies, centralFrequency);

            // Forward pass: each next value is clipped against the previous value, which may
            // itself have just been adjusted, so a correction can spread outward. The start value
            // is never changed. With values 10, 20 and a limit of 4, the 20 becomes 14.
            for (int i = startIndex; i < count; i++)
            {
                var diff = values[i + 1] - values[i];
                var maxDiff = maxDeviation[i];
                if (diff > maxDiff)
                {
                    values[i + 1] = values[i] + maxDiff;
                }
                else if (diff < -maxDiff)
                {
                    values[i + 1] = values[i] - maxDiff;
                }
            }
            // Backward pass from the same start, limiting each lower neighbour against the one
            // above it using the limit of that step.
            for (int i = startIndex; i > 0; i--)
            {
                var diff = values[i] - values[i-1];
                var maxDiff = maxDeviation[i-1];
                if (diff > maxDiff)
                {
                    values[i - 1] = values[i] - maxDiff;
                }
                else if (diff < -maxDiff)
                {
                    values[i - 1] = values[i] + maxDiff;
                }
            }
        }

        /// <summary>
        /// Needs frequencies sorted in ascending order. An exact match returns its index. A target
        /// above the last frequency returns the last index, and one below the first returns 0.
        /// </summary>
        private static int FindReferenceFrequencyIndex(Double[] frequencies, Double target)
        {
            int index = Array.BinarySearch(frequencies, target);
            if (index < 0)
            {
                index = ~index;
                if (index >= frequencies.Length)
                {
                    index = frequencies.Length - 1;
                }
                else if (index > 0)
                {
                    /* Frequencies array is from low to high, select closest neighbor */
                    Double bestDiff = frequencies[index] - target;
                    // A tie goes to the lower neighbour: with frequencies 500 and 1000 and a
                    // target of 750, both differences are 250, so index 0 is chosen.
                    if (target - frequencies[index - 1] <= bestDiff)
                    {
                        index = index - 1;
                    }
                }
            }

            return index;
        }
    }
}
