/*
 * Shared helpers for matrix trimmer transformations. CreatePrototype builds a MatrixTrimmer from a
 * definition's matrix config. TransformGainToReducedNumberOfBands shrinks a model gain curve to
 * the display band set in two steps: it first merges removed bands into the kept band before them,
 * then collapses the kept bands into groups. GetDisplayToModelBandIndexMapping builds the matching
 * model-band to display-band map, and GetInfluencedModelBandIndices inverts one entry of it. The
 * rest are stateless array, rounding and comparison utilities. The only instance state is the
 * variability model and the lazily resolved legalizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal class MatrixTrimmerTransformationBase
    {
        /// <summary>
        /// Used only to read the "FVM.FittingBands" variant for a definition's hearing instrument
        /// key.
        /// </summary>
        private readonly IQueryVariabilityModel fvmModel;

        [ImportingConstructor]
        public MatrixTrimmerTransformationBase(IQueryVariabilityModel fvmModel, [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer)
        {
            this.fvmModel = fvmModel;
            Legalizer = legalizer;
        }

        protected Lazy<ILegalizerEngine> Legalizer { get; set; }

        /// <summary>
        /// The limit matrices are cloned so edits to the trimmer do not reach the config, while
        /// Levels, Frequencies and CrossoverFrequencies are assigned directly as the config's own
        /// arrays. FittingBandContext keeps only the last dot-separated segment of the variant, so
        /// "A.B.C" becomes "C".
        /// </summary>
        protected MatrixTrimmer CreatePrototype(TrimmerDefinition trimmerDefinition)
        {
            var config = trimmerDefinition.MatrixConfig;
            var fittingBand = fvmModel.GetVariant(trimmerDefinition.HiKey.ToHearingDeviceConfiguration(), "FVM.FittingBands").Split('.').Last();
            return new MatrixTrimmer
                       {
                           IsReadOnly = trimmerDefinition.Trimmer.IsReadOnly,
                           MaxLimit = Clone(config.MaxLimit),
                           MinLimit = Clone(config.MinLimit),
                           MinDelta = config.MinDelta,
                           Levels = config.Levels,
                           Frequencies = config.Frequencies,
                           CrossoverFrequencies = config.CrossoverFrequencies,
                           FittingBandContext = fittingBand
                       };
        }

        protected static double[][] Clone(double[][] source)
        {
            // A null matrix gives null, and each row is cloned through the one-dimensional
            // overload, so the copy shares no rows with the source.
            return source?.Select(Clone).ToArray();
        }

        protected static double[] Clone(double[] source)
        {
            // Array.Clone is shallow, but with double elements that gives a fully independent
            // copy.
            return source?.Clone() as double[];
        }

        protected static double[][] BoxAsMatrix(double val)
        {
            return new[] { new[] { val } };
        }

        /// <summary>
        /// Each level's kneepoints are averaged into one value, so a row {40, 50, 60} gives 50. An
        /// empty row makes LINQ Average throw InvalidOperationException.
        /// </summary>
        protected static double[] GetModelLevels(TrimmerDefinition trimmerDefinition)
        {
            var allModelKnees = trimmerDefinition.MatrixConfig.Kneepoints;
            var numberLevels = allModelKnees.Length;
            var averageKneepoints = new double[numberLevels];
            for (var levelIdx = 0; levelIdx < numberLevels; levelIdx++)
            {
                averageKneepoints[levelIdx] = allModelKnees[levelIdx].Average();
            }

            return averageKneepoints;
        }

        protected static Spectrum TransformGainToReducedNumberOfBands(Spectrum gainCurve, TrimmerDefinition trimmerDefinition)
        {
            // Wraps one curve as a single-level array and unwraps the single result.
            return TransformGainToReducedNumberOfBands(new[] { gainCurve }, trimmerDefinition)[0];
        }

        protected static Spectrum[] TransformGainToReducedNumberOfBands(Spectrum[] gainCurve, TrimmerDefinition trimmerDefinition)
        {
            // Walks the old bins in order. A bin the predicate preserves opens a new output bin
            // with its frequency, and every bin, preserved or not, adds its value to the current
            // output bin. The sums are then averaged. In removal mode with indices {2} and values
            // 10,20,30,40,50, bin 2 merges into bin 1, giving 10,25,40,50. In collapsing mode with
            // indices {0,2} and values 10,20,30,40, the result is 15,35 at the frequencies of bins
            // 0 and 2.
            Spectrum[] RemoveBands(
                Spectrum[] oldGainCurve,
                int inputLevels,
                int[] indicesToRemove,
                int numOfResultingBands,
                Func<int[], int, bool> shouldPreserveFrequencyBin)
            {
                var resultingGainCurve = new Spectrum[inputLevels];
                for (var levelIdx = 0; levelIdx < inputLevels; levelIdx++)
                {
                    resultingGainCurve[levelIdx] = new Spectrum
                                                       {
                                                           Frequencies = new double[numOfResultingBands],
                                                           Values = new double[numOfResultingBands]
                                                       };
                    // Starts at -1 so the first preserved bin becomes output 0. Old bin 0 must
                    // therefore be preserved, or the first value is written at index -1.
                    var index = -1;
                    var countCombinedInBin = new int[numOfResultingBands];
                    for (var oldFreqIdx = 0; oldFreqIdx < oldGainCurve[levelIdx].Frequencies.Length; oldFreqIdx++)
                    {
                        if (shouldPreserveFrequencyBin(indicesToRemove, oldFreqIdx))
                        {
                            index++;
                            resultingGainCurve[levelIdx].Frequencies[index] = oldGainCurve[levelIdx].Frequencies[oldFreqIdx];
                        }

                        resultingGainCurve[levelIdx].Values[index] += oldGainCurve[levelIdx].Values[oldFreqIdx];
                        countCombinedInBin[index]++;
                    }

                    for (int j = 0; j < resultingGainCurve[levelIdx].Values.Length; j++)
                    {
                        // Turns each summed bin into the mean of the old bins merged into it.
                        resultingGainCurve[levelIdx].Values[j] = resultingGainCurve[levelIdx].Values[j] / countCombinedInBin[j];
                    }
                }

                return resultingGainCurve;
            }


            var cfg = trimmerDefinition.MatrixConfig;
            var numOfLevels = gainCurve.Length;
            Spectrum[] result = null;
            if (cfg.HasReducedNumberOfBands)
            {
                // Assumes the removed indices are distinct and inside the curve, otherwise the
                // output arrays are sized wrongly.
                var finalNumOfBands = gainCurve[0].Frequencies.Length - cfg.RemovedBandIndexes.Length;
                result = RemoveBands(gainCurve, numOfLevels, cfg.RemovedBandIndexes, finalNumOfBands, (indices, idx) => !indices.Contains(idx));
            }

            if (cfg.NeedsCollapsing)
            {
                // Collapsing works on the already reduced curve when both steps apply, so
                // BandCollapsingIndexes refer to post-removal positions.
                result = result ?? gainCurve;
                var finalNumOfBands = cfg.BandCollapsingIndexes.Length;
                result = RemoveBands(result, numOfLevels, cfg.BandCollapsingIndexes, finalNumOfBands, (indices, idx) => indices.Contains(idx));
            }

            // When neither step applies, each level's Copy is returned instead of the caller's
            // array, so callers get new spectra on every path.
            return result ?? gainCurve.Select(level => level.Copy()).ToArray();
        }

        /// <summary>
        /// The result is indexed by model band and holds the display band it feeds, using the same
        /// merging rules as TransformGainToReducedNumberOfBands. With no reduction and no
        /// collapsing it is the identity over the bands left after removal.
        /// </summary>
        protected static int[] GetDisplayToModelBandIndexMapping(TrimmerDefinition trimmerDefinition)
        {
            var cfg = trimmerDefinition.MatrixConfig;
            var modelFreqs = trimmerDefinition.MatrixConfig.ModelFrequencies;
            var lengthWithoutReducedBands = modelFreqs.Length - (cfg.RemovedBandIndexes?.Length ?? 0);
            var mapping = new int[lengthWithoutReducedBands];

            for (var i = 0; i < lengthWithoutReducedBands; i++)
            {
                mapping[i] = i;
            }

            if (!cfg.HasReducedNumberOfBands && !cfg.NeedsCollapsing)
            {
                return mapping;
            }

            if (cfg.NeedsCollapsing)
            {
                // Collapsing indexes must be ascending and start at 0, or the leading bands get
                // display band -1. For 5 bands and indexes {0,2,3}, the mapping becomes
                // {0,0,1,2,2}.
                var lastCollapsedIndex = cfg.BandCollapsingIndexes.Length - 1;
                var collapsedDisplayBand = -1;
                for (var modelBand = 0; modelBand < lengthWithoutReducedBands; modelBand++)
                {
                    if (collapsedDisplayBand < lastCollapsedIndex && cfg.BandCollapsingIndexes[collapsedDisplayBand + 1] == modelBand)
                    {
                        collapsedDisplayBand++;
                    }

                    mapping[modelBand] = collapsedDisplayBand;
                }
            }

            if (!cfg.HasReducedNumberOfBands)
            {
                return mapping;
            }

            // Expands the intermediate map back to full model length. A removed band keeps the
            // intermediate index of the kept band before it. With 6 bands, removed {4} and the
            // intermediate map above, the result is {0,0,1,2,2,2}.
            var intermediateDisplayMapping = mapping;
            var lengthWithReducedBands = modelFreqs.Length;
            mapping = new int[lengthWithReducedBands];
            var intermediateDisplayIdx = -1;
            for (var modelBand = 0; modelBand < lengthWithReducedBands; modelBand++)
            {
                if (!cfg.RemovedBandIndexes.Contains(modelBand))
                {
                    intermediateDisplayIdx++;
                }

                mapping[modelBand] = intermediateDisplayMapping[intermediateDisplayIdx];
            }

            return mapping;
        }

        /// <summary>
        /// Collects every model band whose mapped display band equals the given index, in ascending
        /// order. With mapping {0,0,1,2,2,2}, display band 2 gives {3,4,5}, and an unmapped index
        /// gives an empty array.
        /// </summary>
        protected static int[] GetInfluencedModelBandIndices(int displayFreqIdx, int[] displayToProdRegsBandMapping)
        {
            var rcsModelBandIndices = new List<int>();
            for (var modelBandIdx = 0; modelBandIdx < displayToProdRegsBandMapping.Length; modelBandIdx++)
            {
                if (displayToProdRegsBandMapping[modelBandIdx] == displayFreqIdx)
                {
                    rcsModelBandIndices.Add(modelBandIdx);
                }
            }

            return rcsModelBandIndices.ToArray();
        }

        /// <summary>
        /// Every spectrum gets its own zeroed Values array, but all of them share the single
        /// initFrequencies instance.
        /// </summary>
        protected static Spectrum[] InitializeSpectrumArray(int numberOfSpectrums, double[] initFrequencies)
        {
            if (numberOfSpectrums < 1)
            {
                throw new InvalidOperationException("To create and initialize an array of spectrums with size less than 1 doesn't make sense here.");
            }

            if (initFrequencies == null)
            {
                throw new ArgumentNullException(nameof(initFrequencies));
            }

            if (initFrequencies.Length < 1)
            {
                throw new InvalidOperationException("No frequency information to initialize the spectrum provided.");
            }

            var initialArray = new Spectrum[numberOfSpectrums];

            for (var spectrumIdx = 0; spectrumIdx < numberOfSpectrums; spectrumIdx++)
            {
                initialArray[spectrumIdx] = new Spectrum
                                                {
                                                    Values = new double[initFrequencies.Length],
                                                    Frequencies = initFrequencies
                                                };
            }

            return initialArray;
        }

        protected static double Clip(double value, double min, double max)
        {
            // Math.Min is applied last, so if min exceeds max the result is max.
            return Math.Min(Math.Max(value, min), max);
        }

        protected static double Round(double value, double precision)
        {
            // A precision below 0.01 in magnitude, including 0, turns rounding off and returns the
            // value unchanged. Otherwise Round(7.26, 0.5) gives 14.52, which rounds to 15 and then
            // becomes 7.5.
            precision = Math.Abs(precision);
            if (precision < 0.01)
            {
                return value;
            }

            // A value whose multiple of the precision is within 1e-7 of an exact .5 is nudged up before rounding, so halves round up
            // instead of to even. For example, 2.5 at precision 1 becomes 3, not 2.
            if (Math.Abs(Math.Abs(Math.Round(value / precision) - value / precision) - 0.5) < 1e-7)
            {
                value += 1e-6;
            }
           
            return Math.Round(value / precision) * precision;
        }

        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise lengths must match and each row is
        /// compared with the tolerant one-dimensional overload.
        /// </summary>
        protected static bool AreEqual(double[][] val1, double[][] val2)
        {
            if (val1 == null && val2 == null)
            {
                return true;
            }

            if (val1 == null || val2 == null)
            {
                return false;
            }

            if (val1.Length != val2.Length)
            {
                return false;
            }

            for (var i = 0; i < val1.Length; i++)
            {
                if (!AreEqual(val1[i], val2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same null and length rules as the matrix overload; elements are compared through the
        /// shared DoubleComparer rather than with ==.
        /// </summary>
        protected static bool AreEqual(double[] val1, double[] val2)
        {
            if (val1 == null && val2 == null)
            {
                return true;
            }

            if (val1 == null || val2 == null)
            {
                return false;
            }

            if (val1.Length != val2.Length)
            {
                return false;
            }

            for (var i = 0; i < val1.Length; i++)
            {
                if (!DoubleComparer.Equals(val1[i], val2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        protected static readonly DoubleComparer DoubleComparer = new DoubleComparer(5);
        /// <summary>
        /// Returns the full variant string, unlike CreatePrototype, which keeps only its last
        /// segment.
        /// </summary>
        protected string GetFvmFittingBands(TrimmerDefinition trimmerDefinition)
        {
            return fvmModel.GetVariant(trimmerDefinition.HiKey.ToHearingDeviceConfiguration(), "FVM.FittingBands");
        }
    }
}
