/*
 * Enumerates every index combination of a multi-dimensional array in row-major order, and converts
 * an index combination into a flat row-major position.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Collections.Generic;

    internal static class IndexesCalculator
    {
        /// <summary>
        /// Start with level 0 and an array as long as dimensions. For dimensions [2,3] this yields
        /// (0,0)→0, (0,1)→1, … (1,2)→5. The one indexes array is written in place as enumeration
        /// goes on, so each yielded Indexes shares it.
        /// </summary>
        internal static IEnumerable<Indexes> GetIndexes(int level, int[] indexes, int[] dimensions)
        {
            if (level == dimensions.Length)
            {
                yield return new Indexes(indexes, dimensions);
                yield break;
            }
            var localLevel = level + 1;
            for (var i = 0; i < dimensions[level]; i++)
            {
                indexes[level] = i;
                foreach (var innerIndexes in GetIndexes(localLevel, indexes, dimensions))
                {
                    yield return innerIndexes;
                }
            }
        }

        internal static int CalculateIndex(int[] indexes, int[] dimensions)
        {
            // Lets a single zero index stand for a scalar with no dimensions.
            if (indexes.Length > 0 && indexes[0] == 0 && dimensions.Length == 0) return 0;
            if (indexes.Length > dimensions.Length)
            {
                throw new InvalidOperationException($"Number of indexes: {indexes.Length} must not be larger than number of dimensions: {dimensions.Length}.");
            }
            var flattenIndex = 0;
            // For indexes [1,2] with dimensions [2,3], the result is 1·3 + 2·1 = 5. With fewer
            // indexes than dimensions, only the leading ones are used, so [1] gives 1·3 = 3.
            for (var i = (indexes.Length - 1); i >= 0; i--)
            {
                flattenIndex += indexes[i] * GetDimensionalFactor(i, dimensions);
            }

            return flattenIndex;
        }

        /// <summary>
        /// Returns the product of all dimensions after position i. For dimensions [2,3,4], i = 0
        /// gives 12, i = 1 gives 4, and the last position gives 1.
        /// </summary>
        private static int GetDimensionalFactor(int i, int[] dimensions)
        {
            var dimensionalFactor = 1;
            for (var j = dimensions.Length - 1; j > i; j--)
            {
                dimensionalFactor *= dimensions[j];
            }

            return dimensionalFactor;
        }
    }
}
