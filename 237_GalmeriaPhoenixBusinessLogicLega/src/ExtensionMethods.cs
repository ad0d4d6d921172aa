/*
 * Helpers for the legalizer that adjust per-band gain arrays in place, round and search matrices
 * and vectors, build acoustic correction vectors from configuration, check whether a program uses
 * the microphone, and format matrices and spectra in DEBUG builds. The six gain methods write into
 * the array they receive and return that same array, so chained calls see each other's changes.
 * Tolerant double equality uses a DoubleComparer built with 5. Correction vectors are resampled
 * between frequency grids through ToSpectrum and ToFrequencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    public static class ExtensionMethods
    {
        #region IEnumerable Extensions

        /// <summary>
        /// Materializes the source once and fills a list sized to it, so the selector runs for
        /// every element before the method returns and the result is an array rather than a lazy
        /// sequence.
        /// </summary>
        public static TResult[] Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, TResult> selector)
        {
            var sArr = source.ToArray();
            var resultLst = new List<TResult>(sArr.Length);
            resultLst.AddRange(Enumerable.Select(sArr, selector));
            return resultLst.ToArray();
        }

        #endregion

        #region double[] Extensions

        /// <summary>
        /// Mutates and returns minGain. While the spread (max minus min) exceeds gainDeviation, the
        /// first element equal to the minimum is raised by the excess. For example, {10, 10, 70}
        /// with deviation 50 first gives {20, 10, 70}, then {20, 20, 70}, and stops at a spread of
        /// 50. Empty input makes Max throw.
        /// </summary>
        public static double[] LimitMinimumGainRange(this double[] minGain, double gainDeviation)
        {
            var doubleComparer = new DoubleComparer(5);
            while (minGain.Max() - minGain.Min() > gainDeviation)
            {
                var index = minGain.ToList().FindIndex(v => doubleComparer.Equals(v, minGain.Min()));
                minGain[index] += minGain.Max() - minGain.Min() - gainDeviation;
            }
            return minGain;
        }

        /// <summary>
        /// Mirror of LimitMinimumGainRange: the first element equal to the maximum is lowered by
        /// the excess spread. For example, {10, 20, 70} with deviation 50 becomes {10, 20, 60}.
        /// </summary>
        public static double[] LimitMaximumGainRange(this double[] maxGain, double gainDeviation)
        {
            var doubleComparer = new DoubleComparer(5);
            while (maxGain.Max() - maxGain.Min() > gainDeviation)
            {
                var index = maxGain.ToList().FindIndex(v => doubleComparer.Equals(v, maxGain.Max()));
                maxGain[index] -= maxGain.Max() - maxGain.Min() - gainDeviation;
            }
            return maxGain;
        }

        public static double[] StepIncreaseMinimumGainToFitDeltaGain(this double[] minGain, double[] deltaGain)
        {
            var changeOccurred = false;
            do
            {
                // Entry i is true when bands i and i+1 differ by more than deltaGain[i], so
                // deltaGain needs at least Length - 1 entries.
                var diff = minGain.Skip(1).Select((v, i) => Math.Abs(v - minGain[i]) > deltaGain[i]).ToList();
                changeOccurred = diff.Any(v => v);
                if (changeOccurred)
                {
                    // Max over bools is true whenever any entry is true, so this finds the first
                    // violating pair.
                    var index = diff.FindIndex(v => v == diff.Max());
                    // The lower band of the pair is raised, or the right band when both are equal.
                    // With minGain {0, 12} and deltaGain {5}, index 0 is raised one unit at a time
                    // until {7, 12} no longer exceeds 5.
                    var indexGainToIncrease = minGain[index] < minGain[index + 1] ? index : index + 1;
                    minGain[indexGainToIncrease]++;
                }
            } while (changeOccurred);

            return minGain;
        }

        public static double[] StepDecreaseMaximumGainToFitDeltaGain(this double[] maxGain, double[] deltaGain)
        {
            var changeOccurred = false;
            do
            {
                var diff = maxGain.Skip(1).Select((v, i) => Math.Abs(v - maxGain[i]) > deltaGain[i]).ToList();
                changeOccurred = diff.Any(v => v);
                if (changeOccurred)
                {
                    var index = diff.FindIndex(v => v == diff.Max());
                    // The higher band of the violating pair is lowered by one, pulling maxima down
                    // until every neighbour difference is within deltaGain.
                    var indexGainToDecrease = maxGain[index] > maxGain[index + 1] ? index : index + 1;
                    maxGain[indexGainToDecrease]--;
                }

            } while (changeOccurred);

            return maxGain;
        }

        /// <summary>
        /// Shrinks the spread to gainDeviation by moving the band farthest from gain[index] one
        /// unit toward it. The reference band has offset 0 and is never the one moved. Example with
        /// index 1 and deviation 50: {0, 30, 70} first lowers band 2 to 60, then alternates between
        /// the ends (the first-found maximum wins ties) and ends at {5, 30, 55}.
        /// </summary>
        public static double[] LimitToMaxDeviation(this double[] gain, double gainDeviation, int index)
        {
            var compareDoubles = new DoubleComparer(5);
            while (gain.Max() - gain.Min() > gainDeviation)
            {
                var offsetGain = gain.Select(v => Math.Abs(v - gain[index])).ToList();

                var indexMaxDeltaToWindowCenter =
                    offsetGain.FindIndex(v => compareDoubles.Equals(v, offsetGain.Max()));
                var sign = Math.Sign(gain[indexMaxDeltaToWindowCenter] - gain[index]);

                gain[indexMaxDeltaToWindowCenter] =
                    gain[indexMaxDeltaToWindowCenter] - sign * 1.0;
            }

            return gain;
        }

        public static double[] LimitGainWithDeltaGain(this double[] gain, double[] deltaGain, int index)
        {
            // If no neighbouring pair already exceeds its deltaGain limit, the array is returned
            // untouched.
            var changeExists = gain.Skip(1).Select((v, i) => Math.Abs(v - gain[i]) > deltaGain[i]).Any(v => v);
            if (!changeExists)
            {
                return gain;
            }

            // Forward pass from the reference band: each right neighbour is pulled to exactly
            // deltaGain away, keeping its side. Bands already within the limit keep their value,
            // and gain[index] is never changed.
            for (var gainIndex = index; gainIndex < gain.Length - 1; ++gainIndex)
            {
                var deltaGainValue = Math.Abs(gain[gainIndex + 1] - gain[gainIndex]);
                if (deltaGainValue > deltaGain[gainIndex])
                {
                    gain[gainIndex + 1] = gain[gainIndex] - deltaGain[gainIndex] * Math.Sign(gain[gainIndex] - gain[gainIndex + 1]);
                }
            }

            // Backward pass does the same leftward. For example, {0, 20, 5} with deltaGain {5, 5}
            // and index 1 becomes {15, 20, 15}.
            for (var gainIndex = index; gainIndex > 0; --gainIndex)
            {
                var deltaGainValue = Math.Abs(gain[gainIndex] - gain[gainIndex - 1]);
                if (deltaGainValue > deltaGain[gainIndex - 1])
                {
                    gain[gainIndex - 1] = gain[gainIndex] - deltaGain[gainIndex - 1] * Math.Sign(gain[gainIndex] - gain[gainIndex - 1]);
                }
            }

            return gain;
        }

        /// <summary>
        /// Rounds res, the result of matrix.Copy(), not matrix itself. The default mode rounds
        /// midpoints away from zero, so 2.5 becomes 3 and -2.5 becomes -3.
        /// </summary>
        public static double[][] Round(this double[][] matrix, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
        {
            var res = matrix.Copy();
            res.ForEach((i, j) => res[i][j] = Math.Round(res[i][j], midpointRounding));

            return res;
        }

        /// <summary>
        /// Returns the positions whose value matches searchValue under the tolerant comparer, in
        /// ascending order. {1, 2, 1} searched for 1 gives {0, 2}, and no match gives an empty
        /// array.
        /// </summary>
        public static int[] FindAllIndexes(this double[] vector, double searchValue)
        {
            var comparer = new DoubleComparer(5);

            return vector.Select((v, i) => new { index = i, value = v }).Where(vi => comparer.Equals(vi.value, searchValue)).Select(vi => vi.index).ToArray();
        }
        #endregion

        #region HIPC Configuration Extensions

        private static double[] GetTec(HipcConfiguration hipcConfiguration, ILegalizerConfiguration legalizerConfiguration)
        {
            hipcConfiguration.ToHearingDeviceConfiguration();
            var standardFrequencies = legalizerConfiguration.StandardSpecificationFrequencies;

            var hook = hipcConfiguration.Hook();
            // A null, empty or "HIPC.Hook.None" hook gives a zero vector with one entry per
            // standard frequency. Otherwise the configured TEC spectrum is resampled onto those
            // frequencies.
            if (string.IsNullOrEmpty(hook) || hook == "HIPC.Hook.None")
            {
                return Enumerable.Repeat(0.0, standardFrequencies.Length).ToArray();
            }

            return legalizerConfiguration.Tec.ToSpectrum().ToFrequencies(standardFrequencies).Values;
        }

        private static double[] GetTubingCorrection(HipcConfiguration instrumentId, ILegalizerConfiguration legalizerConfiguration)
        {
            instrumentId.ToHearingDeviceConfiguration();
            var standardFrequencies = legalizerConfiguration.StandardSpecificationFrequencies;

            var hook = instrumentId.Hook();
            // Same hook rule as GetTec, applied to the tubing correction spectrum.
            if (string.IsNullOrEmpty(hook) || hook == "HIPC.Hook.None")
            {
                return Enumerable.Repeat(0.0, standardFrequencies.Length).ToArray();
            }

            return legalizerConfiguration.TubingCorrection.ToSpectrum().ToFrequencies(standardFrequencies).Values;
        }

        private static double[] GetPdc(ILegalizerConfiguration legalizerConfiguration)
        {
            var standardFrequencies = legalizerConfiguration.StandardSpecificationFrequencies;

            // Unlike TEC and tubing, PDC is resampled regardless of the hook.
            return legalizerConfiguration.Pdc.ToSpectrum().ToFrequencies(standardFrequencies).Values;
        }

        private static double[] GetAttachmentCorrection(HipcConfiguration instrumentId, IQueryConstantsModel constantsModel, double[] frequencies)
        {
            return GetConstantOrDefaultZeroVector(constantsModel, "ASTHI.AttachmentCorrection", instrumentId, frequencies);
        }
        #endregion

        #region IQueryConstantsModel Extensions

        /// <summary>
        /// On a failed lookup this returns zeros sized to frequencies. On success the constant is
        /// returned as stored, and its length is not compared with frequencies.
        /// </summary>
        public static double[] GetConstantOrDefaultZeroVector(this IQueryConstantsModel constantsModel, string constantName, HipcConfiguration instrumentId, double[] frequencies)
        {
            if (!constantsModel.TryGetConstant(constantName, instrumentId.ToHearingDeviceConfiguration(), out double[] constantValue))
            {
                return Enumerable.Repeat(0.0, frequencies.Length).ToArray();
            }

            return constantValue;
        }

        #endregion

        #region Extensions
        public static double[] GetResponseForAlternativeAcoustics(this HipcConfiguration instrumentId, ILegalizerConfiguration legalizerConfiguration)
        {
            var standardSpecificationFrequencies = legalizerConfiguration.StandardSpecificationFrequencies;
            var gainMPOInterfaceCenterFrequencies = legalizerConfiguration.GainMPOInterfaceCenterFrequencies;
            var hookCorrection = legalizerConfiguration.HookCorrection;
            var tubingCorrection = GetTubingCorrection(instrumentId, legalizerConfiguration);
            var tec = GetTec(instrumentId, legalizerConfiguration);
            var pdc = GetPdc(legalizerConfiguration);
            var attachmentCorrection = legalizerConfiguration.AttachmentCorrection;

            // Sums hook, tubing, TEC, PDC and attachment corrections per standard frequency. Each
            // input must have at least as many entries as the standard frequencies, or indexing
            // throws. For example, 2 + 0 + 0 + 1 + 0.5 gives 3.5 at that frequency.
            var responseStandardAcousticsCenter = new double[standardSpecificationFrequencies.Length];
            for (int i = 0; i < responseStandardAcousticsCenter.Length; ++i)
            {
                responseStandardAcousticsCenter[i] = hookCorrection[i] + tubingCorrection[i] + tec[i] + pdc[i] + attachmentCorrection[i];
            }

            // The summed response is then resampled onto the gain/MPO interface center
            // frequencies.
            return new Spectrum
            {
                Frequencies = standardSpecificationFrequencies,
                Values = responseStandardAcousticsCenter,
            }.ToFrequencies(gainMPOInterfaceCenterFrequencies).Values;
        }
        #endregion

        #region MicrophoneProgramExclusion

        internal static bool IsMicrophoneProgram(this ProgramSetup program, HipcConfiguration hipcConfiguration, IQueryVariabilityModel queryVariabilityModel)
        {
            var micPathInputGain = queryVariabilityModel.GetVariants(hipcConfiguration.ToHearingDeviceConfiguration(), program.ProgramTemplate, "PTM.MicPathInputGain");
            // Only a single variant whose last dot-separated segment is "Off" counts as a
            // non-microphone program. Zero variants, several variants, or one other value all
            // return true.
            if (micPathInputGain.Length == 1 && micPathInputGain[0].Split('.').Last() == "Off")
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Debugging

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method, including evaluation of their
        /// arguments, from non-DEBUG builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Dump(this double[][] values)
        {
            var sb = new StringBuilder();
            sb.AppendLine("var matrixVar = new[]");
            sb.AppendLine("{");

            for (int i = 0; i < values.Length; i++)
            {
                // Invariant culture keeps '.' as the decimal separator whatever the locale. A row
                // {1.5, 2} becomes "1.5, 2".
                var vals = String.Join("", values[i].Select(p => p.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ").ToArray()).Trim().TrimEnd(',');

                // The last row drops its trailing ", " so the text forms a valid C# array
                // initializer.
                if (i == values.Length-1)
                {
                    sb.AppendLine("    new double[] { %v% }, ".Replace("%v%", vals).TrimEnd(' ').TrimEnd(','));
                }
                else
                {
                    sb.AppendLine("    new double[] { %v% }, ".Replace("%v%", vals));
                }
            }

            sb.AppendLine("};");
        }
        [System.Diagnostics.Conditional("DEBUG")]
        public static void MDump(this double[][] values)
        {
            var sb = new StringBuilder();
            sb.AppendLine("x = [");

            for (int i = 0; i < values.Length; i++)
            {
                // Values are space-separated inside brackets and rows end with ';', forming a
                // bracketed matrix literal.
                var vals = String.Join("", values[i].Select(p => p.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ").ToArray()).Trim().TrimEnd(' ');

                if (i == values.Length-1)
                {
                    sb.AppendLine(" [ %v% ]; ".Replace("%v%", vals).TrimEnd(' ').TrimEnd(','));
                }
                else
                {
                    sb.AppendLine(" [ %v% ]; ".Replace("%v%", vals));                    
                }
            }

            sb.AppendLine("]");
        }
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Dump(this double[] values)
        {
            var vals = String.Join("", values.Select(p => p.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ").ToArray()).Trim().TrimEnd(',');
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void Dump(this Spectrum spectrum)
        {
            var sb = new StringBuilder();
            sb.AppendLine("var spectrumVariable = new Spectrum");
            sb.AppendLine("{");
            // %f% and %v% are placeholders for the comma-joined frequencies and values built
            // below.
            sb.AppendLine("    Frequencies = new double[] { %f% },");
            sb.AppendLine("    Values = new double[] { %v% }");
            sb.AppendLine("};");

            var v = sb.ToString();

            var fs = String.Join("", spectrum.Frequencies.Select(p => p.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ").ToArray()).Trim().TrimEnd(',');

            var vs = String.Join("", spectrum.Values.Select(p => p.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ").ToArray()).Trim().TrimEnd(',');

            v.Replace("%f%", fs).Replace("%v%", vs);
        }
        #endregion

    }
}
