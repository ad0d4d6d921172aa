using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Defines extension methods for the <see type="HardwarePlatformRelations"/> type
    /// </summary>
    public static class HardwarePlatformRelationsExtensions
    {
        /// <summary>
        /// Gets a collection of <see type="HipcVariation"/>s, that can not be changed on the instrument when in preselection.
        /// </summary>
        public static IEnumerable<HipcVariation> FixedCapabilities(this HardwarePlatformRelations hardwarePlatform)
        {
            // Returns null rather than an empty sequence, so callers must null-check before
            // enumerating.
            if (hardwarePlatform == null) return null;

            // A variation with exactly one variant counts as fixed. The query is deferred and is
            // evaluated each time the result is enumerated.
            return hardwarePlatform.AvailableVariations.Where(v => v.AvailableVariants.Length == 1);
        }

        /// <summary>
        /// Gets a collection of optional <see type="HipcVariation"/>s.
        /// </summary>
        public static IEnumerable<HipcVariation> OptionalCapabilities(this HardwarePlatformRelations hardwarePlatform)
        {
            if (hardwarePlatform == null) return null;

            // Two or more variants make a variation optional; variations with zero variants end up
            // in neither this list nor the fixed one.
            return hardwarePlatform.AvailableVariations.Where(v => v.AvailableVariants.Length > 1);
        }

        /// <summary>
        /// Returns the instruments battery size, if available from the <see type="HardwarePlatformRelations"/>
        /// </summary>
        public static string BatterySize(this HardwarePlatformRelations hardwarePlatform)
        {
            if (hardwarePlatform == null)
                throw new ArgumentNullException(nameof(hardwarePlatform));
            // Null when the platform has no battery size variation. Only the first variant is
            // returned, so a platform listing several sizes reports just one.
            return hardwarePlatform.AvailableVariations.FirstOrDefault(v => v.Variation == "HIPC.BatterySize")?.AvailableVariants[0];
        }

        /// <summary>
        /// Returns the instruments fitting level list, if available from the <see type="HardwarePlatformRelations"/>
        /// </summary>
        public static string[] FittingLevels(this HardwarePlatformRelations hardwarePlatform)
        {
            if (hardwarePlatform == null)
                throw new ArgumentNullException(nameof(hardwarePlatform));
            // Null, not an empty array, when the platform has no fitting level variation.
            return hardwarePlatform.AvailableVariations.FirstOrDefault(v => v.Variation == "HIPC.FittingLevel")?.AvailableVariants;
        }

        public static Version GetGeneration(this InstrumentKey instrumentKey)
        {
            // Expects a dotted string such as "7.0" or "7.1.2"; a single number such as "7" fails
            // to parse and leads to the exception below.
            if (Version.TryParse(instrumentKey.InstrumentGeneration, out Version version))
                return version;
            throw new ArgumentException($"The given generation could not be converted to a Version.");
        }

        public static bool IsGenerationOrLater(this InstrumentKey instrument, Version compareToVersion)
        {
            // Version comparison is numeric per component, so "10.0" counts as later than "7.0",
            // which a string comparison would get wrong.
            return instrument.GetGeneration() >= compareToVersion;
        }

    }
}
