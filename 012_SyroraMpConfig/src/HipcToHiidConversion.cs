/*
 * Translates hearing-device configuration data from HIPC names into HIID properties for a given
 * HIID version. Every conversion goes through TryConvertHipcEntityToHiidProperty. It resolves
 * model, brand, hardware platform and newer styles to a numeric Uid read from portfolio, hardware
 * or style documents. It resolves everything else to an enumeration value checked against the
 * versioned HIID interface document. The public methods apply this to a whole configuration, to
 * variation lists and to illegal-combination restrictions, and they differ in how they treat
 * failures: dropped silently, logged and skipped, or thrown. FittingLevel is the one entity that
 * needs a target HIID path, which is chosen from the RemovableSpeaker setting.
 */
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Syrora.MpConfig
{
    [Export(typeof(HipcToHiidConversion), IsSingleton = true)]
    public class HipcToHiidConversion
    {
        private readonly DocumentRetrieval documentRetrieval;
        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;
        /// <summary>
        /// Created on first use and cached. It stays null when no logger factory was supplied, so
        /// callers use ?. on it.
        /// </summary>
        private ILogger Logger => logger ??= this.loggerFactory?.CreateLogger<HipcToHiidConversion>();

        [ImportingConstructor]
        public HipcToHiidConversion(DocumentRetrieval documentRetrieval, ILoggerFactory loggerFactory)
        {
            this.documentRetrieval = documentRetrieval;
            this.loggerFactory = loggerFactory;
        }


        /// <summary>
        /// Builds the entity type from the first two parts that Parts() returns and dispatches on
        /// it. Four types always go to the Uid lookup, HIPC.Style depends on the version, and every
        /// other type is looked up as an enumeration in the HIID interface for hiidVersion.
        /// targetHiidPropertyPath only has an effect for HIPC.FittingLevel, and null is accepted
        /// everywhere else.
        /// </summary>
        internal bool TryConvertHipcEntityToHiidProperty(string hipcEntity, string targetHiidPropertyPath, Version hiidVersion, out KeyValuePair<string, object> hiidProperty)
        {
            var hipcEntityParts = hipcEntity.Parts();
            var hipcEntityType = $"{hipcEntityParts[0]}.{hipcEntityParts[1]}";

            switch (hipcEntityType)
            {
                case "HIPC.InternalInstrumentBrand":
                case "HIPC.InternalInstrumentModel":
                case "HIPC.GenericModel":
                case "HIPC.HardwarePlatform":
                    return this.TryConvertHipcEntityToHiidUintProperty(hipcEntity, out hiidProperty);
                case "HIPC.Style":
                    return this.TryConvertStylePropertyToHiid(hipcEntity, hiidVersion, out hiidProperty);
            }

            var hiidInterface = this.documentRetrieval.RetrieveHiidInterface(hiidVersion);
            return TryConvertHipcEntityToHiidEnumerationProperty(hipcEntity, targetHiidPropertyPath, hiidInterface, out hiidProperty);

        }

        /// <summary>
        /// HIID versions above 1.11 carry style as a numeric Uid, and older ones carry it as an
        /// enumeration. System.Version treats an unset build as -1, so Version(1, 11, 0) already
        /// compares greater than Version(1, 11) and takes the Uid path. Only a two-part 1.11, or
        /// any lower version, reaches the enumeration branch.
        /// </summary>
        private bool TryConvertStylePropertyToHiid(string hipcEntity, Version hiidVersion, out KeyValuePair<string, object> hiidProperty)
        {
            if (hiidVersion > new Version(1, 11))
            {
                return this.TryConvertHipcEntityToHiidUintProperty(hipcEntity, out hiidProperty);
            }

            var hiidInterface = this.documentRetrieval.RetrieveHiidInterface(hiidVersion);
            // Older interfaces only know legacy style names, so a current style is matched against
            // LegacyStyleToStyle by its third column and mapped back. For example, both
            // "HIPC.Style.MiniRiteT" and "HIPC.Style.MiniRite" become "HIPC.Style.MiniRITE". When
            // nothing matches, the default tuple's first item is null and the entity is used
            // unchanged.
            return TryConvertHipcEntityToHiidEnumerationProperty(LegacyMappings.LegacyStyleToStyle.SingleOrDefault(x => x.Item3 == hipcEntity).Item1 ?? hipcEntity, null, hiidInterface, out hiidProperty);
        }

        /// <summary>
        /// Searches the document that holds the entity's type for the element whose Id equals the
        /// full entity string, then reads that element's Uid attribute. The HIID property name is
        /// fixed per type. Returns false when no element matches or the Uid is empty.
        /// </summary>
        private bool TryConvertHipcEntityToHiidUintProperty(string hipcEntity, out KeyValuePair<string, object> hiidProperty)
        {
            var entityParts = hipcEntity.Parts();
            var entityType = $"{entityParts[0]}.{entityParts[1]}";

            string uidAsString;
            string hiidPropertyName;
            switch (entityType)
            {
                case "HIPC.InternalInstrumentBrand":
                    // Brands are nested under instrument models, which are nested under generic
                    // models, so the brand search walks all three levels of the full portfolio
                    // document.
                    var instrumentBrand =
                        this.documentRetrieval.RetrieveFullPortfolioDocument().Elements("GenericModel")
                            .Elements("InternalInstrumentModel").Elements("InternalInstrumentBrand")
                            .FirstOrDefault(p => p.Attribute("Id").Value == hipcEntity);

                    uidAsString = instrumentBrand?.Attribute("Uid").Value;
                    hiidPropertyName = "HIID.EIMProductModelKey.InternalInstrumentBrand";
                    break;
                case "HIPC.InternalInstrumentModel":
                    var internalInstrumentModel =
                        this.documentRetrieval.RetrieveFullPortfolioDocument().Elements("GenericModel")
                            .Elements("InternalInstrumentModel")
                            .FirstOrDefault(p => p.Attribute("Id").Value == hipcEntity);

                    uidAsString = internalInstrumentModel?.Attribute("Uid").Value;
                    hiidPropertyName = "HIID.EIMProductModelKey.InternalInstrumentModel";
                    break;
                case "HIPC.GenericModel":
                    var genericModel =
                        this.documentRetrieval.RetrieveHardwareValuesDocument().Elements("HIPC.GenericModel")
                            .FirstOrDefault(p => p.Attribute("Id").Value == hipcEntity);

                    uidAsString = genericModel?.Attribute("Uid").Value;
                    hiidPropertyName = "HIID.EIMGenericModelKey.GenericModel";
                    break;
                case "HIPC.HardwarePlatform":
                    var hardwarePlatform =
                        this.documentRetrieval.RetrieveHardwareValuesDocument().Elements("HIPC.HardwarePlatform")
                            .FirstOrDefault(p => p.Attribute("Id").Value == hipcEntity);

                    uidAsString = hardwarePlatform?.Attribute("Uid").Value;
                    hiidPropertyName = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration";
                    break;
                case "HIPC.Style":
                    var style =
                        this.documentRetrieval.RetrieveStyleRelationsDocument().Elements("Style")
                            .FirstOrDefault(p => p.Attribute("Id").Value == hipcEntity);

                    uidAsString = style?.Attribute("Uid").Value;
                    hiidPropertyName = "HIID.EIMProductModelKey.Style";
                    break;
                default:
                    // The callers in this class pass only the five types handled above.
                    throw new ArgumentException($"The HIPC entity {hipcEntity} is not supported by the conversion", nameof(hipcEntity));
            }

            if (string.IsNullOrEmpty(uidAsString))
            {
                hiidProperty = default;
                return false;
            }

            // Parsing uses the invariant culture. A Uid that is not a valid unsigned 32-bit number
            // throws instead of returning false.
            hiidProperty = new KeyValuePair<string, object>(hiidPropertyName,
                    uint.Parse(uidAsString, CultureInfo.InvariantCulture));
            return true;
        }

        /// <summary>
        /// Finds the interface property for the entity type, then checks that the entity's third
        /// part is one of that property's restriction values. The returned value is that same
        /// string, so success means the interface accepts the HIPC value unchanged. For other types
        /// the Link search spans the properties of every entry, and SingleOrDefault throws if two
        /// properties link the same type.
        /// </summary>
        private static bool TryConvertHipcEntityToHiidEnumerationProperty(string hipcEntity, string targetHiidPropertyPath, XElement hiidInterface, out KeyValuePair<string, object> hiidProperty)
        {
            var entityParts = hipcEntity.Parts();
            var entityType = $"{entityParts[0]}.{entityParts[1]}";
            var entityValue = entityParts[2];

            XElement matchingProperty;

            if (entityType == "HIPC.FittingLevel")
            {
                // FittingLevel is linked from two HIID properties, so a Link search would be
                // ambiguous and the caller has to name the target.
                if (targetHiidPropertyPath == null)
                    throw new ArgumentException(
                        "The HIPC.FittingLevel entity is ambiguous - it maps to 'HIID.EIMHardwarePlatformConfigurationKey.FittingLevel' as well as 'HIID.EIMAcousticalModelKey.FittingLevelAcoustics'. " +
                        "Please use an overload of TryConvertHipcEntityToHiidProperty() that takes targetHiidPropertyPath as a parameter.");

                // Index 1 names the HIIDEntry and index 2 the property. For example,
                // "HIID.EIMAcousticalModelKey.FittingLevelAcoustics" selects entry
                // EIMAcousticalModelKey and property FittingLevelAcoustics. Single throws if the
                // entry is missing or repeated, while a missing property gives null and the method
                // returns false.
                var targetPath = targetHiidPropertyPath.Parts();
                matchingProperty = hiidInterface.Element("HIIDEntries").Elements("HIIDEntry").Single(x => x.Attribute("Name").Value == targetPath[1]).Elements("Properties").Elements("Property").SingleOrDefault(p => p.Attribute("Name")?.Value == targetPath[2]);
            }
            else
                // Search for a HIID property that links to the PropertyPath of the HIPC entity we are trying to apply
                matchingProperty =
                    hiidInterface.Element("HIIDEntries").Elements("HIIDEntry").Elements("Properties")?
                        .Elements("Property")?.SingleOrDefault(y => y.Attribute("Link")?.Value == entityType);

            // Search for a HIID enum value that corresponds with the HIPC value of the HIPC entity we are trying to apply
            var hiidEnumValue =
                matchingProperty?.Element("Restrictions")?.Elements("Restriction")
                    .SingleOrDefault(e => e.Attribute("Value").Value == entityValue)?.Attribute("Value").Value;

            // Covers both a type with no linked property and a value absent from that property's
            // restrictions.
            if (string.IsNullOrEmpty(hiidEnumValue))
            {
                hiidProperty = default;
                return false;
            }

            // finally, let's form the new HIID property
            var propertyName = matchingProperty.Attribute("Name").Value;
            // Parent.Parent climbs from the Property through Properties to its HIIDEntry. The key
            // therefore has the form HIID.<entry name>.<property name>.
            hiidProperty = new KeyValuePair<string, object>(
                $"HIID.{matchingProperty.Parent.Parent.Attribute("Name").Value}.{propertyName}", hiidEnumValue);

            return true;
        }

        /// <summary>
        /// Builds a HIID configuration from each property of the instrument, and a null instrument
        /// yields null. A property whose value cannot be converted is left out with no log or
        /// error.
        /// </summary>
        public HiidConfiguration ConvertHipcConfigurationToHiid(HearingDeviceConfiguration instrument, Version hiidVersion)
        {
            if (instrument is null)
            {
                return null;
            }

            var result = new Dictionary<string, object>();

            foreach (var property in instrument.Properties)
            {
                switch (property.Key)
                {
                    // Version and checksum entries are copied under fixed HIID names. The casts
                    // throw if the stored value is not of the expected type.
                    case "ReleasePackageVersion":
                        result.Add("HIID.PlatformVersionInfo.ReleasePackageVersion", (Version)property.Value);
                        continue;
                    case "ConfigurationPackageChecksum":
                        result.Add("HIID.PlatformVersionInfo.ConfigurationPackageChecksum", (uint)property.Value);
                        continue;
                    case "ESPlatformChecksum":
                        result.Add("HIID.PlatformVersionInfo.ESPlatformChecksum", (uint)property.Value);
                        continue;
                    // FittingLevel can feed two HIID properties. The hardware platform property is
                    // either forced to Undefined or converted, and the acoustics property is
                    // attempted in every case.
                    case "HIPC.FittingLevel":
                        if (instrument.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes")
                        {
                            // If the agent has the RemovableSpeaker variation, always make sure that the HardwarePlatformConfiguration can be selected from the Noah interface.
                            result.Add("HIID.EIMHardwarePlatformConfigurationKey.FittingLevel", "Undefined");
                        }
                        else if (this.TryConvertHipcEntityToHiidProperty((string)property.Value, "HIID.EIMHardwarePlatformConfigurationKey.FittingLevel", hiidVersion, out var hiidProperty))
                        {
                            result.Add(new KeyValuePair<string, object>[] { hiidProperty });
                        }

                        if (this.TryConvertHipcEntityToHiidProperty((string)property.Value, "HIID.EIMAcousticalModelKey.FittingLevelAcoustics", hiidVersion, out var hiidProperty2))
                        {
                            result.Add(new KeyValuePair<string, object>[] { hiidProperty2 });
                        }

                        continue;
                    // Only the value is converted, so it must be a full entity string. The key
                    // plays no part here.
                    default:
                        // For each variation, attempt to convert it to the matching HIID macro or enum
                        if (this.TryConvertHipcEntityToHiidProperty((string)property.Value, null, hiidVersion, out var hiidProperty3))
                        {
                            result.Add(new KeyValuePair<string, object>[] { hiidProperty3 });
                        }
                        break;
                }
            }

            return new HiidConfiguration()
            {
                HiidVersion = hiidVersion,
                Properties = result
            };
        }

        /// <summary>
        /// Converts the variants of each variation and keeps only the variations with at least one
        /// convertible variant. Unconvertible variants are logged at information level and skipped.
        /// The list is built completely before it is returned.
        /// </summary>
        public IEnumerable<Variation> ConvertHipcConfigurationToHiidConfiguration(Variation[] hipcVariations, Version hiidVersion)
        {
            var convertedHiidVariations = new List<Variation>();

            // for each variation
            foreach (var hipcVariation in hipcVariations)
            {
                // for each possible variant of the variation
                var targetVariationId = string.Empty;
                var variants = new List<string>();
                foreach (var hipcVariant in hipcVariation.AvailableVariants)
                {
                    // determine what HIID property we are dealing with
                    var targetHiidPropertyPath = GetTargetHiidPropertyPath(hipcVariant, hipcVariations);

                    // convert the variant to a HIID macro or enum
                    if (!this.TryConvertHipcEntityToHiidProperty(hipcVariant, targetHiidPropertyPath, hiidVersion, out var hiidProperty))
                    {
                        Logger?.LogInformation($"The HIPC Variant: {hipcVariant} , Propertypath {targetHiidPropertyPath} and Version : {hiidVersion} are not supported by the conversion");
                        continue;
                    }

                    // add the converted variant to the variation
                    variants.Add($"{hiidProperty.Key}.{hiidProperty.Value}");

                    // the variation 'Id' always seems to be the same as the converted property name
                    targetVariationId = hiidProperty.Key;
                }

                // if the variation has any converted variants, add it to the list
                if (variants.Any())
                {
                    // VariationId is the key of the last variant that converted. If variants of
                    // one variation converted to different HIID properties, only that last key is
                    // kept.
                    convertedHiidVariations.Add(new Variation
                    {
                        VariationId = targetVariationId,
                        AvailableVariants = variants.ToArray()
                    });
                }
            }

            return convertedHiidVariations;
        }

        /// <summary>
        /// Unlike the variation conversion, an unconvertible variant throws here instead of being
        /// skipped. The outer Select is lazy, so conversions and any exception happen one
        /// restriction at a time as the result is enumerated. ToArray converts each restriction's
        /// combination in full.
        /// </summary>
        public IEnumerable<HardwarePlatformRestriction> ConvertHipcRestrictionsToHiidRestrictions(IEnumerable<HardwarePlatformRestriction> hipcRestrictions, Version hiidVersion)
        {
            return hipcRestrictions.Select(hipcRestiction => new HardwarePlatformRestriction
            {
                IllegalCombination = hipcRestiction.IllegalCombination.Select(illegalCombo =>
                {
                    if (!this.TryConvertHipcEntityToHiidProperty(illegalCombo.VariantId, null, hiidVersion,
                        out var hiidProperty))
                    {
                        throw new ArgumentException($"The HIPC variantId {illegalCombo.VariantId} and Version : {hiidVersion} are not supported by the conversion");
                    }

                    // The Id joins the HIID key and value with a dot and the Variation is the key
                    // alone, the same form as the variant strings built for variations.
                    return new Variant
                    {
                        VariantId = $"{hiidProperty.Key}.{hiidProperty.Value}",
                        Variation = hiidProperty.Key
                    };
                }).ToArray()
            });
        }

        /// <summary>
        /// Returns a FittingLevel target for a variant that contains "HIPC.FittingLevel" and null
        /// for any other. When a RemovableSpeaker variation exists, only its first available
        /// variant decides: "HIPC.RemovableSpeaker.Yes" selects the hardware platform FittingLevel,
        /// and anything else selects acoustics. For example, ["HIPC.RemovableSpeaker.No",
        /// "HIPC.RemovableSpeaker.Yes"] gives acoustics. Two RemovableSpeaker variations make
        /// SingleOrDefault throw, and an empty variant array throws at index 0.
        /// </summary>
        private string GetTargetHiidPropertyPath(string variant, Variation[] hipcVariations)
        {
            // FittingLevel (=HardwarePlatformConfiguration) is the only variation that is both a fitting property and/or an acoustics property
            if (!variant.Contains("HIPC.FittingLevel"))
            {
                return null;
            }

            // is the variation handled as fitting or as acoustics?
            var removableSpeakerVariation = hipcVariations.SingleOrDefault(t => t.VariationId == "HIPC.RemovableSpeaker");
            if (removableSpeakerVariation != null)
            {
                var variationIsTreatedAsFitting = removableSpeakerVariation.AvailableVariants[0] == "HIPC.RemovableSpeaker.Yes";
                return !variationIsTreatedAsFitting
                    ? "HIID.EIMAcousticalModelKey.FittingLevelAcoustics"
                    : "HIID.EIMHardwarePlatformConfigurationKey.FittingLevel";
            }

            // when the remove speaker variation doesn't exist, assume that the variant is part of the acoustical model
            return "HIID.EIMAcousticalModelKey.FittingLevelAcoustics";
        }
    }
}
