/*
 * Translates properties reported by an instrument (HIID) into HIPC properties by matching numeric
 * identifiers and enumeration values against XML documents from DocumentRetrieval: the full
 * portfolio, hardware values, style relations and the HIID interface. Each conversion method
 * checks one group of properties and adds the matching Id or linked value to the caller's
 * convertedProperties dictionary. On a missing or unresolved value it logs a warning and returns
 * false or an empty string. Several steps read entries that earlier steps added: style conversion
 * needs HIPC.AudiologicalStyle and HIPC.HardwarePlatform, fitting-level checks need
 * HIPC.RemovableSpeaker and HIPC.FittingLevel, and the hardware-platform check inspects
 * interface-linked entries already converted. Enumeration values are translated through the
 * dictionary that CreateHiidEnumerationPropertyMappings builds from the interface's Link and
 * Restriction data.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using static System.String;

namespace Syrora.MpConfig
{
    /// <summary>
    /// Exported as one shared instance. Apart from the lazily cached logger it keeps no
    /// per-conversion state, so every result goes into the dictionaries that callers pass in.
    /// </summary>
    [Export(typeof(HiidToHipcConversion), IsSingleton = true)]
    public class HiidToHipcConversion
    {
        private readonly DocumentRetrieval documentRetrieval;
        private readonly HardwarePlatformResolver hardwarePlatformResolver;
        private readonly DevelopmentModelSupport developmentModels;
        /// <summary>
        /// May be null because the constructor marks it optional. In that case no logger is ever
        /// created.
        /// </summary>
        private readonly ILoggerFactory? loggerFactory;
        private ILogger? logger;

        /// <summary>
        /// Creates the logger on first use and caches it. Without a factory it stays null, and
        /// every Logger?.LogWarning call in this class becomes a no-op.
        /// </summary>
        private ILogger? Logger => logger ?? (logger = loggerFactory?.CreateLogger<HiidToHipcConversion>());

        [ImportingConstructor]
        public HiidToHipcConversion(
            DocumentRetrieval documentRetrieval,
            HardwarePlatformResolver hardwarePlatformResolver,
            [Instance(IsOptional = true)] ILoggerFactory? loggerFactory,
            DevelopmentModelSupport developmentModels)
        {
            this.documentRetrieval = documentRetrieval;
            this.hardwarePlatformResolver = hardwarePlatformResolver;
            this.developmentModels = developmentModels;
            this.loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Returns true only when the reported brand number matches the Uid of some
        /// InternalInstrumentBrand element under any GenericModel/InternalInstrumentModel in the
        /// full portfolio. The brand is not tied to a particular model here.
        /// </summary>
        internal bool IsKnownBrand(IReadOnlyDictionary<string, object> hiidProperties)
        {
            if (!hiidProperties.TryGetValue<uint>("HIID.EIMProductModelKey.InternalInstrumentBrand",
                    out uint internalInstrumentBrandHardwareAttribute))
            {
                LogMissingHiidProperty("HIID.EIMProductModelKey.InternalInstrumentBrand");
                return false;
            }

            // Uid attributes are compared as text, so the uint becomes its decimal string; for
            // example 7 becomes "7", which would not match an attribute written as "07".
            string internalInstrumentBrandHardwareValue = internalInstrumentBrandHardwareAttribute.ToString();

            // Any is used because the same brand element repeats under many models, so duplicate
            // matches are expected and harmless.
            bool exists = documentRetrieval.RetrieveFullPortfolioDocument()
                .Elements("GenericModel")
                .Elements("InternalInstrumentModel")
                .Elements("InternalInstrumentBrand")
                .Any(b => b.Attribute("Uid")!.Value == internalInstrumentBrandHardwareValue);

            if (!exists)
            {
                LogUnresolvedHiidPropertyValue("InternalInstrumentBrand",
                    "HIID.EIMProductModelKey.InternalInstrumentBrand", internalInstrumentBrandHardwareValue);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Performs its checks in a fixed order, returning at the first failure: model Uid, CROS
        /// restriction, release package version, then brand consistency. Only when every check
        /// passes does it add the model, the brand and a three-part version, and set isKnown.
        /// </summary>
        internal (bool isKnown, bool isCrosDevice) ConvertInternalInstrumentModelRelatedProperties(
            IReadOnlyDictionary<string, object> hiidProperties,
            ref Dictionary<string, object> convertedProperties, 
            bool allowCrosDevices)
        {
            (bool isKnown, bool isCrosDevice) result = (false, false);

            if (!hiidProperties.TryGetValue<uint>("HIID.EIMProductModelKey.InternalInstrumentModel",
                    out uint internalInstrumentModelHardwareAttribute))
            {
                LogMissingHiidProperty("HIID.EIMProductModelKey.InternalInstrumentModel");
                return result;
            }

            string internalInstrumentModel = internalInstrumentModelHardwareAttribute.ToString();

            // SingleOrDefault throws if two InternalInstrumentModel elements anywhere in the
            // portfolio share this Uid, and gives null if none does.
            var matchedModel = documentRetrieval.RetrieveFullPortfolioDocument()
                .Elements("GenericModel")
                .Elements("InternalInstrumentModel")
                .SingleOrDefault(b => b.Attribute("Uid")!.Value == internalInstrumentModel);

            if (matchedModel is null)
            {
                LogUnresolvedHiidPropertyValue("InternalInstrumentModel", 
                    "HIID.EIMProductModelKey.InternalInstrumentModel", internalInstrumentModel);
                return result;
            }

            // HearingDeviceType is read from the enclosing GenericModel element, not from the
            // model itself. When allowCrosDevices is true, CROS transmitters pass this check.
            if (!allowCrosDevices && matchedModel.Parent!.Attribute("HearingDeviceType")!.Value == "CrosTransmitter")
            {
                Logger?.LogWarning($"The InternalInstrumentModel '{internalInstrumentModel}' is a CrosTransmitter. CrosTransmitters are not supported.");
                return result;
            }

            result.isCrosDevice = true;

            if (!hiidProperties.TryGetValue<Version>("HIID.PlatformVersionInfo.ReleasePackageVersion", out var releasePackageVersion))
            {
                LogMissingHiidProperty("HIID.PlatformVersionInfo.ReleasePackageVersion");
                return result;
            }

            // Version leaves unspecified parts at -1, so "2.1" (Build -1) is rejected while
            // "2.1.5" passes. Revision may be missing.
            if (releasePackageVersion.Major == -1 || releasePackageVersion.Minor == -1 || releasePackageVersion.Build == -1)
            {
                Logger?.LogWarning($"The release package version '{releasePackageVersion}' provided by the HIID property 'HIID.PlatformVersionInfo.ReleasePackageVersion' must contain major, minor, and build");
                return result;
            }

            // The three-part comparison is used only when development-model checks are enabled and
            // the parent GenericModel's Id together with this version is reported as a development
            // model. Otherwise only major and minor are compared.
            var performFullVersionCheck = developmentModels.DevelopmentModelChecksEnabled
                                          && developmentModels.IsDevelopmentModel(matchedModel.Parent!.Attribute("Id")!.Value, releasePackageVersion);

            // SingleOrDefault throws if more than one ReleasePackage of this model matches the
            // reported version.
            var isSupportedReleasePackage = matchedModel
                .Elements("ReleasePackage")
                .SingleOrDefault(rp => performFullVersionCheck
                    ? releasePackageVersion.MajorMinorBuildEquals(new Version(rp.Attribute("ReleasePackageVersion")!.Value))
                    : releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion")!.Value)));

            if (isSupportedReleasePackage is null)
            {
                Logger?.LogWarning($"The release package version '{releasePackageVersion.ToString(3)}' provided by the HIID property 'HIID.PlatformVersionInfo.ReleasePackageVersion' is not supported for the resolved internal instrument model '{internalInstrumentModel}'");
                return result;
            }

            if (!hiidProperties.TryGetValue<uint>("HIID.EIMProductModelKey.InternalInstrumentBrand",
                    out uint internalInstrumentBrandHardwareAttribute))
            {
                LogMissingHiidProperty("HIID.EIMProductModelKey.InternalInstrumentBrand");
                return result;
            }

            string internalInstrumentBrandHardwareValue = internalInstrumentBrandHardwareAttribute.ToString();

            // Stricter than IsKnownBrand: the brand must be this model's own
            // InternalInstrumentBrand child, not any brand in the portfolio.
            if (matchedModel.Element("InternalInstrumentBrand")!.Attribute("Uid")!.Value != internalInstrumentBrandHardwareValue)
            {
                LogUnresolvedHiidPropertyValue("InternalInstrumentBrand", 
                    "HIID.EIMProductModelKey.InternalInstrumentBrand", internalInstrumentBrandHardwareValue);
                return result;
            }

            // Dictionary.Add throws when the key already exists, so this method can succeed only
            // once per convertedProperties dictionary.
            convertedProperties.Add("HIPC.InternalInstrumentModel",
                matchedModel.Attribute("Id")!.Value);
            convertedProperties.Add("HIPC.InternalInstrumentBrand",
                matchedModel.Element("InternalInstrumentBrand")!.Attribute("Id")!.Value);

            // Ensure version reported with Major.Minor.Build only
            convertedProperties.Add("ReleasePackageVersion", new Version(releasePackageVersion.Major, releasePackageVersion.Minor, releasePackageVersion.Build));

            // Set only after all three Add calls succeeded, so a thrown Add never leaves isKnown
            // true.
            result.isKnown = true;

            return result;
        }

        /// <summary>
        /// The caller supplies the already selected GenericModel element. A null element returns
        /// false without logging. Otherwise the element's Uid must equal the reported number before
        /// its Id is added as HIPC.GenericModel.
        /// </summary>
        internal bool ConvertGenericModelProperties(IReadOnlyDictionary<string, object> hiidProperties,
            ref Dictionary<string, object> convertedProperties, XElement? genericModel)
        {
            if (genericModel == null)
            {
                return false;
            }

            if (!hiidProperties.TryGetValue<uint>("HIID.EIMGenericModelKey.GenericModel", out uint genericModelHardware))
            {
                LogMissingHiidProperty("HIID.EIMGenericModelKey.GenericModel");
                return false;
            }

            // Uses the same decimal-text comparison as the other Uid lookups, e.g. 12 is compared
            // as "12".
            if (genericModel.Attribute("Uid")!.Value != genericModelHardware.ToString())
            {
                LogUnresolvedHiidPropertyValue("GenericModel",
                    "HIID.EIMGenericModelKey.GenericModel", genericModelHardware.ToString());
                return false;
            }

            convertedProperties.Add("HIPC.GenericModel",
                genericModel.Attribute("Id")!.Value ?? "");

            return true;
        }

        /// <summary>
        /// Converts every non-excluded HIID property whose value is a string and whose "name.value"
        /// pair appears in the mappings. A non-string value becomes null through the as cast and,
        /// like an unmapped value, is skipped without a warning.
        /// </summary>
        internal void ConvertStandardProperties(
            IReadOnlyDictionary<string, object> hiidProperties,
            Dictionary<string, string> hiidInterfaceMappings,
            ref Dictionary<string, object> convertedProperties,
            IEnumerable<string> propertiesToExclude)
        {
            var hipcProperties = new Dictionary<string, object>();
            // Lazy query: propertiesToExclude is searched once per HIID property while the loop
            // runs.
            var propertiesWithSerializableValues = hiidProperties
                                                    .Where(p => !propertiesToExclude.Contains(p.Key));
            foreach (var hiidProperty in propertiesWithSerializableValues)
            {
                // Dynamically convert enumeration properties
                if (TryConvertHiidEnumerationProperty(hiidProperty.Key, hiidProperty.Value as string,
                        hiidInterfaceMappings, out var converted))
                {
                    // Results are gathered locally and merged only after the loop. Add throws if
                    // two converted pairs share a key.
                    hipcProperties.Add(converted);
                }
            }

            convertedProperties.AddRange(hipcProperties);
        }

        /// <summary>
        /// Requires HIPC.AudiologicalStyle in convertedProperties. The matching StyleRelations
        /// entry of the acoustical model supplies a StyleCategory, and that category picks how
        /// HIPC.Style is found. For a Custom category the numeric HIID Style is looked up by Uid.
        /// For any other category the style relations document is searched by audiological style
        /// plus HIPC.HardwarePlatform.
        /// </summary>
        internal bool ConvertStyleProperties(
            IReadOnlyDictionary<string, object> hiidProperties, 
            XElement hiidInterface,
            ref Dictionary<string, object> convertedProperties,
            XElement acousticalModel)
        {
            // The warning names the HIID source property because HIPC.AudiologicalStyle comes only
            // from converting it.
            if (!convertedProperties.TryGetValue<string>("HIPC.AudiologicalStyle",
                    out var audiologicalStyle))
            {
                LogMissingHiidProperty("HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle");
                return false;
            }

            var audiologicalStyleSignalProcessingParameters = acousticalModel.Element("StyleRelations")!.Elements("AudiologicalStyle")
                .SingleOrDefault(a => a.Attribute("Id")!.Value == audiologicalStyle);

            string styleCategory;
            if (audiologicalStyleSignalProcessingParameters == null)
            {
                // This value is read only to enrich the warning below.
                string hiidAudiologicalStyle =
                    hiidProperties.GetValue<string>("HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle");
                Logger?.LogWarning($"The converted audiological style '{audiologicalStyle}' was not found in the acoustical model. The corresponding HIID property 'HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle' has the value '{hiidAudiologicalStyle}'");

                return false;
            }

            styleCategory = audiologicalStyleSignalProcessingParameters.Attribute("StyleCategory")!.Value;
            if (styleCategory == "HIPC.StyleCategory.Custom")
            {
                if (!hiidProperties.TryGetValue("HIID.EIMProductModelKey.Style", out object? hiidStyle))
                {
                    LogMissingHiidProperty("HIID.EIMProductModelKey.Style");
                    return false;
                }

                // The short name "Style" routes this call to the numeric path, which searches the
                // style relations document for a Style whose Uid equals the reported number.
                var convertedStyle =
                    ConvertHiidPropertyToHipcEntity("HIID.EIMProductModelKey.Style", hiidStyle, hiidInterface);

                if (IsNullOrEmpty(convertedStyle))
                {
                    LogUnresolvedHiidPropertyValue("Style",
                        "HIID.EIMProductModelKey.Style", hiidStyle.ToString()!);
                    return false;
                }

                convertedProperties.Add("HIPC.Style", convertedStyle);
            }
            else
            {
                string? hardwarePlatformConfiguration;
                if (!convertedProperties.TryGetValue<string>("HIPC.HardwarePlatform",
                        out hardwarePlatformConfiguration))
                {
                    LogMissingHiidProperty("HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration");
                    return false;
                }

                // Resolve struct-based HIPC style from audiological style and hardware platform configuration
                var style = documentRetrieval.RetrieveStyleRelationsDocument()
                    .Elements("Style")
                    .SingleOrDefault(s => s.Element("AudiologicalStyle")!.Attribute("Id")!.Value ==
                                          audiologicalStyle
                                          && s.Element("AudiologicalStyle")!.Elements("HardwarePlatform")
                                              .Attributes("Id").Any(hwpc =>
                                                  hwpc.Value == hardwarePlatformConfiguration));

                if (style == null)
                {
                    Logger?.LogWarning($"The style could not be resolved using the audiological style '{audiologicalStyle}' and hardware platform '{hardwarePlatformConfiguration}'.");
                    return false;
                }

                convertedProperties.Add("HIPC.Style", style.Attribute("Id")!.Value);
            }

            // Reached from both branches, only after HIPC.Style was added.
            convertedProperties.Add("HIPC.StyleCategory", styleCategory);

            return true;
        }

        /// <summary>
        /// Example: RemovableSpeaker converted to "HIPC.RemovableSpeaker.No" needs an existing
        /// HIPC.FittingLevel, which must equal the converted FittingLevelAcoustics when that
        /// property is present and convertible. Any other speaker value needs HIPC.FittingLevel to
        /// be absent. That is what an "Undefined" HIID fitting level produces, because the
        /// enumeration mappings skip "Undefined". In that case the converted acoustics entry, if
        /// any, is added.
        /// </summary>
        internal bool ConvertFittingLevelProperties(IReadOnlyDictionary<string, object> hiidProperties,
            Dictionary<string, string> hiidInterfaceMappings,
            ref Dictionary<string, object> convertedProperties)
        {
            // It is required that:
            // HIID.EIMHardwarePlatformConfigurationKey.FittingLevel == 'Undefined' if HIID.EIMHardwarePlatformConfigurationKey.RemovableSpeaker == 'Yes'
            // HIID.EIMHardwarePlatformConfigurationKey.FittingLevel == HIID.EIMAcousticalModelKey.FittingLevelAcoustics if HIID.EIMHardwarePlatformConfigurationKey.RemovableSpeaker == 'No'
            var fittingLevelAlreadySet = convertedProperties.TryGetValue<string>("HIPC.FittingLevel", out var fittingLevel);
            // The default pair has a null key and value. It is read only when
            // isFittingLevelAcousticsInHiid is true, and that flag guarantees
            // TryConvertHiidEnumerationProperty has filled it.
            KeyValuePair<string, object> convertedFittingLevelAcoustics = default;
            var isFittingLevelAcousticsInHiid = hiidProperties.TryGetValue<string>("HIID.EIMAcousticalModelKey.FittingLevelAcoustics", out var fittingLevelAcousticsHiid)
                                                && TryConvertHiidEnumerationProperty("HIID.EIMAcousticalModelKey.FittingLevelAcoustics", fittingLevelAcousticsHiid,
                                                    hiidInterfaceMappings, out convertedFittingLevelAcoustics);

            // The entry must already exist, usually from ConvertStandardProperties. Only the exact
            // value "HIPC.RemovableSpeaker.No" takes the first branch; every other value is
            // treated as a removable speaker.
            if (!convertedProperties.TryGetValue<string>("HIPC.RemovableSpeaker", out string? removableSpeaker))
            {
                Logger?.LogWarning("The HIID property 'HIID.EIMHardwarePlatformConfigurationKey.RemovableSpeaker' does not exist in the input or has an invalid value.");
                return false;
            }

            if (removableSpeaker == "HIPC.RemovableSpeaker.No")
            {
                if (!fittingLevelAlreadySet)
                {
                    Logger?.LogWarning("The HIID property 'HIID.EIMHardwarePlatformConfigurationKey.FittingLevel' does either not exist in the input or has an invalid value.");
                    return false;
                }
                // If the acoustics property is missing or does not convert, no comparison is made
                // and the existing fitting level is accepted.
                if (isFittingLevelAcousticsInHiid && (convertedFittingLevelAcoustics.Value as string) != fittingLevel)
                {
                    Logger?.LogWarning($"The converted fitting level value for 'HIID.EIMHardwarePlatformConfigurationKey.FittingLevel' ({fittingLevel}) does not match the converted fitting level for 'HIID.EIMAcousticalModelKey.FittingLevelAcoustics' ({convertedFittingLevelAcoustics.Value}).");
                    return false;
                }
            }
            // Removable speaker is true, so the fitting level must be Undefined
            else
            {
                if (fittingLevelAlreadySet)
                {
                    Logger?.LogWarning("Expected the fitting level value for 'HIID.EIMHardwarePlatformConfigurationKey.FittingLevel' to be 'Undefined' because 'HIID.EIMHardwarePlatformConfigurationKey.RemovableSpeaker' is 'Yes'. The converted value is '" + fittingLevel + "'.");
                    return false;
                }
                if (isFittingLevelAcousticsInHiid)
                {
                    // Added only on the removable-speaker path. It throws if an entry with the
                    // same key is already present.
                    convertedProperties.Add(convertedFittingLevelAcoustics);
                }
            }
            return true;
        }

        /// <summary>
        /// Converts all hardware platform properties residing in the split-up generic model document to their
        /// respective HIPC counterparts.
        /// </summary>
        /// <param name="genericModelDoc">The combined generic model document containing the hardware platforms.</param>
        /// <param name="hiidProperties">The HIID properties reported by the instrument.</param>
        /// <param name="convertedProperties">The HIPC properties converted so far; receives the resolved hardware platform properties.</param>
        /// <param name="propertiesRequiringSpecialHandling">HIID properties requiring special handling and thus which
        /// are not convertible by direct mapping - are specified as the qualified names of the properties. (Examples:
        /// HIID.PlatformVersionInfo.ReleasePackageVersion, HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration).</param>
        internal bool ConvertHardwarePlatformProperties(XElement genericModelDoc, IReadOnlyDictionary<string, object> hiidProperties,
            ref Dictionary<string, object> convertedProperties, IEnumerable<string> propertiesRequiringSpecialHandling)
        {
            string hiidHardwarePlatformConfiguration = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration";

            if (!hiidProperties.TryGetValue<uint>(hiidHardwarePlatformConfiguration, out var hardwarePlatformConfigurationHardware))
            {
                LogMissingHiidProperty(hiidHardwarePlatformConfiguration);
                return false;
            }

            var hardwarePlatformConfigurationHardwareValue = hardwarePlatformConfigurationHardware.ToString();

            // Searches only the HardwarePlatforms of the given generic model document.
            // SingleOrDefault throws if two platforms share the Uid.
            var hardwarePlatform = genericModelDoc.Element("HardwarePlatforms")!.Elements("HardwarePlatform")
                .SingleOrDefault(platform => platform.Attribute("Uid")!.Value == hardwarePlatformConfigurationHardwareValue);

            if (hardwarePlatform == null)
            {
                LogUnresolvedHiidPropertyValue("HardwarePlatform", hiidHardwarePlatformConfiguration, hardwarePlatformConfigurationHardwareValue);
                return false;
            }

            // Added before the conformity check, so it remains in the dictionary even when the
            // method later returns false.
            convertedProperties.Add("HIPC.HardwarePlatform",
                hardwarePlatform.Attribute("Id")!.Value);

            // Collection of HIPC properties to scan for hardware platform variants
            var hiidInterfaceHipcProperties =
               RetrieveHiidInterfaceHipcProperties(genericModelDoc, propertiesRequiringSpecialHandling)
                    .ToArray();

            // Passes the resolver only converted entries whose keys are HIPC links of the
            // interface's product-model and hardware-configuration properties. Special-handling
            // properties are left out.
            var convertedHardwarePlatformProperties = convertedProperties
                .Where(x => hiidInterfaceHipcProperties.Contains(x.Key));

            // Map converted hiid platform properties to hardware platform
            var mapping = hardwarePlatformResolver.MapInstrumentToHardwarePlatform(convertedHardwarePlatformProperties, hardwarePlatform, true);

            // Add hardware platform variations not covered by the HIID interface using the platform's supported value
            var notConformingProperties = hardwarePlatform
                .Elements("Variation")
                .Select(x => x.Attribute("Id")!.Value)
                .Except(hiidInterfaceHipcProperties);

            // These are variations the platform defines but the HIID interface does not link. The
            // instrument cannot report them, so the platform's value is used instead.
            foreach (var property in notConformingProperties)
            {
                // Single requires exactly one mapping entry for each such variation. The next
                // statement's Single additionally requires the platform to offer exactly one
                // variant for it, and throws otherwise.
                var entry = mapping.Single(x => x.Variation == property);

                // Override not supported platform property with supported platform value
                entry.InstrumentVariant = new KeyValuePair<string, object>(property,
                    entry.HardwarePlatformVariants.Single());
                // Marked conforming so that the All check below does not fail on a value the
                // instrument could not report.
                entry.Conforming = true;

                convertedProperties.Add(entry.InstrumentVariant.Value);
            }

            // All is true for an empty mapping. Returns false when any interface-linked property
            // that was passed to the resolver did not conform.
            var conformsToHardwarePlatform = mapping.All(x => x.Conforming);

            if (!conformsToHardwarePlatform)
            {
                Logger?.LogWarning($"Not all hardware platform properties conform, problematic properties:\n " + Join("\n", mapping
                    .Where(m => !m.Conforming).Select(VariationMappingToString)));
            }

            return conformsToHardwarePlatform;
        }

        /// <summary>
        /// Formats one non-conforming entry for the warning, listing the instrument's value next to
        /// the platform's supported values.
        /// </summary>
        private string VariationMappingToString(VariationMapping m)
        {
            return $"{m.Variation}: (Instrument: '{m.InstrumentVariant}', Supported by hardware platform: {Join(", ", m.HardwarePlatformVariants)}";
        }

        /// <summary>
        /// Reads the HiidInterface version from the generic model's DocumentVersions and loads that
        /// interface. It then collects the HIPC-prefixed Link of each property under the
        /// EIMProductModelKey and EIMHardwarePlatformConfigurationKey entries. A property is
        /// skipped when its qualified name, e.g.
        /// "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration", is in
        /// propertiesRequiringSpecialHandling.
        /// </summary>
        internal IEnumerable<string> RetrieveHiidInterfaceHipcProperties(
            XElement genericModelDoc, 
            IEnumerable<string> propertiesRequiringSpecialHandling)
        {
            var hiidInterfaceVersion =
                Version.Parse(genericModelDoc.Element("DocumentVersions")!.Element("HiidInterface")!
                    .Attribute("Version")!.Value);

            var hiidInterface = documentRetrieval.RetrieveHiidInterface(hiidInterfaceVersion);

            var hiidEntriesToTraverse =
                new[] { "EIMProductModelKey", "EIMHardwarePlatformConfigurationKey" };

            var links = hiidInterface.Element("HIIDEntries")!.Elements("HIIDEntry")
                .Where(hiidEntry => hiidEntriesToTraverse.Contains(hiidEntry.Attribute("Name")!.Value))
                .SelectMany(hiidEntry => hiidEntry.Element("Properties")!.Elements("Property")
                    .Where(property => property.Attribute("Link") != null
                                       && property.Attribute("Link")!.Value.StartsWith("HIPC"))
                    .Select(property => new { Name = "HIID." + hiidEntry.Attribute("Name")!.Value + "." + property.Attribute("Name")!.Value, Link = property.Attribute("Link")!.Value }))
                .Where(x => !propertiesRequiringSpecialHandling.Contains(x.Name))
                .Select(x => x.Link);

            // The interface is loaded eagerly, but the link query is lazy, so each enumeration
            // reruns it; ConvertHardwarePlatformProperties materializes it once.
            return links;
        }

        /// <summary>
        /// Converts optional HIID properties to their HIPC counterparts. These can be optional because their values do not
        /// exist for all recipes or all hiid versions.
        /// </summary>
        internal void ConvertOptionalHiidProperties(Dictionary<string, object> convertedProperties, Version hiidVersion)
        {
            // If any acoustical properties are provided, but the HIID version does not yet support the attachment method,
            // then provide AttachmentMethod = None as default to make the configuration resolvable.
            if (hiidVersion < new Version(2, 2)
                && HipcModelConstants.AllAcousticsHipcProperties.Any(key => convertedProperties.ContainsKey(key)))
            {
                // Example: HIID version 2.1 with any acoustics property present gets
                // HIPC.AttachmentMethod.None, while 2.2 and later get nothing. Add throws if the
                // key already exists.
                convertedProperties.Add("HIPC.AttachmentMethod", "HIPC.AttachmentMethod.None");
            }
        }

        /// <summary>
        /// Maps "HIID.&lt;Entry&gt;.&lt;Property&gt;.&lt;Restriction&gt;" to
        /// "&lt;Link&gt;.&lt;Restriction&gt;" for every linked property, leaving out "Undefined".
        /// For example, a property RemovableSpeaker linked to "HIPC.RemovableSpeaker" with
        /// restriction "No" under entry E gives "HIID.E.RemovableSpeaker.No" →
        /// "HIPC.RemovableSpeaker.No". ToDictionary throws on duplicate keys, and each linked
        /// property needs a Restrictions element.
        /// </summary>
        public Dictionary<string, string> CreateHiidEnumerationPropertyMappings(XElement hiidInterface)
        {
            return hiidInterface.Element("HIIDEntries")!.Elements("HIIDEntry")
                .SelectMany(hiidEntry =>
                    hiidEntry.Element("Properties")!.Elements("Property")
                        .Where(property => property.Attribute("Link") != null)
                        .SelectMany(property => property.Element("Restrictions")!.Elements("Restriction")
                            .Attributes("Value")
                            .Select(restriction => restriction.Value)
                            .Where(restrictionValue => restrictionValue != "Undefined")
                            .Select(restrictionValue => new KeyValuePair<string, string>(Format($"HIID.{hiidEntry.Attribute("Name")!.Value}.{(property.Attribute("Name")!.Value)}.{restrictionValue}"),
                                Format(property.Attribute("Link")!.Value + "." + restrictionValue)))))
                .ToDictionary(x => x.Key, y => y.Value);
        }

        /// <summary>
        /// An empty string means "not resolved". The five identifier properties are resolved by
        /// numeric Uid; all others go through the interface's restrictions. A name without exactly
        /// three dot-separated parts has a null short name and takes the string path, which then
        /// returns empty.
        /// </summary>
        internal string ConvertHiidPropertyToHipcEntity(string propertyName, object propertyValue, XElement hiidInterface)
        {
            if (IsNullOrEmpty(propertyName) || (propertyValue is null))
            {
                return string.Empty;
            }

            var propertyShortName = GetHiidPropertyShortName(propertyName);
            if ((propertyShortName == "InternalInstrumentBrand")
                || (propertyShortName == "InternalInstrumentModel")
                || (propertyShortName == "GenericModel")
                || (propertyShortName == "HardwarePlatformConfiguration")
                || (propertyShortName == "Style"))
            {
                return ResolveHipcEntityFromUintHiidProperty(propertyName, propertyValue);
            }

            return ResolveHipcEntityFromStringHiidProperty(propertyName, propertyValue, hiidInterface);
        }

        private string ResolveHipcEntityFromUintHiidProperty(string propertyName, object propertyValue)
        {
            // Converted to text because every Uid comparison below is string-based.
            var hiidValue = propertyValue.ToString();

            switch (GetHiidPropertyShortName(propertyName))
            {
                case "InternalInstrumentBrand":
                    // FirstOrDefault is used because a brand repeats under many models; the first
                    // match's Id is returned.
                    return documentRetrieval.RetrieveFullPortfolioDocument()
                                .Elements("GenericModel")
                                .Elements("InternalInstrumentModel")
                                .Elements("InternalInstrumentBrand")
                                .FirstOrDefault(p => p.Attribute("Uid")!.Value == hiidValue)
                                ?.Attribute("Id")!.Value
                            ?? string.Empty;
                case "InternalInstrumentModel":
                    return documentRetrieval.RetrieveFullPortfolioDocument()
                                .Elements("GenericModel")
                                .Elements("InternalInstrumentModel")
                                .FirstOrDefault(p => p.Attribute("Uid")!.Value == hiidValue)
                                ?.Attribute("Id")!.Value
                            ?? string.Empty;
                case "HardwarePlatformConfiguration":
                    // The hardware values document names its elements after HIPC properties, and
                    // each holds the Uid and Id of one value.
                    return documentRetrieval.RetrieveHardwareValuesDocument().Elements("HIPC.HardwarePlatform")
                                .SingleOrDefault(x => x.Attribute("Uid")!.Value == hiidValue)
                                ?.Attribute("Id")!.Value
                            ?? string.Empty;
                case "GenericModel":
                    return documentRetrieval.RetrieveHardwareValuesDocument().Elements("HIPC.GenericModel")
                        .SingleOrDefault(x => x.Attribute("Uid")!.Value == hiidValue)
                        ?.Attribute("Id")!.Value
                            ?? string.Empty;
                case "Style":
                    return documentRetrieval.RetrieveStyleRelationsDocument()
                        .Elements("Style")
                        .SingleOrDefault(x => x.Attribute("Uid")!.Value == hiidValue)
                        ?.Attribute("Id")!.Value
                            ?? string.Empty;
                default:
                    // ConvertHiidPropertyToHipcEntity routes only the five handled names here, so
                    // this is reached only by a call from elsewhere with another name.
                    throw new ArgumentException(
                        $"{nameof(ResolveHipcEntityFromUintHiidProperty)}(): Don't know how to convert '" + propertyName + "' - no matching HIPC entity exists.");
            }
        }

        /// <summary>
        /// Returns "&lt;Link&gt;.&lt;Value&gt;" only when the entry and property exist, the value
        /// is a string listed among its Restrictions, and it is not "Undefined". For example, "No"
        /// for a property linked to "HIPC.RemovableSpeaker" gives "HIPC.RemovableSpeaker.No".
        /// </summary>
        private static string ResolveHipcEntityFromStringHiidProperty(string propertyName, object propertyValue, XElement hiidInterface)
        {
            var propertyShortName = GetHiidPropertyShortName(propertyName);
            var propertyEntryName = GetHiidPropertyEntryName(propertyName);

            // If the entry is missing, the null-conditional makes the whole lookup null instead of
            // throwing. Duplicate entry or property names make SingleOrDefault throw.
            var attribute = hiidInterface.Element("HIIDEntries")!
                .Elements("HIIDEntry")
                .SingleOrDefault(e => e.Attribute("Name")!.Value == propertyEntryName)?
                .Element("Properties")!.Elements("Property")
                .SingleOrDefault(p => p.Attribute("Name")!.Value == propertyShortName);

            if (attribute == null)
            {
                return string.Empty;
            }

            // Non-string values, such as uint identifiers, fall through to an empty result.
            if (propertyValue is string stringValue)
            {
                var qualifiedName = attribute.Attribute("Link")?.Value;
                if (qualifiedName == null)
                {
                    return string.Empty;
                }

                // The returned value equals stringValue; the lookup only confirms that the value
                // is a listed restriction.
                var value = attribute.Element("Restrictions")?
                    .Elements("Restriction")
                    .SingleOrDefault(e => e.Attribute("Value")?.Value == stringValue)
                    ?.Attribute("Value")!.Value;

                if (value == null || value == "Undefined")
                {
                    return string.Empty;
                }

                return Format(qualifiedName + "." + value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts any property whose value is one of the defined HIID enumeration values (dictated by the hiidInterfaceMappings dictionary).
        /// </summary>
        private static bool TryConvertHiidEnumerationProperty(string? name, string? value, Dictionary<string, string> hiidInterfaceMappings, out KeyValuePair<string, object> hipcProperty)
        {
            // An empty name or value never converts, so properties holding an empty string are
            // skipped.
            if (IsNullOrEmpty(name) || IsNullOrEmpty(value))
            {
                hipcProperty = default;
                return false;
            }

            // The key is built in the same form as CreateHiidEnumerationPropertyMappings keys,
            // e.g. "HIID.E.RemovableSpeaker" + "." + "No".
            if (hiidInterfaceMappings.TryGetValue(name + "." + value, out string? qualifiedName))
            {
                hipcProperty = qualifiedName.CreateStringKeyValue();
                return true;
            }

            hipcProperty = default;
            return false;
        }

        #region Static helpers

        /// <summary>
        /// "HIID.EIMProductModelKey.Style" gives "Style". Names with two or four parts give null.
        /// </summary>
        private static string? GetHiidPropertyShortName(string hiidPropertyQualifiedName)
        {
            var splitName = hiidPropertyQualifiedName.Split('.');
            return splitName.Length == 3
                ? splitName[2]
                : null;
        }

        /// <summary>
        /// Uses the same three-part rule: "HIID.EIMProductModelKey.Style" gives
        /// "EIMProductModelKey".
        /// </summary>
        private static string? GetHiidPropertyEntryName(string hiidPropertyQualifiedName)
        {
            var splitName = hiidPropertyQualifiedName.Split('.');
            return splitName.Length == 3
                ? splitName[1]
                : null;
        }

        #endregion

        #region Logging helpers

        private void LogMissingHiidProperty(string name)
        {
            Logger?.LogWarning("No HIID property defined for '" + name + "'");
        }

        /// <summary>
        /// Shared warning for a HIID value that exists but matches no HIPC entity; resolveName
        /// names the entity that was being looked up.
        /// </summary>
        private void LogUnresolvedHiidPropertyValue(string resolveName, string hiidProperty, string hiidPropertyValue)
        {
            Logger?.LogWarning($"{resolveName} could not be resolved using the HIID property: '{hiidProperty} with value: '{hiidPropertyValue}'");
        }

        #endregion
    }
}
