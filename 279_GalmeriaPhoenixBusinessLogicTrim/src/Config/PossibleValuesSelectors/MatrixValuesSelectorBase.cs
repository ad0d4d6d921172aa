/*
 * Turns a matrix set and an instrument configuration into the frequency, crossover, level,
 * knee-point and limit arrays that the matrix selectors expose. Stored values in the set are used
 * where present. Otherwise the helpers read double arrays from the constants model using the set's
 * configuration keys and drop the removed band indexes. For crossovers they then overwrite the
 * last entry with a cutoff chosen by set id and keep only the collapsing indexes. The two injected
 * models are the only state and are read-only after construction.
 */
using System.Linq;

using Galmeria.Phoenix;

using Syrora.MpConfig;

using UsMatrixSet = Galmeria.Phoenix.BusinessLogic.TrimmerEngine.PossibleMatrixSet;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    /// <summary>
    /// Base helper class for possible values selectors of fitting bands matrices. 
    /// </summary>
    internal class MatrixValuesSelectorBase
    {
        protected readonly IQueryVariabilityModel FvmModel;
        protected readonly IQueryConstantsModel ConstantsModel;

        protected MatrixValuesSelectorBase(IQueryVariabilityModel fvmModel, IQueryConstantsModel constantsModel)
        {
            FvmModel = fvmModel;
            ConstantsModel = constantsModel;
        }

        /// <summary>Gets the displayed frequencies for a matrix set.</summary>
        /// <param name="matrixSet">The matrix set.</param>
        /// <param name="hiKey">The hearing instrument Selectors.</param>
        /// <returns>The displayed frequencies</returns>
        protected double[] GetDisplayedFrequencies(UsMatrixSet matrixSet, HipcConfiguration hiKey)
        {
            if (matrixSet.Frequencies == null)
            {
                return null;
            }

            if (matrixSet.Frequencies.HasValues)
            {
                return matrixSet.Frequencies.Values;
            }

            // Model frequencies are read with the Frequencies keys and then lose the removed
            // bands; unlike the crossover path, no collapsing is applied.
            return ReduceBandsIn(GetModelFrequencies(matrixSet, hiKey), matrixSet);
        }

        /// <summary>Gets the displayed crossover frequencies for a matrix set.</summary>
        /// <param name="matrixSet">The matrix set.</param>
        /// <param name="hiKey">The hearing instrument Selectors.</param>
        /// <returns>The displayed crossover frequencies</returns>
        protected double[] GetDisplayedCrossoverFrequencies(UsMatrixSet matrixSet, HipcConfiguration hiKey)
        {
            if (matrixSet.CrossoverFrequencies == null)
            {
                return null;
            }

            if (matrixSet.CrossoverFrequencies.HasValues)
            {
                return matrixSet.CrossoverFrequencies.Values;
            }

            return GetFilteredModelCrossoverFrequencies(hiKey, matrixSet);
        }

        /// <summary>Gets the displayed levels for a matrix set.</summary>
        /// <param name="matrixSet">The matrix set.</param>
        /// <param name="hiKey">The hearing instrument Selectors.</param>
        /// <returns>The displayed levels</returns>
        protected double[] GetDisplayedLevels(UsMatrixSet matrixSet, HipcConfiguration hiKey)
        {
            // Levels are derived from knee points in the constants model, so without that model
            // null is returned instead of throwing.
            if (matrixSet.Levels == null || ConstantsModel is null)
            {
                return null;
            }

            var levels = GetModelLevels(matrixSet, hiKey);

            var numberOfIndexes = matrixSet.Levels.Index.Length;
            var result = new double[numberOfIndexes];

            // Levels.Index picks which averaged knee-point rows to show. With averages 45, 65, 85
            // and Index 0, 2, the result is 45, 85. An index beyond the knee-point count throws
            // IndexOutOfRangeException.
            for (var i = 0; i < numberOfIndexes; i++)
            {
                result[i] = levels[matrixSet.Levels.Index[i]];
            }

            return result;
        }

        protected double[] GetModelFrequencies(UsMatrixSet matrixSet, HipcConfiguration hiKey)
        {
            return GetKeyFromConfiguration(matrixSet.Frequencies.ConfigurationKey, hiKey);
        }

        protected double[] GetFilteredModelCrossoverFrequencies(HipcConfiguration hiKey, UsMatrixSet matrixSet)
        {
            // Bands are removed before the cutoff is written, so the cutoff lands on the last
            // remaining entry, not on the last index of the unreduced array.
            var crossoverFrequencies = ReduceBandsIn(GetModelCrossoverFrequencies(matrixSet, hiKey), matrixSet);
            // Overwrite the cutoff
            crossoverFrequencies[^1] = GetCutoffFrequency(matrixSet.Id);
            // Example: reduced crossovers a, b, c, d become a, b, c, cutoff. With
            // BandCollapsingIndexes 0 and 2 the result is a, c, cutoff. The collapsed array is
            // always one entry longer than the index list, because the last entry is appended.
            if (matrixSet.NeedsCollapsing)
            {
                var collapsingIndexes = matrixSet.BandCollapsingIndexes;
                var length = collapsingIndexes.Length;
                var collapsedFrequencies = new double[length + 1];
                for (var i = 0; i < length; i++)
                {
                    collapsedFrequencies[i] = crossoverFrequencies[collapsingIndexes[i]];
                }

                collapsedFrequencies[length] = crossoverFrequencies[^1]; // Include highest frequency
                crossoverFrequencies = collapsedFrequencies;
            }

            return crossoverFrequencies;
        }

        protected double[][] GetModelKneePoints(UsMatrixSet matrixSet, HipcConfiguration hiKey)
        {
            return ConstantsModel.GetFirstExistingConstant<double[][]>(hiKey, matrixSet.Levels.ConfigurationKey);
        }

        protected static double[][] Clone(double[][] source)
        {
            // Makes a deep copy of a jagged array. Each row goes through the single-array
            // overload, so neither the outer array nor any row is shared with the source. A null
            // source, or a null row, stays null.
            return source?.Select(Clone).ToArray();
        }

        protected static double[] Clone(double[] source)
        {
            return source?.Clone() as double[];
        }

        private double GetCutoffFrequency(string bands)
        {
            // The string match is exact and case-sensitive. Any set id not listed here throws
            // InvalidOperationException naming that id, whenever crossover frequencies are derived
            // from the model.
            var cutoffFrequency = bands switch
                                  {
                                      "FVM.FittingBands.Bands16" => 10000,
                                      "FVM.FittingBands.Bands14" => 7500,
                                      "FVM.FittingBands.Bands12" => 7500,
                                      "FVM.FittingBands.Bands10" => 7500,
                                      "FVM.FittingBands.Bands8"  => 7500,
                                      "FVM.FittingBands.Bands24base24"  => 10000,
                                      "FVM.FittingBands.Bands14base24"  => 7500,
                                      "FVM.FittingBands.Bands22base24"  => 7500,
                                      "FVM.FittingBands.Bands12base24"  => 7500,
                                      "FVM.FittingBands.Bands20base24"  => 7500,
                                      "FVM.FittingBands.Bands10base24"  => 7500,
                                      "FVM.FittingBands.Bands18base24"  => 7500,
                                      "FVM.FittingBands.Bands16base24"  => 7500,
                                      _                       => throw new System.InvalidOperationException("Unrecognized FittingBands variant: " + bands)
                                  };
            return cutoffFrequency;
        }

        private double[] GetModelCrossoverFrequencies(UsMatrixSet matrixSet, HipcConfiguration hiKey)
        {
            return GetKeyFromConfiguration(matrixSet.CrossoverFrequencies.ConfigurationKey, hiKey);
        }

        private double[] GetKeyFromConfiguration(string[] keys, HipcConfiguration hiKey)
        {
            // A null key list and a null entry are both rejected before the model is queried.
            // Empty strings pass this check; DefaultValuesSelector filters them out before calling
            // in.
            if (keys == null || keys.Any(x => x == null))
            {
                throw new System.InvalidOperationException("Invalid key to look at");
            }

            if (hiKey is null)
            {
                throw new System.InvalidOperationException("Invalid HipcConfiguration");
            }

            return ConstantsModel.GetFirstExistingConstant<double[]>(hiKey, keys);
        }

        private double[] GetModelLevels(UsMatrixSet matrixSet, HipcConfiguration hiKey)
        {
            var modelKneePoints = GetModelKneePoints(matrixSet, hiKey);
            var length = modelKneePoints.Length;

            var levels = new double[length];

            for (var i = 0; i < length; i++)
            {
                // Each level is the mean of one knee-point row; for example, a row 40, 50 gives
                // 45. An empty row makes Average throw InvalidOperationException.
                levels[i] = modelKneePoints[i].Average();
            }

            return levels;
        }

        private static double[] ReduceBandsIn(double[] frequencies, UsMatrixSet matrixSet)
        {
            // When no bands are removed, the input array itself is returned, not a copy.
            if (!matrixSet.HasReducedNumberOfBands)
            {
                return frequencies;
            }

            var delBands = matrixSet.RemovedBandIndexes;

            // Example: five frequencies f0 to f4 with removed indexes 1 and 3 give three entries,
            // f0, f2, f4. The result length assumes every removed index is distinct and within
            // range.
            var frequenciesReducedByRemovedBands = new double[frequencies.Length - delBands.Length];

            var y = 0;
            for (var x = 0; x < frequencies.Length; x++)
            {
                if (delBands.Contains(x))
                {
                    continue;
                }

                frequenciesReducedByRemovedBands[y] = frequencies[x];
                y++;
            }

            return frequenciesReducedByRemovedBands;
        }
    }
}
