/*
 * Builds localized instrument names from up to five name parts: family, style, fitting level,
 * battery and a demo marker. Public overloads collect the raw part values into a dictionary keyed
 * by NamePart and choose an ordered list of parts. The private GetInstrumentName then drops parts
 * whose value is empty and resolves the rest. A single remaining part is resolved on its own. Two
 * or more parts are filled into a format resource whose key lists the part names in order. Each
 * text part is localized through a "String.<value>" resource, except the demo marker, which is
 * used verbatim.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Provides methods to resolve localized instrument names based on name parts and the instrument key.
    /// </summary>
    public class InstrumentNameHelper
    {
        /// <summary>
        /// The order of these members does not set the order in the name; callers' arrays do.
        /// Member names become part of the format resource keys through ToString, so renaming a
        /// member changes which resource is looked up.
        /// </summary>
        public enum NamePart
        {
            Family,
            Style,
            FittingLevel,
            Battery,
            DemoFlex
        }

        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;

        public InstrumentNameHelper(Lazy<IPhoenixStringResolver> phoenixStringResolver)
        {
            this.phoenixStringResolver = phoenixStringResolver;
        }

        /// <summary>
        /// Gets the localized header of the instrument name from a given key which includes the just the style name and family name.
        /// </summary>
        public string GetLocalizedInstrumentNameHeader(InstrumentKey key, string locale = null, bool withFamily = true)
        {
            if (key == null)
            {
                throw new ArgumentException("Instrument key is null", nameof(key));
            }

            // The style header comes from the key "String.<style>.Header".
            var instrumentHeader = phoenixStringResolver.Value.GetString($"String.{key.InstrumentId.Style()}.Header", locale);

            // The family is added only when it is requested and the key has a non-empty family
            // name. The format resource then receives the family header as {0} and the style
            // header as {1}.
            if (withFamily && !string.IsNullOrEmpty(key.Family?.Name))
            {
                var nameFormat = phoenixStringResolver.Value.GetString("String.InstrumentName.Format(Family.Style)", locale);
                var familyName = phoenixStringResolver.Value.GetString($"String.{key.Family.Name}.Header", locale);

                // InvariantCulture affects only how the placeholders are formatted. The localized
                // text itself comes from the resolver.
                return string.Format(CultureInfo.InvariantCulture, nameFormat, familyName, instrumentHeader);
            }

            return instrumentHeader;
        }

        /// <summary>
        /// Gets the localized name from a given key which includes the requested parts.
        /// </summary>
        public string GetLocalizedInstrumentName(InstrumentKey key, string locale = null, bool withBattery = true,
            bool withFittingLevel = true, bool useClientFormat = false, bool withFamily = true,
            bool withStyle = true, bool withDemoFlex = false)
        {
            if (key == null)
            {
                throw new ArgumentException("Instrument key is null", nameof(key));
            }

            // Parts are always added in the order Family, Style, DemoFlex, FittingLevel, Battery,
            // whatever the argument order. With the defaults, [Family, Style, FittingLevel,
            // Battery] is requested, and with all four non-empty the key is
            // "String.InstrumentName.Format(Family.Style.FittingLevel.Battery)".
            var parts = new List<NamePart>();
            if (withFamily) { parts.Add(NamePart.Family); }
            if (withStyle) { parts.Add(NamePart.Style); }
            if (withDemoFlex) { parts.Add(NamePart.DemoFlex); }
            if (withFittingLevel) { parts.Add(NamePart.FittingLevel); }
            if (withBattery) { parts.Add(NamePart.Battery); }

            return GetInstrumentName(useClientFormat, key, locale, parts.ToArray());
        }

        /// <summary>
        /// Gets the localized name from the given family, style and fitting level.
        /// </summary>
        public string GetLocalizedInstrumentName(string familyName, string style, string fittingLevel, string locale = null, bool useClientFormat = false)
        {
            var orderedParts = new[]
            {
                NamePart.Style,
                NamePart.FittingLevel,
            };

            // Only the parts named in orderedParts are read later, so the Battery entry is never
            // used here. The Family entry is added together with the Family part below.
            var availableParts = new Dictionary<NamePart, string>
            {
                [NamePart.Style] = style,
                [NamePart.FittingLevel] = fittingLevel,
                [NamePart.Battery] = string.Empty,
            };

            if (Galmeria.Phoenix.Application.BusinessTierFacade.InstrumentFeatures.ShowFamilyName(familyName))
            {
                // Prepended so the family comes first, giving "Format(Family.Style.FittingLevel)"
                // when all three are non-empty.
                orderedParts = orderedParts.Prepend(NamePart.Family).ToArray();
                availableParts.Add(NamePart.Family, familyName);
            }

            return GetInstrumentName(useClientFormat, locale, availableParts, orderedParts);
        }

        /// <summary>
        /// Gets the localized instrument name from a key which includes the specified name parts (family, style and fitting level).
        /// </summary>
        private string GetInstrumentName(bool useClientFormat, InstrumentKey key, string locale, params NamePart[] parts)
        {
            // The battery value is replaced by BatterySize675PName only when the style equals
            // BCXStyleName and the battery size equals BatterySize675Name. The demo marker is
            // empty for non-demo instruments, so the filter drops it.
            var input = new Dictionary<NamePart, string>
            {
                [NamePart.Family] = key.Family?.Name,
                [NamePart.Style] = key.InstrumentId.Style(),
                [NamePart.FittingLevel] = key.InstrumentId.FittingLevel(),
                [NamePart.Battery] = key.InstrumentId.Style() == InstrumentFeatures.BCXStyleName &&
                                     key.InstrumentId.BatterySize() == InstrumentFeatures.BatterySize675Name
                    ? InstrumentFeatures.BatterySize675PName
                    : key.InstrumentId.BatterySize(),
                [NamePart.DemoFlex] = key.IsDemoFlexInstrument ? "DEMO" : string.Empty
            };

            return GetInstrumentName(useClientFormat, locale, input, parts);
        }

        private string GetInstrumentName(bool useClientFormat, string locale, Dictionary<NamePart, string> input, params NamePart[] parts)
        {
            // Example: with an empty fitting level, [Style, FittingLevel] shrinks to [Style], and
            // the result is just the localized style with no format resource. With no parts left,
            // the result is an empty string.
            parts = GetAvailableNameParts(input, parts);

            if (parts.Length == 0)
            {
                return string.Empty;
            }
            else if (parts.Length == 1)
            {
                return GetNamePartValue(input, parts[0], locale);
            }

            // useClientFormat only switches the key prefix: [Style, FittingLevel] gives
            // "String.InstrumentName.ForClient.Format(Style.FittingLevel)". The format arguments
            // are passed in the same order as the part names in the key.
            var resourceKey = (useClientFormat ? "String.InstrumentName.ForClient.Format(" : "String.InstrumentName.Format(")
                + string.Join(".", parts.Select(part => part.ToString())) + ")";
            return string.Format(CultureInfo.InvariantCulture,
                phoenixStringResolver.Value.GetString(resourceKey, locale),
                parts.Select(part => GetNamePartValue(input, part, locale)).ToArray());
        }

        private NamePart[] GetAvailableNameParts(Dictionary<NamePart, string> input, params NamePart[] parts)
        {
            // A part is kept only when its own value is non-empty. Because of short-circuiting,
            // only requested parts are looked up, but each requested part must be present in input
            // or the lookup throws KeyNotFoundException.
            return parts.Where(part =>
                !(part == NamePart.Family && string.IsNullOrEmpty(input[NamePart.Family])) &&
                !(part == NamePart.Style && string.IsNullOrEmpty(input[NamePart.Style])) &&
                !(part == NamePart.FittingLevel && string.IsNullOrEmpty(input[NamePart.FittingLevel])) &&
                !(part == NamePart.Battery && string.IsNullOrEmpty(input[NamePart.Battery])) &&
                (part != NamePart.DemoFlex || !string.IsNullOrEmpty(input[NamePart.DemoFlex])))
            .ToArray();
        }

        /// <summary>
        /// Gets the name part value from a key for the given name part.
        /// </summary>
        public string GetNamePartValue(InstrumentKey key, NamePart part, string locale = null) // 179 TransferSettingsStep2ViewModel and SaveSettingsModule give no locale
        {
            // Expects a non-null key. The battery size is used without the 675 substitution made
            // by the name methods, and DemoFlex always yields "DEMO", whatever the key's demo
            // flag.
            var input = new Dictionary<NamePart, string>
            {
                [NamePart.Family] = key.Family?.Name,
                [NamePart.Style] = key.InstrumentId.Style(),
                [NamePart.FittingLevel] = key.InstrumentId.FittingLevel(),
                [NamePart.Battery] = key.InstrumentId.BatterySize(),
                [NamePart.DemoFlex] = "DEMO"
            };

            return GetNamePartValue(input, part, locale);
        }

        private string GetNamePartValue(Dictionary<NamePart, string> input, NamePart part, string locale)
        {
            // Family, style and fitting level resolve "String.<value>", battery goes through
            // GetBatteryName, and the demo marker is returned as is. Any value outside these five
            // members yields null.
            switch (part)
            {
                case NamePart.Family:
                    return phoenixStringResolver.Value.GetString($"String.{input[NamePart.Family]}", locale);
                case NamePart.Style:
                    return phoenixStringResolver.Value.GetString($"String.{input[NamePart.Style]}", locale);
                case NamePart.FittingLevel:
                    return phoenixStringResolver.Value.GetString($"String.{input[NamePart.FittingLevel]}", locale);
                case NamePart.Battery:
                    return GetBatteryName(input[NamePart.Battery], locale);
                case NamePart.DemoFlex:
                    return input[NamePart.DemoFlex];
            }

            return null;
        }

        public string GetBatteryName(string batterySize, string locale)
        {
            // The battery size "S" resolves the resource "String.S".
            return phoenixStringResolver.Value.GetString($"String.{batterySize}", locale);
        }
    }
}
