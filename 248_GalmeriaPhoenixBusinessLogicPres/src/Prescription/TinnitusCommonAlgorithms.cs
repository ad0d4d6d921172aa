/*
 * Turns level spectra given at fine frequency points into per-band levels, and limits level jumps
 * between neighbouring points, for tinnitus sound prescription. SumInBands converts each dB point
 * to power, weights it by a bandwidth chosen by GetBandWidthScaling, adds the points between two
 * crossover frequencies through GetPowerSpectrumElement, and returns each band total in dB.
 * CalculateMinimumLevelValues feeds it a floor spectrum and rounds the result down.
 * ReduceLevelVariation clamps a curve in place, working outward from the point nearest a central
 * frequency. Frequency and crossover arrays must be ascending, because both the band scan and the
 * binary search rely on it.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    public static class TinnitusCommonAlgorithms
    {
        internal const string DefaultBelmerexRationale = "FVM.FittingRationale.VACPlus";
        /// <summary>
        /// Tolerance for comparing frequencies with crossover borders; it is also the power given
        /// to a band with no energy, which reads as -50 dB.
        /// </summary>
        internal const double Epsilon = 1.0e-5;

        /// <summary>
        /// Builds the floor spectrum at the standard frequencies as MinValue (-10 dB) minus each
        /// bandwidth correction, and sums it into the fitting bands as a 1/24-octave power spectral
        /// density.
        /// </summary>
        internal static double[] CalculateMinimumLevelValues(double[] stdFrequencies, double[] fitCrossOverFrequencies, double[] bandWidthCorrection)
        {
            var bwTransformed = bandWidthCorrection.Map(x => TinnitusConstants.MinValue - x);

            var psd = SumInBands(stdFrequencies, bwTransformed,
                fitCrossOverFrequencies, SpectrumResponseType.PSD, SpectrumResponseScale.Octave24);

            var minFilterValue = TinnitusConstants.MinValue * 2;
            var count = psd.Length;
            for (var i = 0; i < count; i++)
            {
                // Each band is rounded down and kept at or above -20 dB. Example: band sums of
                // -13.7 and -25.2 become -14 and -20.
                psd[i] = Math.Max(Math.Floor(psd[i]), minFilterValue);
            }

            return psd;
        }
        /// <summary>
        /// Adds a dB response into bands bounded by consecutive crossover frequencies, so n
        /// crossovers give n-1 bands; the input must have more points than there are bands.
        /// </summary>
        internal static double[] SumInBands(double[] inputFrequencies, double[] inputResponse,
            double[] crossOverFrequencies,
            SpectrumResponseType responseType, SpectrumResponseScale responseScale)
        {
            var inputCount = inputFrequencies.Length;
            if (inputResponse.Length != inputCount)
            {
                throw new ArgumentException("Different count of response values, than frequencies", nameof(inputResponse));
            }

            //destination count is 1 less than the one of border frequencies
            var destinationCount = crossOverFrequencies.Length - 1;
            if (destinationCount >= inputCount)
            {
                throw new ArgumentException("Cannot sum in bands to narrower bands!", nameof(crossOverFrequencies));
            }

            //>>> Linear processing -> no power transformation expected
            var bandwidth = GetBandWidthScaling(inputFrequencies, responseType, responseScale, inputCount);
            //<<<

            var destination = new double[destinationCount];

            var index = 0; //index of the first frequency higher than or equal to the low border
            for (var i = 0; i < destinationCount; i++)
            {
                // A frequency within Epsilon below the low border already counts as inside the
                // band.
                var eps = crossOverFrequencies[i] - Epsilon;
                if (index > 0)
                {
                    // Step back one point. The previous band stopped just after a frequency lying
                    // on the shared border, and this step lets that frequency be summed into this
                    // band too, so a point exactly on a crossover counts in both neighbouring
                    // bands.
                    index--;
                }

                // Skips points below the low border. Since the scan moves back by at most one
                // step, it works only on ascending input frequencies.
                while (index < inputCount && inputFrequencies[index] <= eps)
                {
                    index++;
                }

                // Sums from index up to the high border and returns both the band level and the
                // position where the next band resumes.
                var helper = GetPowerSpectrumElement(inputFrequencies, inputResponse, bandwidth,
                    crossOverFrequencies[i + 1], inputCount, index);

                //>>> Linear processing -> no power transformation needed
                destination[i] = helper.Power;
                //<<<

                index = helper.Index; // will be used in the following iteration as well
            }
            return destination;
        }

        /// <summary>
        /// Returns one bandwidth weight per input point. A linear response gets 1, so its values
        /// are summed unscaled; a power spectral density gets the width of the fractional-octave
        /// band around each point.
        /// </summary>
        private static double[] GetBandWidthScaling(double[] inputFrequencies, SpectrumResponseType responseType,
            SpectrumResponseScale responseScale, int count)
        {
            var result = new double[count];

            switch (responseType)
            {
                case SpectrumResponseType.Linear:
                    FillConstantBandwidthScaling(result, 1.0);
                    break;
                case SpectrumResponseType.PSD:
                    switch (responseScale)
                    {
                        case SpectrumResponseScale.Octave24:
                            // A 1/24-octave grid passes 48 because FillBandwidthScaling puts each
                            // band edge half a band step on either side of the centre.
                            FillBandwidthScaling(result, inputFrequencies, 48);
                            break;
                        case SpectrumResponseScale.Octave12:
                            FillBandwidthScaling(result, inputFrequencies, 24);
                            break;
                        case SpectrumResponseScale.Octave3:
                            FillBandwidthScaling(result, inputFrequencies, 6);
                            break;
                        case SpectrumResponseScale.Octave1:
                            FillBandwidthScaling(result, inputFrequencies, 2);
                            break;
                        case SpectrumResponseScale.Linear:
                            // A linearly spaced grid uses the spacing of the first two points for
                            // every point, so at least two frequencies are needed here.
                            FillConstantBandwidthScaling(result, inputFrequencies[1] - inputFrequencies[0]);
                            break;
                        default:
                            throw new ArgumentException("No PSD for the provided responseScale: " + responseScale, nameof(responseScale));
                    }
                    break;
                default:
                    throw new ArgumentException("Sum in bands not available for the given response type: " + responseType, nameof(responseType));
            }

            return result;
        }

        private static void FillConstantBandwidthScaling(double[] bw, double value)
        {
            var count = bw.Length;
            for (var i = 0; i < count; i++)
            {
                bw[i] = value;
            }
        }

        /// <summary>
        /// Fill scaling with value = Math.Pow(2.0, 1.0 /powerOf2) - (1.0 / Math.Pow(2.0, 1.0 / powerOf2))
        /// </summary>
        private static void FillBandwidthScaling(double[] bw, double[] inputFrequencies, int powerOf2)
        {
            // Width relative to the centre frequency: upper edge f·2^(1/n) minus lower edge
            // f/2^(1/n). For n = 2 (one octave), 1.4142 - 0.7071 = 0.7071, so a 1000 Hz point
            // weighs 707.1.
            var gain = Math.Pow(2.0, 1.0 / powerOf2);
            gain -= 1.0 / gain;

            var count = inputFrequencies.Length;
            for (var i = 0; i < count; i++)
            {
                bw[i] = gain * inputFrequencies[i];
            }
        }

        private static TinnitusCommonAlgorithms.PowerInfo GetPowerSpectrumElement(double[] inputFrequencies, double[] inputResponse,
            double[] bw,
            double crossOverFrequencyHigh, int inputCount, int index)
        {
            // Points up to Epsilon above the high border still belong to this band.
            var highEps = crossOverFrequencyHigh + Epsilon;

            var power = 0.0;
            while (index < inputCount && inputFrequencies[index] < highEps)
            {
                //>>> Linear processing -> no power transformation expected
                var current = Math.Pow(10.0, 0.1 * inputResponse[index]);
                // Converts the dB value to power and weights it by the point's bandwidth. Example:
                // two 0 dB points with weight 1 give power 2, which is returned as about 3.01 dB.
                power += bw[index] * current;
                //<<<

                index++;
            }

            // An empty or near-zero band gets power Epsilon so that the logarithm stays finite,
            // giving -50 dB instead of negative infinity.
            if (power < 1.0e-10)
            {
                power = Epsilon;
            }

            //>>> Linear processing -> convert to logarithmic scale
            var result = new PowerInfo();
            result.Power = 10.0 * Math.Log10(power);
            //<<<

            result.Index = index;
            return result;
        }

        /// <summary>
        /// Clamps in place each step between neighbouring values to at most the maxDeviation at
        /// that position; maxDeviation must have exactly one element fewer than values.
        /// </summary>
        internal static void ReduceLevelVariation(double[] frequencies, double[] values, double[] maxDeviation, double centralFrequency)
        {
            const string paramName = nameof(maxDeviation);
            var n = values.Length - 1;
            if (maxDeviation.Length != n)
            {
                throw new ArgumentException("Maximum deviation array incompatible with the passed values", paramName);
            }

            // Leaves the values untouched when no original step exceeds its limit.
            var anyAboveMaximum = false;
            for (var i = 0; i < n; i++)
            {
                if (Math.Abs(values[i + 1] - values[i]) > maxDeviation[i])
                {
                    anyAboveMaximum = true;
                    break;
                }
            }

            if (!anyAboveMaximum)
            {
                return;
            }

            // The value at the frequency nearest centralFrequency is never changed; the clamping
            // spreads outward from it.
            var refIndex = FindReferenceFrequencyIndex(frequencies, centralFrequency);

            // The upward pass compares each value with its already clamped lower neighbour, so one
            // correction can force further ones. Example: values {0, 20, 22} with limits {5, 5}
            // and reference 0 become {0, 5, 10}.
            for (var i = refIndex; i < n; i++)
            {
                var diff = values[i + 1] - values[i];
                var maxDev = maxDeviation[i];
                if (diff > maxDev)
                {
                    values[i + 1] = values[i] + maxDev;
                }
                else if (diff < -maxDev)
                {
                    values[i + 1] = values[i] - maxDev;
                }
            }

            // The downward pass does the same toward index 0, using the limit of the step between
            // i-1 and i.
            for (var i = refIndex; i > 0; i--)
            {
                var diff = values[i] - values[i - 1];

                var maxDev = maxDeviation[i - 1];
                if (diff > maxDev)
                {
                    values[i - 1] = values[i] - maxDev;
                }
                else if (diff < -maxDev)
                {
                    values[i - 1] = values[i] + maxDev;
                }
            }
        }

        /// <summary>
        /// Returns the index of the frequency closest to target in an ascending array; an exact
        /// match comes straight from Array.BinarySearch.
        /// </summary>
        private static int FindReferenceFrequencyIndex(double[] frequencies, double target)
        {
            var result = Array.BinarySearch(frequencies, target);
            if (result < 0)
            {
                // A negative result is the complement of the insertion point, which is the first
                // element larger than target. A target above all frequencies maps to the last
                // index, and one below all of them maps to index 0.
                result = ~result;
                if (result >= frequencies.Length)
                {
                    result = frequencies.Length - 1;
                }
                else if (result > 0)
                {
                    var higher = frequencies[result] - target;
                    // A tie goes to the lower frequency. Example: {500, 1000, 2000} with target
                    // 750 gives index 0, and with target 1400 gives index 1.
                    if (target - frequencies[result - 1] <= higher)
                    {
                        result--;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Result of summing one band: its level in dB and the input position just after its last
        /// summed point.
        /// </summary>
        private struct PowerInfo
        {
            public double Power;
            public int Index; //last index, which was used, so that it can be used also in the next iteration
        }
    }
}
