/*
 * Turns a generation version and a noise-suppression control string from model data into a
 * NoiseSuppressionVariant. The public extension forwards to a dispatcher that picks one of three
 * switch tables by version: 7.0 and above, 5.0 and above, or below 5.0 including a null version.
 * Each table throws ArgumentException for a control string it does not list.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class NoiseSuppressionVariantExtensions
    {
        public static NoiseSuppressionVariant GetSupportedNoiseSuppressionVariantFromModelData(this Version generationVersion, string noiseSuppressionControl)
        {
            return GetSupportedNoiseSuppressionVariant(generationVersion, noiseSuppressionControl);
        }

        /// <summary>
        /// The 7.0 test must run before the 5.0 test, because any version at 7.0 or above also
        /// passes the 5.0 test. For example, 7.1 uses the Gen7 table, 6.2 the newer table and 4.9
        /// the old one.
        /// </summary>
        private static NoiseSuppressionVariant GetSupportedNoiseSuppressionVariant(Version generationVersion, string noiseSuppressionControl)
        {
            if (IsGen7OrHigher(generationVersion))
            {
                return GetGen7VariantMapping(noiseSuppressionControl);
            }

            if (IsGen5OrHigher(generationVersion))
            {
                return GetNewVariantMapping(noiseSuppressionControl);
            }

            return GetOldVariantMapping(noiseSuppressionControl);
        }

        /// <summary>
        /// Version compares component by component, so 5.0.1 also counts as 5.0 or higher. A null
        /// version fails the test and ends in the old mapping.
        /// </summary>
        private static bool IsGen5OrHigher(Version generation)
        {
            return generation != null && generation >= new Version(5, 0);
        }

        private static bool IsGen7OrHigher(Version generation)
        {
            return generation != null && generation >= new Version(7, 0);
        }

        /// <summary>
        /// Only this table accepts null, mapping it to Advanced. It has no Medium case, so Medium
        /// below 5.0 throws.
        /// </summary>
        private static NoiseSuppressionVariant GetOldVariantMapping(string noiseSuppressionControlVariant)
        {
            switch (noiseSuppressionControlVariant)
            {
                case "FVM.NoiseSuppressionControl.Basic":
                    return NoiseSuppressionVariant.Basic;
                case "FVM.NoiseSuppressionControl.Advanced":
                case null:
                    return NoiseSuppressionVariant.Advanced;
                default:
                    throw new ArgumentException("Unexpected variant for old-gen mapping: " + noiseSuppressionControlVariant);
            }
        }

        /// <summary>
        /// Differs from the Gen7 table only for Advanced, which maps to AdvancedNext here. Null is
        /// not matched here and throws.
        /// </summary>
        private static NoiseSuppressionVariant GetNewVariantMapping(string noiseSuppressionControlVariant)
        {
            switch (noiseSuppressionControlVariant)
            {
                case "FVM.NoiseSuppressionControl.Basic":
                    return NoiseSuppressionVariant.BasicNext;
                case "FVM.NoiseSuppressionControl.Advanced":
                    return NoiseSuppressionVariant.AdvancedNext;
                case "FVM.NoiseSuppressionControl.Medium":
                    return NoiseSuppressionVariant.Medium;
                default:
                    throw new ArgumentException("Unexpected variant for gen 5.0+ mapping: " + noiseSuppressionControlVariant);
            }
        }

        private static NoiseSuppressionVariant GetGen7VariantMapping(string noiseSuppressionControlVariant)
        {
            switch (noiseSuppressionControlVariant)
            {
                case "FVM.NoiseSuppressionControl.Basic":
                    return NoiseSuppressionVariant.BasicNext;
                case "FVM.NoiseSuppressionControl.Advanced":
                    return NoiseSuppressionVariant.AdvancedGen7;
                case "FVM.NoiseSuppressionControl.Medium":
                    return NoiseSuppressionVariant.Medium;
                default:
                    throw new ArgumentException("Unexpected variant for gen 5.0+ mapping: " + noiseSuppressionControlVariant);
            }
        }
    }
}
