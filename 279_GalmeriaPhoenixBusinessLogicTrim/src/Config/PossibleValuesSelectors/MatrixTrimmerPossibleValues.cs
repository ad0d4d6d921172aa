/*
 * Holds the possible values of a matrix trimmer as public Lazy fields filled in by the selectors,
 * with read-only properties that force each Lazy when first read. A field the selector leaves null
 * reads as an empty array, but a Lazy whose factory returns null reads as null, so callers must
 * handle both an empty result and a null one.
 */
using System;

// using Galmeria.Phoenix.BusinessLogic.TrimmerEngineInterface;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    internal class MatrixTrimmerPossibleValues : IMatrixTrimmerPossibleValues
    {
        /// <summary>
        /// Each factory runs at most once, on the first read of its property. Lazy's default
        /// thread-safety mode also caches any exception the factory throws.
        /// </summary>
        public Lazy<double[]> crossoverFrequencies;
        public Lazy<double[]> frequencies;

        public Lazy<double[]> levels;
        public Lazy<double[][]> maxLimit;
        public Lazy<double[][]> minLimit;
        public Lazy<double[]> modelFrequencies;
        public Lazy<double[]> filteredModelCrossoverFrequencies;
        public Lazy<double[][]> kneePoints;

        public double[][] Kneepoints
        {
            get
            {
                if (kneePoints == null)
                {
                    return Array.Empty<double[]>();
                }

                return kneePoints.Value;
            }
        }

        /// <summary>
        /// DefaultValuesSelector never assigns filteredModelCrossoverFrequencies, so on its results
        /// this property always returns an empty array.
        /// </summary>
        public double[] FilteredModelCrossoverFrequencies
        {
            get
            {
                if (filteredModelCrossoverFrequencies == null)
                {
                    return Array.Empty<double>();
                }

                return filteredModelCrossoverFrequencies.Value;
            }
        }

        public double[] ModelFrequencies
        {
            get
            {
                if (modelFrequencies == null)
                {
                    return Array.Empty<double>();
                }

                return modelFrequencies.Value;
            }
        }

        public int[] BandCollapsingIndexes { get; set; }

        public double[] CrossoverFrequencies
        {
            get
            {
                if (crossoverFrequencies == null)
                {
                    return Array.Empty<double>();
                }

                return crossoverFrequencies.Value;
            }
        }

        public double[] Frequencies
        {
            get
            {
                if (frequencies == null)
                {
                    return Array.Empty<double>();
                }

                return frequencies.Value;
            }
        }

        public double[] Levels
        {
            get
            {
                if (levels == null)
                {
                    return Array.Empty<double>();
                }

                return levels.Value;
            }
        }

        /// <summary>
        /// True only when RemovedBandIndexes is non-null and has at least one entry; a null array
        /// counts as no reduction.
        /// </summary>
        public bool HasReducedNumberOfBands => RemovedBandIndexes is { Length: > 0 };

        public double[][] MaxLimit
        {
            get
            {
                if (maxLimit == null)
                {
                    return Array.Empty<double[]>();
                }

                return maxLimit.Value;
            }
        }

        public double MinDelta { get; set; }

        public double[][] MinLimit
        {
            get
            {
                if (minLimit == null)
                {
                    return Array.Empty<double[]>();
                }

                return minLimit.Value;
            }
        }

        /// <summary>
        /// Works the same way for collapsing: a null or empty BandCollapsingIndexes means no
        /// collapsing is needed.
        /// </summary>
        public bool NeedsCollapsing => BandCollapsingIndexes is { Length: > 0 };

        public int[] RemovedBandIndexes { get; set; }
    }
}
