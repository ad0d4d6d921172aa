/*
 * Builds a HIPC HearingDeviceConfiguration from raw HIID values read off a device. It returns null
 * whenever a step cannot map the input, and throws only on empty input.
 * CreateBrandedInstrumentFromHiidProperties runs the steps in a fixed order, and all of them add
 * to one convertedProperties dictionary. The portfolio first yields the model, brand, generic
 * model and release package. The generic model document then picks the HIID interface used to
 * decode enumerations, and standard properties are converted. Style properties and the hardware
 * platform, with its implied variations, are added last. A result covered by branding restrictions
 * is dropped.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Syrora.MpConfig.Core;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using System;
using Syrora.MpConfig.Extensions;

namespace Syrora.MpConfig.HipcModel;

[Export(typeof(IPhoenixAccessSupport), IsSingleton = true)]
public class PhoenixAccessSupport : IPhoenixAccessSupport
{
    private readonly ILoggerFactory? loggerFactory;
    private readonly DocumentRetrieval documentRetrieval;
    private readonly HardwarePlatformResolver hardwarePlatformResolver;
    private readonly BrandingRestrictions brandingRestrictions;
    private readonly HiidToHipcConversion hiidToHipcConversion;

    [ImportingConstructor]
    public PhoenixAccessSupport(
        DocumentRetrieval documentRetrieval,
        HardwarePlatformResolver hardwarePlatformResolver,
        BrandingRestrictions brandingRestrictions,
        HiidToHipcConversion hiidToHipcConversion,
        [Instance(IsOptional = true)] ILoggerFactory? loggerFactory)
    {
        this.loggerFactory = loggerFactory;
        this.documentRetrieval = documentRetrieval;
        this.hardwarePlatformResolver = hardwarePlatformResolver;
        this.brandingRestrictions = brandingRestrictions;
        this.hiidToHipcConversion = hiidToHipcConversion;
    }

    public HearingDeviceConfiguration? CreateBrandedInstrumentFromHiidProperties(IReadOnlyDictionary<string, object> hiidProperties)
    {
        using var performance = loggerFactory?.CreatePerformanceSensor(nameof(PhoenixAccessSupport), nameof(CreateBrandedInstrumentFromHiidProperties));

        // Missing input is treated as a caller error and throws; input that merely fails to map
        // yields null instead.
        if (hiidProperties == null || !hiidProperties.Any())
        {
            throw new ArgumentException("The hiid properties do not contain any properties", nameof(hiidProperties));
        }

        var convertedProperties = new Dictionary<string, object>();
        // Must run first, because the three reads below expect the keys it adds.
        if (!ConvertModelProperties(hiidProperties, ref convertedProperties))
        {
            return null;
        }

        string internalInstrumentModel = convertedProperties.GetValue<string>("HIPC.InternalInstrumentModel");
        Version releasePackageVersion = convertedProperties.GetValue<Version>("ReleasePackageVersion");
        string genericModel = convertedProperties.GetValue<string>("HIPC.GenericModel");

        var genericModelDoc = documentRetrieval.RetrieveGenericModelDocument(genericModel, releasePackageVersion);
        // The HIID interface version comes from the generic model document, so each generic
        // model's device values are decoded against the interface that model declares.
        Version hiidInterfaceRequired = Version.Parse(genericModelDoc.Element("DocumentVersions").Element("HiidInterface").Attribute("Version").Value);
        var hiidInterface = documentRetrieval.RetrieveHiidInterface(hiidInterfaceRequired);
        var hipcToHiidPropertyMappings = hiidToHipcConversion.CreateHiidEnumerationPropertyMappings(hiidInterface);
        // The style entry is resolved separately by ResolveStyleProperties. The same array also
        // filters which HIPC properties take part in hardware platform matching.
        string[] propertiesRequiringSpecialHandling = new[] { "HIID.EIMAcousticalModelKey.FittingLevelAcoustics", "HIID.EIMProductModelKey.Style" };

        hiidToHipcConversion.ConvertStandardProperties(hiidProperties, hipcToHiidPropertyMappings, ref convertedProperties,
            propertiesRequiringSpecialHandling.Union(HipcModelConstants.AllAcousticsHiidProperties));
        // Style resolution runs before the platform step so that the style keys are already in
        // convertedProperties when platform matching filters them. The acoustical model document
        // is chosen by the internal model and release package resolved above.
        if (!ResolveStyleProperties(hiidProperties, hiidInterface, ref convertedProperties, documentRetrieval.RetrieveAcousticalModelDocument(internalInstrumentModel, releasePackageVersion)))
        {
            return null;
        }

        if (!ConvertHardwarePlatformProperties(genericModelDoc, hiidProperties, ref convertedProperties, propertiesRequiringSpecialHandling, hiidInterface))
        {
            return null;
        }

        var brandedInstrument = new HearingDeviceConfiguration().WithProperties(convertedProperties);
        // A restricted instrument is reported as null, the same as an unmappable one.
        return brandingRestrictions.IsBrandingRestrictedInstrument(brandedInstrument) ? null : brandedInstrument;
    }

    private bool ConvertModelProperties(IReadOnlyDictionary<string, object> hiidProperties, ref Dictionary<string, object> convertedProperties)
    {
        // Both the model uid and the device release version are required; without either, nothing
        // is added and the caller returns null.
        if (!hiidProperties.TryGetValue("HIID.EIMProductModelKey.InternalInstrumentModel", out uint instrumentModelHardwareValue) ||
            !hiidProperties.TryGetValue("HIID.PlatformVersionInfo.ReleasePackageVersion", out Version hiidReleasePackageVersion))
        {
            return false;
        }

        // The numeric uid is compared as decimal text, e.g. 1234 matches Uid="1234".
        string internalInstrumentModelHardwareValue = instrumentModelHardwareValue.ToString();
        // SingleOrDefault throws if two models share a uid. No match leaves null, which the next
        // line carries through to a false result.
        var internalInstrumentModel = documentRetrieval.RetrieveFullPortfolioDocument().Elements("GenericModel").Elements("InternalInstrumentModel").SingleOrDefault(pm => pm.Attribute("Uid")?.Value == internalInstrumentModelHardwareValue);
        // Each listed package is compared with MajorMinorEquals, so the device version need not
        // equal the listed one exactly.
        var releaseVersion = internalInstrumentModel?.Elements("ReleasePackage").SingleOrDefault(rp => hiidReleasePackageVersion.MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value)));
        if (releaseVersion is null)
        {
            return false;
        }

        // The stored version is the portfolio's listed version, not the one reported by the
        // device.
        Version releasePackageVersion = new(releaseVersion.Attribute("ReleasePackageVersion").Value);
        convertedProperties.Add("HIPC.InternalInstrumentModel", internalInstrumentModel.Attribute("Id").Value);
        convertedProperties.Add("HIPC.InternalInstrumentBrand", internalInstrumentModel.Element("InternalInstrumentBrand").Attribute("Id").Value);
        convertedProperties.Add("ReleasePackageVersion", releasePackageVersion);
        // The generic model is the portfolio parent element of the matched internal instrument
        // model.
        convertedProperties.Add("HIPC.GenericModel", internalInstrumentModel.Parent.Attribute("Id").Value);
        return true;
    }

    internal bool ConvertHardwarePlatformProperties(XElement genericModelDoc, IReadOnlyDictionary<string, object> hiidProperties, ref Dictionary<string, object> convertedProperties, IEnumerable<string> propertiesRequiringSpecialHandling, XElement hiidInterface)
    {
        // First get platform type from value on input 
        string hardwarePlatformProperty = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration";
        // A missing platform value or one that converts to null or empty ends the conversion with
        // false.
        string? hardwarePlatform = hiidProperties.TryGetValue(hardwarePlatformProperty, out uint hardwarePlatformUintValue) ? hiidToHipcConversion.ConvertHiidPropertyToHipcEntity(hardwarePlatformProperty, hardwarePlatformUintValue, hiidInterface) : string.Empty;
        if (string.IsNullOrEmpty(hardwarePlatform))
        {
            return false;
        }
        convertedProperties.Add("HIPC.HardwarePlatform", hardwarePlatform);

        // Filter to only include properties supported by the hiid part of the genericModel doc.
        var hiidInterfaceHipcProperties = hiidToHipcConversion.RetrieveHiidInterfaceHipcProperties(genericModelDoc, propertiesRequiringSpecialHandling).ToArray();
        // Keeps only the keys the generic model's HIID section supports, so unrelated properties
        // do not affect platform matching.
        var convertedPropertiesSupportedByGenericModelDoc = convertedProperties.Where(x => hiidInterfaceHipcProperties.Contains(x.Key));

        // Find hw restrictions based on platform and updated instrument model
        var hardwarePlatformDoc = genericModelDoc.Element("HardwarePlatforms").Elements("HardwarePlatform").SingleOrDefault(platform => platform.Attribute("Id").Value == hardwarePlatform);
        if (hardwarePlatformDoc is null)
        {
            return false;
        }
        var instrumentFeaturesSupportedByHardwarePlatform = hardwarePlatformResolver.MapInstrumentToHardwarePlatform(convertedPropertiesSupportedByGenericModelDoc, hardwarePlatformDoc, useStrictMatching: false);
        // A single non-conforming feature rejects the whole instrument, even with non-strict
        // matching.
        if (instrumentFeaturesSupportedByHardwarePlatform.Any(x => !x.Conforming))
        {
            return false;
        }

        // Add {variationTypeId -> variationItemId} to the convertedProperties if:
        // The instrument does not have the variation property AND only 1 variation is supported in the platform.
        var missingVariations = instrumentFeaturesSupportedByHardwarePlatform.Where(m => !m.InstrumentVariant.HasValue && m.HardwarePlatformVariants.Length == 1);
        // For example, if a variation is unset and the platform offers one variant, that variant
        // is added; if it offers two, it stays unset.
        convertedProperties.AddRange(missingVariations.Select(v => new KeyValuePair<string, object>(v.Variation, v.HardwarePlatformVariants.Single())));

        return true;
    }

    internal bool ResolveStyleProperties(IReadOnlyDictionary<string, object> hiidProperties, XElement hiidInterface, ref Dictionary<string, object> convertedProperties, XElement acousticalModel)
    {
        string styleProperty = "HIID.EIMProductModelKey.Style";
        // Same decode pattern as the platform value: a missing or unmappable style fails the
        // resolution.
        string? styleFromInput = hiidProperties.TryGetValue(styleProperty, out uint styleUintValue) ? hiidToHipcConversion.ConvertHiidPropertyToHipcEntity(styleProperty, styleUintValue, hiidInterface) : string.Empty;
        if (string.IsNullOrEmpty(styleFromInput))
        {
            return false;
        }

        // Added before the later checks can fail; any failure makes the caller return null, so a
        // partial dictionary is never used.
        convertedProperties.Add("HIPC.Style", styleFromInput);

        var styles = documentRetrieval.RetrieveStyleRelationsDocument();
        // The style relations document maps a style Id to its audiological style; an unknown style
        // leaves null and fails below.
        var genericStyle = styles.Elements("Style").SingleOrDefault(s => s.Attribute("Id").Value == styleFromInput);

        string? audiologicalStyle = genericStyle?.Element("AudiologicalStyle").Attribute("Id").Value;
        if (string.IsNullOrEmpty(audiologicalStyle))
        {
            return false;
        }

        // The category comes from the instrument's own acoustical model, so the same audiological
        // style can fall into different categories for different models.
        string? styleCategory = acousticalModel.Element("StyleRelations").Elements("AudiologicalStyle").SingleOrDefault(a => a.Attribute("Id").Value == audiologicalStyle)?.Attribute("StyleCategory").Value;
        if (string.IsNullOrEmpty(styleCategory))
        {
            return false;
        }

        // StyleCategory and AudiologicalStyle are property in the instrument configuration in HIPC
        if (!convertedProperties.TryGetValue("HIPC.AudiologicalStyle", out string p_audiologicalStyle))
        {
            convertedProperties.Add("HIPC.AudiologicalStyle", audiologicalStyle);
        }
        else if (p_audiologicalStyle != audiologicalStyle)
        {
            return false;
        }

        if (!convertedProperties.TryGetValue("HIPC.StyleCategory", out string p_styleCategory))
        {
            convertedProperties.Add("HIPC.StyleCategory", styleCategory);
        }
        else if (p_styleCategory != styleCategory)
        {
            return false;
        }

        return true;
    }
}
