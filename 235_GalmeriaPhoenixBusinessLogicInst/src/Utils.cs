// Own code: the instrument-selection helpers the manager's files call that no part holds, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Capabilities, filters and orderings of the instrument selection. A capability is a value of one of the
    /// hardware feature properties (HIPC.Telecoil.Yes, HIPC.PushButton.Single, ...) that says the feature is there.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// These are the property names whose values count as capabilities. The same list filters
        /// both the string properties of a configuration and the variations of an instruments tree.
        /// </summary>
        private static readonly string[] CapabilityProperties =
        {
            "HIPC.PushButton", "HIPC.ControlWheel", "HIPC.Telecoil", "HIPC.PhoneCoil", "HIPC.WirelessRF", "HIPC.NearlinkRadio",
            "HIPC.MagnetDetector", "HIPC.RemovableSpeaker", "HIPC.DAIFMConnector", "HIPC.MotionSensor", "HIPC.AccelerationDetection", "HIPC.LED"
        };

        /// <summary>
        /// Matching is exact and case-sensitive, because the default string comparer is used.
        /// </summary>
        private static bool IsCapabilityProperty(string propertyName) => CapabilityProperties.Contains(propertyName);

        /// <summary>
        /// A value is present unless it is null, empty, or ends in ".No" or ".None". For example,
        /// "HIPC.Telecoil.Yes" counts and "HIPC.Telecoil.No" does not.
        /// </summary>
        private static bool IsPresent(string value) =>
            !string.IsNullOrEmpty(value) && !value.EndsWith(".No", StringComparison.Ordinal) && !value.EndsWith(".None", StringComparison.Ordinal);

        /// <summary>
        /// Returns the present values of the capability string properties, in property order. A
        /// null configuration or property list gives an empty array, and duplicates are not removed
        /// here.
        /// </summary>
        public static string[] GetCapabilitiesForFeatureSelection(this HipcConfiguration instrumentId) =>
            instrumentId?.Properties == null
                ? Array.Empty<string>()
                : instrumentId.Properties.OfType<StringProperty>()
                    .Where(property => IsCapabilityProperty(property.Name) && IsPresent(property.Value))
                    .Select(property => property.Value).ToArray();

        /// <summary>
        /// Keeps the variations named after a capability property, flattens their available
        /// variants and keeps the present ones without duplicates. A null list or a null variant
        /// array counts as empty.
        /// </summary>
        public static string[] GetCapabilitiesForFeatureSelection(this IEnumerable<HipcVariation> variations) =>
            (variations ?? Enumerable.Empty<HipcVariation>())
                .Where(variation => IsCapabilityProperty(variation.Variation))
                .SelectMany(variation => variation.AvailableVariants ?? Array.Empty<string>())
                .Where(IsPresent).Distinct().ToArray();

        public static bool IsInstrumentKeyMatching(this InstrumentKey instrument, InstrumentFilter filter)
        {
            // A null instrument never matches any filter.
            if (instrument == null)
            {
                return false;
            }

            if (filter == null)
            {
                // A null filter places no restriction, so every non-null instrument matches.
                return true;
            }

            var instrumentId = instrument.InstrumentId;
            // All the criteria must hold, and an empty or null list does not restrict its
            // criterion. For capabilities, every wanted value must be among the instrument's:
            // wanting Telecoil.Yes and LED.Yes fails for an instrument that has only Telecoil.Yes,
            // because Except leaves LED.Yes.
            return (filter.FamilyKey.IsEmpty() || filter.FamilyKey.Contains(instrument.Family))
                && (filter.Styles.IsEmpty() || filter.Styles.Contains(instrumentId.Style()))
                && (filter.BatterySizes.IsEmpty() || filter.BatterySizes.Contains(instrumentId.BatterySize()))
                && (filter.FittingLevels.IsEmpty() || filter.FittingLevels.Contains(instrumentId.FittingLevel()))
                && (filter.HardwareCapabilities.IsEmpty() || !filter.HardwareCapabilities.Except(instrumentId.GetCapabilitiesForFeatureSelection()).Any());
        }

        /// <summary>
        /// A null sequence counts as empty, so callers need not check for null first.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> values) => values == null || !values.Any();

        /// <summary>
        /// An overview has something to offer when it lists a style, battery size or fitting level.
        /// </summary>
        public static bool Any(FamilyOverview overview) =>
            overview != null && !(overview.Styles.IsEmpty() && overview.BatterySizes.IsEmpty() && overview.FittingLevels.IsEmpty());

        /// <summary>
        /// Instruments having more of the wanted capabilities come first; then those with fewer other capabilities.
        /// </summary>
        public static int SortInstrumentsByCapabilities(this InstrumentKey instrument, InstrumentKey other, ISet<string> wantedCapabilities)
        {
            var capabilities = instrument.InstrumentId.GetCapabilitiesForFeatureSelection();
            var otherCapabilities = other.InstrumentId.GetCapabilitiesForFeatureSelection();
            // The operands are swapped so that more wanted capabilities sort first. If A has 2
            // wanted and B has 1, comparing A with B gives 1.CompareTo(2) = -1, so A comes first.
            var wanted = otherCapabilities.Count(wantedCapabilities.Contains).CompareTo(capabilities.Count(wantedCapabilities.Contains));
            // On a tie, the operands are in normal order, so the instrument with fewer
            // capabilities in total comes first.
            return wanted != 0 ? wanted : capabilities.Length.CompareTo(otherCapabilities.Length);
        }

        /// <summary>
        /// The battery size asked for when an instrument has it, else the size most of the instruments have.
        /// </summary>
        public static string GetDefaultBatterySize(this List<InstrumentKey> instruments, InstrumentFilter filter)
        {
            // Instruments without a battery size are dropped before both the lookup and the count.
            var sizes = instruments.Select(instrument => instrument.InstrumentId.BatterySize()).Where(size => size != null).ToList();
            // The filter's sizes are tried in filter order, and the first size some instrument has
            // wins. A null filter or list gives null, and the majority rule below is used instead.
            var wanted = filter?.BatterySizes?.FirstOrDefault(sizes.Contains);
            // Picks the most frequent size; sizes [13, 312, 312] give 312. OrderByDescending is
            // stable, so on a tie the size seen first wins. No sizes at all gives null.
            return wanted ?? sizes.GroupBy(size => size).OrderByDescending(group => group.Count()).Select(group => group.Key).FirstOrDefault();
        }

        /// <summary>
        /// Combinations of optional variants with the fewest features present come first (the plainest
        /// configuration); the order is otherwise kept.
        /// </summary>
        public static void SortByRelevance(this List<IList<string>> powerSets)
        {
            // ToList must run before Clear, because OrderBy is lazy and would otherwise read the
            // list after it is emptied. OrderBy is stable, so sets with equal counts keep their
            // order.
            var sorted = powerSets.OrderBy(set => set.Count(IsPresent)).ToList();
            powerSets.Clear();
            powerSets.AddRange(sorted);
        }

        /// <summary>
        /// A null or empty style selects every style. A null tree or a null platform array counts
        /// as empty.
        /// </summary>
        private static IEnumerable<HardwarePlatformRelations> Platforms(InstrumentsTree instrumentsTree, string style) =>
            (instrumentsTree?.AvailableStyles ?? Array.Empty<StyleRelations>())
                .Where(styleRelations => string.IsNullOrEmpty(style) || styleRelations.Style == style)
                .SelectMany(styleRelations => styleRelations.HardwarePlatforms ?? Array.Empty<HardwarePlatformRelations>());

        /// <summary>
        /// Style names appear in tree order, each one once.
        /// </summary>
        public static string[] GetStyles(this InstrumentsTree instrumentsTree) =>
            (instrumentsTree?.AvailableStyles ?? Array.Empty<StyleRelations>()).Select(style => style.Style).Distinct().ToArray();

        /// <summary>
        /// Platforms without a battery size are skipped, and each size appears once.
        /// </summary>
        public static string[] GetBatterySizes(this InstrumentsTree instrumentsTree, string style) =>
            Platforms(instrumentsTree, style).Select(platform => platform.BatterySize()).Where(size => size != null).Distinct().ToArray();

        /// <summary>
        /// Merges the fitting levels of all matching platforms, in first-seen order without
        /// duplicates.
        /// </summary>
        public static string[] GetFittingLevels(this InstrumentsTree instrumentsTree, string style) =>
            Platforms(instrumentsTree, style).SelectMany(platform => platform.FittingLevels() ?? Array.Empty<string>()).Distinct().ToArray();

        /// <summary>
        /// Duplicates are not removed, so a variation can appear once for each platform that has
        /// it.
        /// </summary>
        public static IEnumerable<HipcVariation> GetFixedCapabilities(this InstrumentsTree instrumentsTree, string style) =>
            Platforms(instrumentsTree, style).SelectMany(platform => platform.FixedCapabilities());

        public static IEnumerable<HipcVariation> GetSelectableCapabilities(this InstrumentsTree instrumentsTree, string style) =>
            Platforms(instrumentsTree, style).SelectMany(platform => platform.OptionalCapabilities());
    }
}
