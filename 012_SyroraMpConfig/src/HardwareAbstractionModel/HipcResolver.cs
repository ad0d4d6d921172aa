/*
 * Resolves ES platform target ids, generic model ids and hardware platform ids from XML documents
 * supplied by DocumentRetrieval, logging problems through an optional logger. Hardware platform
 * resolution runs in stages: the instrument's internal instrument model and release package
 * version select a generic model in the full portfolio, that model's document lists
 * HardwarePlatform elements, and the platform whose every Variation the instrument's properties
 * satisfy is chosen. Failed lookups log and return null, except ResolveHardwarePlatformId, which
 * logs and throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Extensions;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig.HardwareAbstractionModel
{
    [Export(new[] { typeof(HipcResolver) }, IsSingleton = true)]
    public class HipcResolver
    {
        private readonly DocumentRetrieval documentRetrieval;
        // May be null; Logger then stays null and every log call is skipped.
        private readonly ILoggerFactory? loggerFactory;
        private ILogger? logger;

        // Created on first use and cached in logger.
        private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<HipcResolver>();

        [ImportingConstructor]
        public HipcResolver(DocumentRetrieval configuration, [Instance(IsOptional = true)] ILoggerFactory? loggerFactory)
        {
            this.documentRetrieval = configuration;
            this.loggerFactory = loggerFactory;
        }

        #region EsPlatformTarget

        // The integer Uid is compared as a string, so 7 matches Uid="7"; no match gives null and
        // duplicates make SingleOrDefault throw.
        public string? GetEsPlatformTargetIdFromUid(Version hiidVersion, int esPlatformTargetUid)
        {
            var xmlDocument = documentRetrieval.RetrieveESPlatformTargetsDocument(hiidVersion);
            var definition = xmlDocument.Elements("ESPlatformTarget")
                .SingleOrDefault(x => x.Attribute("Uid").Value == esPlatformTargetUid.ToString());

            return definition?.Attribute("Id").Value;
        }

        // Succeeds only when the document lists exactly one ESPlatformTarget; a missing document,
        // zero targets or two or more each log a warning and return null.
        public string? TryResolveSingleEsPlatformTargetIdFromHiidVersion(Version hiidVersion)
        {
            var esPlatformTargets = documentRetrieval.RetrieveESPlatformTargetsDocument(hiidVersion)?.Elements("ESPlatformTarget");
            if (esPlatformTargets is null || !esPlatformTargets.Any())
            {
                Logger?.LogWarning(string.Format(CultureInfo.InvariantCulture, "Hiid version '{0}' is not supported.", hiidVersion));
                return null;
            }

            if (esPlatformTargets.Count() > 1)
            {
                Logger?.LogWarning(string.Format(CultureInfo.InvariantCulture, "Hiid version '{0}' supports more than one EsPlatformTarget, please use overload taking (Version,EsPlatformTarget).", hiidVersion));
                return null;
            }

            return esPlatformTargets.Single().Attribute("Id").Value;
        }

        #endregion

        public string ResolveGenericModelId(string internalInstrumentModel, Version releasePackageVersion)
        {
            var portfolioDocument = documentRetrieval.RetrieveFullPortfolioDocument();
            // A GenericModel matches when one of its InternalInstrumentModel children has the
            // given Id and a ReleasePackage whose ReleasePackageVersion attribute satisfies
            // MajorMinorEquals with the requested version.
            var genericModel = portfolioDocument.Elements("GenericModel").SingleOrDefault(
               gm => gm.Elements("InternalInstrumentModel").Any(
                    iim => (iim.Attribute("Id").Value == internalInstrumentModel) && iim.Elements("ReleasePackage").Any(rp => releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value)))));

            // No match is logged and returned as null, which ResolveHardwarePlatformId turns into
            // an exception.
            if (genericModel is null)
            {
                Logger?.LogError($"No GenericModel defined for InternalInstrumentModelId: '{internalInstrumentModel}', with release package version: '{releasePackageVersion}'");
                return null;
            }

            return genericModel.Attribute("Id").Value;
        }

        public string ResolveHardwarePlatformId(HearingDeviceConfiguration instrument)
        {
            var genericModel = ResolveGenericModelId(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());

            if (string.IsNullOrEmpty(genericModel))
            {
                var invalidOperationException = new ArgumentException($"Unable to resolve GenericModel from InternalInstrumentModel: '{instrument.InternalInstrumentModel()}', ReleasePackageVersion: '{instrument.ReleasePackageVersion()}'");
                Logger?.LogError(invalidOperationException.GetDetailedException(0));
                throw invalidOperationException;
            }

            var section = GetHardwarePlatformSection(instrument, genericModel);

            if (section == null)
            {
                var argumentException = new ArgumentException(
                    "The provided HipcConfiguration can't be mapped to a hardware platform definition. Please check the HipcConfiguration", nameof(instrument));
                Logger?.LogError(argumentException.GetDetailedException(0));
                throw argumentException;
            }

            return section.Attribute("Id").Value;
        }

        // Returns null when the generic-model document or its HardwarePlatforms element is
        // missing, or no platform fits; two fitting platforms make SingleOrDefault throw.
        private XElement? GetHardwarePlatformSection(HearingDeviceConfiguration instrument, string genericModel)
        {
            // The document is chosen by the instrument's own release package version.
            var hardwarePlatforms = documentRetrieval.RetrieveGenericModelDocument(genericModel, instrument.ReleasePackageVersion())?.Element("HardwarePlatforms");

            hardwarePlatforms?.Elements("HardwarePlatform")
                .OrderByDescending(platform => InstrumentCountHardwarePlatformMatches(instrument, platform))
                .ToList();

            return hardwarePlatforms?.Elements("HardwarePlatform")
                .SingleOrDefault(platform => InstrumentMatchesHardwarePlatform(instrument, platform));
        }

        // Counts how many of a platform's variations the instrument satisfies, using the same
        // per-variation test as InstrumentMatchesHardwarePlatform.
        private static int InstrumentCountHardwarePlatformMatches(HearingDeviceConfiguration instrument, XElement platform)
        {
            return platform.Elements("Variation").Count(variation => VariationSatisfiedByInstrument(
                    variation.Attribute("Id").Value,
                    variation.Element("Variants").Elements("Variant").Select(x => x.Attribute("Id").Value),
                    instrument));
        }

        // Every variation must hold, so a platform with no Variation elements matches any
        // instrument; each Variation needs a Variants child, since Element is dereferenced
        // directly.
        private static bool InstrumentMatchesHardwarePlatform(HearingDeviceConfiguration instrument, XElement platform)
        {
            return platform.Elements("Variation").All(variation => VariationSatisfiedByInstrument(
                variation.Attribute("Id").Value,
                variation.Element("Variants").Elements("Variant").Select(x => x.Attribute("Id").Value),
                instrument));
        }

        // With variants {"A","B"}, a property keyed by the variation Id with value "B" matches; a
        // non-string value becomes null through as and never matches.
        private static bool VariationSatisfiedByInstrument(string variation, IEnumerable<string> variants, HearingDeviceConfiguration instrument)
        {
            // The fitting-level variation counts as satisfied for removable-speaker and CROS
            // devices; otherwise it is checked like any other.
            if (variation == "HIPC.FittingLevel")
            {
                if (instrument.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes" || instrument.IsCrosDevice())
                {
                    return true;
                }
            }

            return instrument.Properties.Any(property => property.Key == variation && variants.Contains(property.Value as string));
        }
    }
}
