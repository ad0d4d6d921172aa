/*
 * Extends the fitting-bands matrix selector for tinnitus shaping level by replacing its limits
 * with computed ones. It works out how many model frequency bands make up each final band, after
 * removal and collapsing. It then sums the band powers at a fixed base level, so wider bands get
 * higher limits.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleMatrixValuesSelector), IsSingleton = true)]
    internal class TinnitusShapingLevelMatrixValuesSelector : FittingBandsMatrixValuesSelector, IPossibleMatrixValuesSelector
    {
        /// <summary>
        /// Base levels per single model band, applied on the same 10·log10 scale that GetLimits
        /// uses.
        /// </summary>
        private const int MaxBaseLimit = 120;
        private const int MinBaseLimit = -20;

        [ImportingConstructor]
        public TinnitusShapingLevelMatrixValuesSelector(IQueryVariabilityModel fvmModel, IQueryConstantsModel constantsModel) 
            : base(fvmModel, constantsModel)
        {
        }

        public override string Name => "TinnitusShapingLevelMatrixValuesSelector";

        /// <summary>
        /// Limits are computed eagerly here; the Lazy wrappers only defer cloning, so each result
        /// object hands out its own copy.
        /// </summary>
        public override IMatrixTrimmerPossibleValues GetValues(MatrixTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            var possibleValues = (MatrixTrimmerPossibleValues)base.GetValues(config, arguments);
            var maxLimit = GetLimits(possibleValues, MaxBaseLimit);
            var minLimit = GetLimits(possibleValues, MinBaseLimit);
            possibleValues.maxLimit = new Lazy<double[][]>(() => Clone(maxLimit));
            possibleValues.minLimit = new Lazy<double[][]>(() => Clone(minLimit));
            return possibleValues;
        }

        /// <summary>
        /// For a band made of n model bands this is base + 10·log10(n), rounded. Example: base 120
        /// and n = 2 give 10·log10(2·10^12) ≈ 123.01, so 123. Base -20 and n = 3 give ≈ -15.23, so
        /// -15. Away-from-zero rounding only matters at exact .5 values.
        /// </summary>
        private static double[][] GetLimits(IMatrixTrimmerPossibleValues possibleValues, double baseValue)
        {
            var counts = GetInternalBandCounts(possibleValues);
            var limits = new double[counts.Length];
            for (int i = 0; i < counts.Length; i++)
            {
                var expSum = 0d;
                for (int j = 0; j < counts[i]; j++)
                {
                    expSum += Math.Pow(10, 0.1 * baseValue);
                }
                limits[i] = Math.Round(10 * Math.Log10(expSum), MidpointRounding.AwayFromZero);
            }
            // Limits form one row with a column per final band.
            return new[] { limits };
        }

        /// <summary>
        /// Starts with a count of 1 per model frequency.
        /// </summary>
        private static int[] GetInternalBandCounts(IMatrixTrimmerPossibleValues possibleValues)
        {
            var counts = Enumerable.Repeat(1, possibleValues.ModelFrequencies.Length).ToArray();
            // A removed index does not advance the target, so its band adds to the previous kept
            // band. Example: five bands with index 2 removed give [1,2,1,1].
            if (possibleValues.HasReducedNumberOfBands)
            {
                var newCounts = new int[counts.Length - possibleValues.RemovedBandIndexes.Length];
                var newCountIndex = -1;
                for (int i = 0; i < counts.Length; i++)
                {
                    if (!possibleValues.RemovedBandIndexes.Contains(i))
                    {
                        newCountIndex++;
                    }
                    newCounts[newCountIndex] += counts[i];
                }
                counts = newCounts;
            }
            // Each index listed in BandCollapsingIndexes starts a new group, and the unlisted
            // bands after it join that group. Example: counts [1,2,1,1] with indexes {0,2} give
            // [3,2].
            if (possibleValues.NeedsCollapsing)
            {
                var newCounts = new int[possibleValues.BandCollapsingIndexes.Length];
                var newCountIndex = -1;
                for (int i = 0; i < counts.Length; i++)
                {
                    if (possibleValues.BandCollapsingIndexes.Contains(i))
                    {
                        newCountIndex++;
                    }
                    newCounts[newCountIndex] += counts[i];
                }
                counts = newCounts;
            }
            return counts;
        }
    }
}
