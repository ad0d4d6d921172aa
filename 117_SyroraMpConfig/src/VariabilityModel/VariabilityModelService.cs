/*
 * Answers variant, property and program-template queries by reading XML configuration documents
 * from a backend reader and resolving one named variation against them. Each public query checks
 * its inputs and fetches the document it needs: the brand-level FSVM document, the per-model FVM
 * or PTM document, or one template inside the PTM. ResolveVariation then collects the variation's
 * variants, applies branding overrides or restrictions and, when asked, the variation's rules, and
 * prefixes each result. Per-model documents are found through the generic-model id that the full
 * portfolio document maps from the instrument model and release package major.minor, and each one
 * is checked against that id and version before it is cached. Small LRU caches keyed by model and
 * major.minor hold the per-model documents and branding restrictions, while the portfolio and FSVM
 * documents sit in single fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Extensions;

namespace Syrora.MpConfig.VariabilityModel
{
    public class VariabilityModelService : IQueryVariabilityModel
    {
        /// <summary>
        /// Read only when the dedicated provider gives no NumberOfCachedModels, and only used if
        /// its text parses as an int.
        /// </summary>
        private const string ConfigurationFileModelsCacheKey = "NumberOfCachedModels";
        /// <summary>
        /// Capacity given to every LRU cache when neither provider supplies a count.
        /// </summary>
        private const int DefaultNumberOfCachedModels = 2;
        /// <summary>
        /// Fallback configuration key, used when IBrandInfoProvider is null or returns null for the
        /// brand.
        /// </summary>
        private const string ConfigurationFileApplicationBrandKey = "ApplicationBrand";
        private const string ConfigurationFileCustomerKey = "Customer";
        /// <summary>
        /// Set once in the constructor and never changed, so the FSVM document they select can be
        /// kept for the life of the service.
        /// </summary>
        private string customer;
        private string applicationBrand;

        private readonly ILoggerFactory loggerFactory;
        private ILogger? logger;
        /// <summary>
        /// Created on first use; with a null factory it stays null, which is why every log call
        /// goes through ?.
        /// </summary>
        private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<VariabilityModelService>();

        /// <summary>
        /// Holds FVM documents keyed by model and major.minor version, so builds of one release
        /// share an entry.
        /// </summary>
        private SmallLruCache<ModelDependentDocumentLookup, XElement> variabilityModelCache;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> programTemplatesCache;

        /// <summary>
        /// Filled lazily on the first portfolio lookup, or replaced by the updater's
        /// DocumentUpdated event; it is never evicted.
        /// </summary>
        private XElement FullPortfolioCache;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> genericModelCache;
        /// <summary>
        /// Holds the first FSVM document found; the brand and customer it was built from never
        /// change, so one slot is enough.
        /// </summary>
        private XElement fsvmCache;

        /// <summary>
        /// Keyed by the full internal instrument model string and not by version; the value is
        /// whatever TryRetrieveDocument returned for that model.
        /// </summary>
        private SmallLruCache<string, XElement> brandingRestrictionsCache;
        private IConfigurationBackendReaderService BackendReaderService { get; }
        private IVariabilityModelServiceConfigurationProvider VariabilityServiceConfigurationProvider { get; }
        private IServiceConfigurationProvider ServiceConfigurationProvider { get; }

        /// <summary>
        /// Only the backend reader is required; every other argument may be null and is then
        /// skipped or replaced by a fallback or default.
        /// </summary>
        public VariabilityModelService(IConfigurationBackendReaderService backendReaderService,
            IConfigurationBackendUpdaterService configurationBackendUpdaterServiceService,
            IVariabilityModelServiceConfigurationProvider variabilityServiceConfigurationProvider,
            IBrandInfoProvider brandInfoProvider,
            IServiceConfigurationProvider serviceConfigurationProvider,
            ILoggerFactory loggerFactory)
        {
            // Assigned before the null check so that Logger can already log the argument error
            // thrown below.
            this.loggerFactory = loggerFactory;
            BackendReaderService = backendReaderService;
            if (BackendReaderService == null)
            {
                var exception = new ArgumentException("ConfigurationBackend Service can't be null", nameof(backendReaderService));
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            VariabilityServiceConfigurationProvider = variabilityServiceConfigurationProvider;
            ServiceConfigurationProvider = serviceConfigurationProvider;

            // Runs after both configuration providers are assigned, because
            // GetNumberOfCachedModels reads them.
            InitializeCaching(GetNumberOfCachedModels());
            InitializeBrandInfo(brandInfoProvider, serviceConfigurationProvider);

            if (configurationBackendUpdaterServiceService != null)
            {
                // The handler swaps in the new portfolio so that later generic-model id lookups
                // use it; documents already in the per-model caches stay as they are, and other
                // document ids are ignored.
                configurationBackendUpdaterServiceService.DocumentUpdated += (documentId, version, document) =>
                {
                    if (documentId == "HearingSystemConfiguration.FullPortfolio")
                    {
                        FullPortfolioCache = document;
                    }
                };
            }
        }

        private void InitializeBrandInfo(IBrandInfoProvider brandInfoProvider, IServiceConfigurationProvider serviceConfigurationProvider)
        {
            // A value from the brand provider wins; the configuration key is used only when that
            // is null. If both give null, any later FSVM query throws.
            applicationBrand = brandInfoProvider?.ApplicationBrand ?? serviceConfigurationProvider?.LookupValue(ConfigurationFileApplicationBrandKey);
            customer = brandInfoProvider?.Customer ?? serviceConfigurationProvider?.LookupValue(ConfigurationFileCustomerKey);
        }

        private int GetNumberOfCachedModels()
        {
            // Precedence: the dedicated provider first, then the configuration key, then the
            // default.
            var configuredNumberOfCachedModels = VariabilityServiceConfigurationProvider?.NumberOfCachedModels;
            if (configuredNumberOfCachedModels == null)
            {
                if (int.TryParse(ServiceConfigurationProvider?.LookupValue(ConfigurationFileModelsCacheKey), out var value))
                {
                    configuredNumberOfCachedModels = value;
                }
            }

            // Examples: provider gives -3, result 0; provider null and key "5", result 5; provider
            // null and key "abc", result 2.
            return configuredNumberOfCachedModels != null ? Math.Max(configuredNumberOfCachedModels.Value, 0) : DefaultNumberOfCachedModels; // setting cache to zero should cache nothing
        }

        private void InitializeCaching(int numberOfCachedModels)
        {
            // All four caches get the same capacity.
            genericModelCache = new("GenericModel Cache", numberOfCachedModels, loggerFactory);
            variabilityModelCache = new("VariabilityModel Cache", numberOfCachedModels, loggerFactory);
            programTemplatesCache = new("ProgramTemplates Cache", numberOfCachedModels, loggerFactory);
            brandingRestrictionsCache = new("BrandingRestrictions Cache", numberOfCachedModels, loggerFactory);
        }

        /// <summary>
        /// On a miss, resolves the generic-model id from the portfolio, fetches its FVM document,
        /// validates it and caches it. For example, a request for 1.4.7 after one for 1.4.2 hits
        /// the same entry.
        /// </summary>
        private XElement GetVariabilityModelDocument(string internalInstrumentModel, Version releasePackageVersion)
        {
            var key = new ModelDependentDocumentLookup(internalInstrumentModel, releasePackageVersion);
            if (!variabilityModelCache.TryGet(key, out var variabilityModel))
            {
                var genericModelId = GetGenericModelId(key.InternalInstrumentModel, key.ReleasePackageVersion);
                variabilityModel = BackendReaderService.RetrieveDocument($"{genericModelId.Parts(2)}.FVM", key.ReleasePackageVersion);
                // Validation runs before Add, so a document that fails the check throws and is
                // never cached.
                ValidateDocument(variabilityModel, genericModelId, key.ReleasePackageVersion);
                variabilityModelCache.Add(key, variabilityModel);
            }
            return variabilityModel;
        }

        /// <summary>
        /// Same miss path as the FVM lookup, but for the PTM document that holds the program
        /// templates.
        /// </summary>
        private XElement GetProgramTemplatesDocument(string internalInstrumentModel, Version releasePackageVersion)
        {
            var key = new ModelDependentDocumentLookup(internalInstrumentModel, releasePackageVersion);
            if (!programTemplatesCache.TryGet(key, out var programTemplates))
            {
                var genericModelId = GetGenericModelId(key.InternalInstrumentModel, key.ReleasePackageVersion);
                programTemplates = BackendReaderService.RetrieveDocument($"{genericModelId.Parts(2)}.PTM", key.ReleasePackageVersion);
                ValidateDocument(programTemplates, genericModelId, key.ReleasePackageVersion);
                programTemplatesCache.Add(key, programTemplates);
            }
            return programTemplates;
        }

        private XElement GetFullPortfolioDocument()
        {
            // The portfolio document is fetched without a version and then kept until the updater
            // replaces it.
            return FullPortfolioCache ??= BackendReaderService.RetrieveDocument("HearingSystemConfiguration.FullPortfolio");
        }

        /// <summary>
        /// Uses its own validator because the generic model document carries its id as a root
        /// attribute, not in metadata.
        /// </summary>
        private XElement GetGenericModelDocument(HearingDeviceConfiguration instrument)
        {
            var key = new ModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            if (!genericModelCache.TryGet(key, out var genericModel))
            {
                var genericModelId = GetGenericModelId(key.InternalInstrumentModel, key.ReleasePackageVersion);
                genericModel = BackendReaderService.RetrieveDocument($"{genericModelId.Parts(2)}.GenericModel", key.ReleasePackageVersion);
                ValidateGenericModelDocument(genericModel, genericModelId, key.ReleasePackageVersion);
                genericModelCache.Add(key, genericModel);
            }
            return genericModel;
        }

        /// <summary>
        /// Passes only when the root Id equals the expected generic-model id and the metadata
        /// version matches on major and minor; for example, a request for 2.1.5 against 2.1.0
        /// passes, while against 2.2.0 it throws.
        /// </summary>
        private static void ValidateGenericModelDocument(XElement doc, string genericModel, Version releasePackageVersion)
        {
            var id = doc.Attribute("Id")?.Value;
            var releasePackage = doc.Element("Configuration.Metadata")!.Element("ReleasePackageVersion")?.Value;

            // A null or mismatching value throws before new Version is reached, thanks to
            // short-circuit evaluation.
            if (genericModel != id || releasePackage == null || !MajorMinorEquals(releasePackageVersion, new Version(releasePackage)))
            {
                throw new InvalidOperationException(
                    "Configuration data appear to be in an inconsistent state. The generic model document does not match the provided instrument");
            }
        }

        /// <summary>
        /// Lookup order for brand B and customer C: the cached field, then FSVM.B.C, then FSVM.B; a
        /// document found at either step is cached.
        /// </summary>
        private XElement GetFsvmDocument()
        {
            if (fsvmCache != null)
            {
                return fsvmCache;
            }

            // Checked only while nothing is cached yet, so a missing brand fails on the first FSVM
            // query.
            if (string.IsNullOrEmpty(applicationBrand))
            {
                var ex = new InvalidOperationException("Querying FSVM requires setting Brand and optionally Customer through the IBrandInfoProvider or IServiceConfigurationProvider");
                Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }

            if (!string.IsNullOrEmpty(customer))
            {
                // If the customer-specific document is absent, the field becomes null here and the
                // brand-only lookup below runs.
                fsvmCache = BackendReaderService.TryRetrieveDocument($"FSVM.{applicationBrand}.{customer}");
                if (fsvmCache != null)
                {
                    return fsvmCache;
                }
            }

            // Without a customer, this brand-only lookup is the sole attempt.
            fsvmCache = BackendReaderService.TryRetrieveDocument($"FSVM.{applicationBrand}");
            if (fsvmCache == null)
            {
                var ex = new InvalidOperationException($"FSVM for the brand '{applicationBrand}' not found.");
                Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }

            return fsvmCache;
        }

        /// <summary>
        /// Uses TryRetrieveDocument, so a model without a branding document gives null, and callers
        /// treat that as having no restrictions and no overrides.
        /// </summary>
        private XElement RetrieveBrandingRestrictions(string internalInstrumentModel)
        {
            if (!brandingRestrictionsCache.TryGet(internalInstrumentModel, out var brandingRestrictions))
            {
                // The cache key is the full model string while the document id uses only Parts(2)
                // of it, so model strings that share that piece each get their own cache entry.
                brandingRestrictions = BackendReaderService.TryRetrieveDocument($"BrandingRestrictions.{internalInstrumentModel.Parts(2)}");
                brandingRestrictionsCache.Add(internalInstrumentModel, brandingRestrictions);
            }

            return brandingRestrictions;
        }

        /// <summary>
        /// Checks the FVM or PTM metadata: GenericModel must equal the expected id and
        /// ReleasePackageVersion must match on major and minor. Missing metadata yields null values
        /// and so throws.
        /// </summary>
        private static void ValidateDocument(XElement doc, string genericModel, Version releasePackageVersion)
        {
            var docMetadata = doc.Element("Configuration.Metadata");
            var docGenericModel = docMetadata?.Element("GenericModel")?.Value;
            var docReleasePackageVersion = docMetadata?.Element("ReleasePackageVersion")?.Value;
            if (genericModel != docGenericModel || docReleasePackageVersion == null || !MajorMinorEquals(releasePackageVersion, new Version(docReleasePackageVersion)))
            {
                throw new InvalidOperationException(
                    "Configuration data appear to be in an inconsistent state. The retrieved document is not valid for the provided instrument");
            }
        }

        private static bool MajorMinorEquals(Version a, Version b)
        {
            return a.Major == b.Major && a.Minor == b.Minor;
        }

        /// <summary>
        /// Picks the portfolio GenericModel that lists an InternalInstrumentModel with this Id and
        /// a ReleasePackage matching on major.minor. If none matches, an ArgumentException is
        /// logged and thrown; if more than one matches, SingleOrDefault throws.
        /// </summary>
        private string GetGenericModelId(string internalInstrumentModel, Version releasePackageVersion)
        {
            var genericModel = GetFullPortfolioDocument()
                                    .Elements("GenericModel")
                                    .SingleOrDefault(gm => gm.Elements("InternalInstrumentModel")
                                    .Any(iim => iim.Attribute("Id").Value == internalInstrumentModel && iim.Elements("ReleasePackage")
                                    .Any(rp => MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value), releasePackageVersion))));

            if (genericModel == null)
            {
                var exception = new ArgumentException(
                    $"No GenericModel defined for InternalInstrumentModel: '{internalInstrumentModel}' with release package version: '{releasePackageVersion}'");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            // The returned id is what ValidateDocument and ValidateGenericModelDocument compare
            // against.
            return genericModel.Attribute("Id").Value;
        }

        /// <summary>
        /// Brand-level query: with no instrument, no branding overrides or restrictions apply, and
        /// any HIPC rule term is false.
        /// </summary>
        public string GetVariant(string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariant(variation)");

            // Only FSVM.<name> variations are accepted here.
            ValidateVariationName(variation, "FSVM");

            var data = GetFsvmDocument();

            // A missing variation gives null, no remaining variant gives an empty string, and more
            // than one throws.
            return ResolveVariant(null, variation, data, true);
        }

        /// <summary>
        /// Instrument-level query resolved against the instrument's FVM document, with branding and
        /// all rules applied.
        /// </summary>
        public string GetVariant(HearingDeviceConfiguration instrument, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariant(HearingDeviceConfiguration,Variation))");

            ValidateInstrument(instrument);
            ValidateVariationName(variation, "FVM");

            var data = GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());

            return ResolveVariant(instrument, variation, data, true);
        }

        /// <summary>
        /// Passes isMultiSelect true, so both single and multi-selection variations are allowed.
        /// </summary>
        public string[] GetVariants(string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariants(variation)");

            ValidateVariationName(variation, "FSVM");

            var data = GetFsvmDocument();

            return ResolveVariants(null, variation, data, true, true);
        }

        public string[] GetVariants(HearingDeviceConfiguration instrument, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariants(HearingDeviceConfiguration,variation)");

            ValidateInstrument(instrument);
            ValidateVariationName(variation, "FVM");

            var data = GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());

            return ResolveVariants(instrument, variation, data, true, true);
        }

        /// <summary>
        /// Resolves a PTM variation inside one program template, so PTM rule terms are evaluated
        /// against that template element.
        /// </summary>
        public string GetVariant(HearingDeviceConfiguration instrument, string programTemplate, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariant(HearingDeviceConfiguration,programTemplate,variation)");

            ValidateInstrument(instrument);
            ValidateVariationName(variation, "PTM");

            var data = GetProgramTemplate(instrument, programTemplate);

            return ResolveVariant(instrument, variation, data, true);
        }

        public string[] GetVariants(HearingDeviceConfiguration instrument, string programTemplate, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariants(HearingDeviceConfiguration,programTemplate,variation)");

            ValidateInstrument(instrument);
            ValidateVariationName(variation, "PTM");

            var data = GetProgramTemplate(instrument, programTemplate);

            return ResolveVariants(instrument, variation, data, true, true);
        }

        /// <summary>
        /// Finds the Template whose Id equals programTemplate in the instrument's PTM document; a
        /// missing template throws ArgumentException, and a duplicate Id makes SingleOrDefault
        /// throw.
        /// </summary>
        private XElement GetProgramTemplate(HearingDeviceConfiguration instrument, string programTemplate)
        {
            var templates = GetProgramTemplatesDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            var template = templates.Elements("Template").SingleOrDefault(x => x.Attribute("Id").Value == programTemplate);
            if (template == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, $"Program template '{programTemplate}' could not be found given product model '{instrument.InternalInstrumentModel()}' and release package version '{instrument.ReleasePackageVersion()}' "));
            }
            return template;
        }

        /// <summary>
        /// Lists every variant that some instrument meeting the given HIPC restrictions could get.
        /// It enumerates values for the HIPC properties that the variation's rules depend on,
        /// resolves the variation for each such instrument, and merges the results.
        /// </summary>
        public string[] GetVariants(string internalInstrumentModel, Version releasePackageVersion, string variation, string[] hwpcPropertyRestrictions)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariants(InternalInstrumentModel,releasePackageVersion,Variation,hwpcPropertyRestrictions)");

            ValidateInternalInstrumentModel(internalInstrumentModel);
            ValidateReleasePackageVersion(releasePackageVersion);
            ValidateVariationName(variation, "FVM");
            ValidateRestrictions(hwpcPropertyRestrictions);

            // The restrictions become instrument properties, next to the model and release
            // version.
            var instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion, hwpcPropertyRestrictions);
            var variabilityModel = GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            var variationParts = variation.Parts();
            // Unlike ResolveVariants, a missing variation gives an empty array here, not null.
            var variationNode = variabilityModel.Elements("Variation").SingleOrDefault(x => x.Attribute("Id").Value == variationParts[1]);
            if (variationNode == null)
            {
                return Array.Empty<string>();
            }

            // Without rules, the listed variants are returned directly, each prefixed with the
            // variation name.
            var values = variationNode.Element("Variants").Elements("Variant").Select(x => variation + "." + x.Attribute("Id").Value).ToList();

            var rules = variationNode.Element("Rules")?.Elements("Rule");
            if (rules == null)
            {
                return values.ToArray();
            }

            // From every dependency term, the '!' is trimmed and the SplitAtLastDot prefix is kept
            // when it starts with HIPC; Distinct keeps each property key once.
            var propertiesToCheck = rules.SelectMany(rule => rule.Elements("Dependency").SelectMany(d => d.Value.Split(',').Select(x => x.Trim('!').SplitAtLastDot()[0]).Where(x => x.StartsWith("HIPC")))).Distinct();

            // The sequence is lazy, so the generic model document is fetched only when the
            // SelectMany below enumerates it.
            var instruments = GeneratePotentialInstruments(instrument, propertiesToCheck, hwpcPropertyRestrictions);

            // If no hardware platform satisfies the restrictions, no instrument is produced and
            // the result is empty.
            return instruments.SelectMany(instrument => ResolveVariation(instrument, variation, variabilityModel).Variants).Distinct().ToArray();
        }

        /// <summary>
        /// An empty array passes. Every entry must start with "HIPC.", and no two entries may share
        /// a SplitAtLastDot prefix; two values for the same property key throw.
        /// </summary>
        private void ValidateRestrictions(string[] hwpcPropertyRestrictions)
        {
            if (hwpcPropertyRestrictions.Any(r => !r.StartsWith("HIPC.")))
            {
                var exception = new ArgumentException("It is only allowed to restrict on HWPC properties");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            if (hwpcPropertyRestrictions.GroupBy(x => x.SplitAtLastDot()[0]).Any(g => g.Count() > 1))
            {
                var exception = new ArgumentException("It is only allowed to restrict each property to one value. If you need multiple values, you have to invoke the method multiple times");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }
        }

        /// <summary>
        /// Expands a partial instrument into candidate instruments. Each hardware platform in the
        /// generic model that satisfies all restrictions adds every CartesianProduct combination of
        /// the variant ids of its variations that are still unset. Each distinct combination is
        /// then applied to the partial instrument.
        /// </summary>
        private IEnumerable<HearingDeviceConfiguration> GeneratePotentialInstruments(HearingDeviceConfiguration partialInstrument, IEnumerable<string> additionalProperties, string[] hwpcPropertyRestrictions)
        {
            //It is not allowed to put two variations for the same property in each hwpc...
            var propertiesToAdd = additionalProperties.Except(hwpcPropertyRestrictions.Select(r => r.SplitAtLastDot()[0]));

            var genericModel = GetGenericModelDocument(partialInstrument);
            var propertiesAndReleasePackages = new List<string[]>();
            // A platform qualifies only if HwpcSatisfiesRestriction accepts it.
            var directions = genericModel.Element("HardwarePlatforms").Elements("HardwarePlatform").Where(hwpc => HwpcSatisfiesRestriction(hwpc, hwpcPropertyRestrictions));
            foreach (var direction in directions)
            {
                // Platform variation ids are compared with property keys, so only variations for
                // properties still to be set take part.
                var variations = direction.Elements("Variation").Where(variation => propertiesToAdd.Contains(variation.Attribute("Id").Value));
                var variantLists = variations.Select(variation => variation.Element("Variants").Elements("Variant").Select(variant => variant.Attribute("Id").Value));
                propertiesAndReleasePackages.AddRange(variantLists.CartesianProduct().Select(tuple => tuple.ToArray()));
            }

            // PropertyComparer decides which combinations count as duplicates across platforms.
            foreach (var propertyCombination in propertiesAndReleasePackages.Distinct(new PropertyComparer()))
            {
                // Each variant id is stored under its SplitAtLastDot prefix as the property key,
                // with the full variant id as the value, the form IsHipcDependencySatisfied
                // compares against.
                yield return partialInstrument.WithProperties(propertyCombination.Select(p => (p.SplitAtLastDot()[0], (object)p)).ToArray());
            }
        }

        /// <summary>
        /// True when, for every restriction, the platform has a variation whose id is the
        /// restriction's property key and whose variants include the full restriction text. With no
        /// restrictions, every platform qualifies.
        /// </summary>
        private static bool HwpcSatisfiesRestriction(XElement hwpc, string[] hwpcPropertyRestrictions)
        {
            foreach (var property in hwpcPropertyRestrictions)
            {
                var variation = hwpc.Elements("Variation").SingleOrDefault(v => v.Attribute("Id").Value == property.SplitAtLastDot()[0]);
                if (variation == null || !variation.Element("Variants").Elements("Variant").Any(v => v.Attribute("Id").Value == property))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The instrument is built from the model and version only, and applyRules is false, so no
        /// rule of any type is applied; branding overrides and restrictions still apply because an
        /// instrument is present.
        /// </summary>
        public string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,Variation)");

            ValidateInternalInstrumentModel(internalInstrumentModel);
            ValidateReleasePackageVersion(releasePackageVersion);
            ValidateVariationName(variation, "FVM");

            var instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
            var variabilityModel = GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            return ResolveVariant(instrument, variation, variabilityModel, false);
        }

        /// <summary>
        /// Same as the overload above, but resolved against one program template of the model.
        /// </summary>
        public string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,ProgramTemplate,Variation)");

            ValidateInternalInstrumentModel(internalInstrumentModel);
            ValidateReleasePackageVersion(releasePackageVersion);
            ValidateVariationName(variation, "PTM");

            var instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
            var template = GetProgramTemplate(instrument, programTemplate);

            return ResolveVariant(instrument, variation, template, false);
        }

        /// <summary>
        /// Plural form: multi-selection variations are allowed, and no rules are applied.
        /// </summary>
        public string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantsWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,Variation)");

            ValidateInternalInstrumentModel(internalInstrumentModel);
            ValidateReleasePackageVersion(releasePackageVersion);
            ValidateVariationName(variation, "FVM");

            var instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
            var variabilityModel = GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            return ResolveVariants(instrument, variation, variabilityModel, true, false);
        }

        public string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantsWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,ProgramTemplace,Variation)");

            ValidateInternalInstrumentModel(internalInstrumentModel);
            ValidateReleasePackageVersion(releasePackageVersion);
            ValidateVariationName(variation, "PTM");

            var instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
            var template = GetProgramTemplate(instrument, programTemplate);

            return ResolveVariants(instrument, variation, template, true, false);
        }

        /// <summary>
        /// Turns the list into one value: null when the variation is absent, an empty string when
        /// nothing is left, and the element itself when exactly one remains. Rules that leave two
        /// or more values make Single throw.
        /// </summary>
        private string ResolveVariant(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, bool applyRules)
        {
            var variants = ResolveVariants(instrument, variation, variabilityModel, false, applyRules);
            if (variants == null)
            {
                return null;
            }

            return variants.Any() ? variants.Single() : string.Empty;
        }

        /// <summary>
        /// Looks up the variation first, so the multi-selection guard fires before any branding or
        /// rule work.
        /// </summary>
        private string[] ResolveVariants(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, bool isMultiSelect, bool applyRules)
        {
            var variationNode = variabilityModel.Elements("Variation").SingleOrDefault(x => x.Attribute("Id").Value == variation.Parts(1));
            if (variationNode == null)
            {
                return null;
            }

            // Every Variation element reached here is expected to carry a MultiSelection
            // attribute. A multi-selection variation is refused when only one value is wanted,
            // while a single-selection one may still be read through the plural methods.
            if (variationNode.Attribute("MultiSelection").Value == "true" && !isMultiSelect)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The variation '" + variation + "' is multi select, but the 'GetVariant' method was called. This method only returns a single value. Please use the 'GetVariants' method instead."));
            }

            return ResolveVariation(instrument, variation, variabilityModel, applyRules).Variants;
        }

        /// <summary>
        /// Builds the result in four steps: the base values, the branding adjustment when an
        /// instrument is given, rules in document order when applyRules is set, and finally the
        /// prefix, possibly rewritten by SourceScope.
        /// </summary>
        private ResolvedVariation ResolveVariation(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, bool applyRules = true)
        {
            var variationParts = variation.Parts();
            var variationName = variationParts[1];

            var variationNode = variabilityModel.Elements("Variation").SingleOrDefault(x => x.Attribute("Id").Value == variationName);
            if (variationNode == null)
            {
                return null;
            }

            // A Property element makes the variation a property whose single value is its Kind
            // attribute; otherwise the Variant ids are the values.
            var isProperty = variationNode.Element("Property") != null;
            var valuesToReturn = !isProperty ? variationNode.Element("Variants")?.Elements("Variant").Select(x => x.Attribute("Id").Value).ToList() : new List<string> { variationNode.Element("Property").Attribute("Kind").Value };
            // A variation with neither Property nor Variants starts from an empty list, so rules
            // can still add to it.
            if (valuesToReturn == null)
            {
                valuesToReturn = new List<string>();
            }

            if (instrument != null)
            {
                // The scope passed on is the variation's type part, such as FVM or PTM, which
                // picks the Override and Restrictions elements to use.
                var overridenValue = GetVariationOverrideValue(instrument.InternalInstrumentModel(), variationParts[0], variationName);
                // An override replaces the whole list and is not filtered. Otherwise restricted
                // variants are dropped; for example, variants a, b, c with a restriction link
                // FVM.X.b for variation FVM.X leave a and c. A new list is made so the rules below
                // can change it.
                valuesToReturn = new List<string>(overridenValue ?? valuesToReturn.Where(variant => !IsVariantBrandingRestricted(instrument.InternalInstrumentModel(), variationParts[0], variation + "." + variant)));
            }

            if (applyRules)
            {
                var rules = variationNode.Element("Rules")?.Elements("Rule");
                if (rules != null)
                {
                    // Rules run in document order, and each one sees the list as earlier rules
                    // left it, since RuleSatisfied receives the live list.
                    foreach (var rule in rules)
                    {
                        if (RuleSatisfied(instrument, variation, variabilityModel, rule, valuesToReturn))
                        {
                            // Each satisfied rule resets isProperty; a missing IsProperty
                            // attribute makes it false.
                            isProperty = rule.Attribute("IsProperty")?.Value == "true";
                            // Example: the list is [a], and a rule adds "b,a" and removes "c",
                            // giving [a, b]. Values are split at commas without trimming.
                            valuesToReturn.AddRange(rule.Element("Add")?.Value.Split(',').Where(x => !valuesToReturn.Contains(x)) ?? Enumerable.Empty<string>());
                            foreach (var toRemove in rule.Element("Remove")?.Value.Split(',').Where(valuesToReturn.Contains) ?? Enumerable.Empty<string>())
                            {
                                valuesToReturn.Remove(toRemove);
                            }
                        }
                    }
                }
            }

            // By default the prefix is the requested variation, so its variants come back as
            // Type.Name.Value.
            var variationPrefix = variation;
            var scope = variationNode.Attribute("SourceScope")?.Value;
            if (scope != null)
            {
                var scopeParts = scope.Parts();
                // Leading parts are replaced by scope parts; for example, variation PTM.Y with
                // SourceScope FVM gets the prefix FVM.Y, and its results read FVM.Y.v.
                variationPrefix = string.Join(".", variationParts.Select((variationPart, i) => i < scopeParts.Length ? scopeParts[i] : variationPart));
            }

            return new ResolvedVariation(isProperty, valuesToReturn.Select(variationValue => variationPrefix + "." + variationValue));
        }

        /// <summary>
        /// Dependency elements are alternatives, and the comma-separated terms inside one of them
        /// must all hold. A rule with no Dependency element never fires.
        /// </summary>
        private bool RuleSatisfied(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, XElement rule, List<string> variantsToReturn)
        {
            var dependencyLines = rule.Elements("Dependency").Select(x => x.Value.Split(','));
            return dependencyLines.Any(dependencies => dependencies.All(dependency =>
            {
                // Each term has the form [!]Type.Name.Value and needs at least three dot-separated
                // parts; any parts after the third are ignored. For example, "!FVM.Mode.Off" gives
                // shouldMatch false, key FVM.Mode and value Off.
                var line = dependency.TrimStart('!').Split('.');
                var shouldMatch = !dependency.StartsWith('!');
                var key = string.Format(CultureInfo.InvariantCulture, $"{line[0]}.{line[1]}");
                var value = line[2];
                // A term about the variation being resolved checks the list built so far instead
                // of recursing, which avoids infinite self-reference. The '!' prefix is applied on
                // this path as on the others.
                if (key == variation)
                {
                    return shouldMatch == variantsToReturn.Contains(value);
                }

                // The term's type part picks how it is evaluated; any type other than HIPC, FVM or
                // PTM is logged and throws.
                switch (key.Parts(0))
                {
                    case "HIPC":
                        // Without an instrument, a HIPC term is false whether or not it is
                        // negated.
                        return instrument != null && shouldMatch == IsHipcDependencySatisfied(key, value, instrument);
                    case "FVM":
                        // FVM terms are resolved fully, with their own rules, against the
                        // instrument's FVM document, even when the rule sits in a program
                        // template.
                        return shouldMatch == IsVariabilityModelDependencySatisfied(key, value, instrument, GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion()));
                    case "PTM":
                        // PTM terms are resolved in the same element being evaluated, such as the
                        // current template.
                        return shouldMatch == IsVariabilityModelDependencySatisfied(key, value, instrument, variabilityModel);
                    default:
                        {
                            var exception = new InvalidOperationException("Unknown dependency type: " + key);
                            Logger?.LogError(exception.GetDetailedException());
                            throw exception;
                        }
                }
            }));
        }

        /// <summary>
        /// Example: key HIPC.A and value x need an instrument property HIPC.A whose value is the
        /// string "HIPC.A.x"; values that are not strings never match.
        /// </summary>
        private static bool IsHipcDependencySatisfied(string key, string value, HearingDeviceConfiguration instrument)
        {
            return instrument.Properties.Any(hipcProperty => hipcProperty.Key == key && hipcProperty.Value as string == key + "." + value);
        }

        /// <summary>
        /// Fully resolves the referenced variation, with rules applied, and tests whether it yields
        /// key.value; an absent variation counts as false, so a term like "!FVM.Missing.v" holds.
        /// </summary>
        private bool IsVariabilityModelDependencySatisfied(string key, string value, HearingDeviceConfiguration instrument, XElement variabilityModel)
        {
            var result = ResolveVariation(instrument, key, variabilityModel);
            return result != null && result.Contains(key + "." + value);
        }

        /// <summary>
        /// Throws for a null instrument, or for an empty model or null version read from its
        /// properties, each time logging first.
        /// </summary>
        private void ValidateInstrument(HearingDeviceConfiguration instrument)
        {
            if (instrument == null)
            {
                var exception = new ArgumentNullException(nameof(instrument));
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }
            ValidateInternalInstrumentModel(instrument.InternalInstrumentModel());
            ValidateReleasePackageVersion(instrument.ReleasePackageVersion());
        }

        private void ValidateInternalInstrumentModel(string internalInstrumentModel)
        {
            if (string.IsNullOrEmpty(internalInstrumentModel))
            {
                var exception = new ArgumentException("The 'InternalInstrumentModel' is null or empty");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }
        }

        private void ValidateReleasePackageVersion(Version releasePackageVersion)
        {
            if (releasePackageVersion == null)
            {
                var exception = new ArgumentException("The 'ReleasePackageVersion' is null");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }
        }

        /// <summary>
        /// Accepts only expectedType.&lt;VariationName&gt;: for FVM, "FVM.Mode" passes, while
        /// "FVM.Mode.Extra" and "PTM.Mode" throw.
        /// </summary>
        private void ValidateVariationName(string variation, string expectedType)
        {
            var parts = variation.Parts();
            var type = parts[0];
            if (parts.Length != 2 || type != expectedType)
            {
                var exception = new ArgumentException($"Invalid '{nameof(variation)}': '{variation}'. The format of the '{nameof(variation)}' parameter should be {expectedType}.<VariationName>");
                Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }
        }

        /// <summary>
        /// Returns the Ids of templates that both allow a Standard program cycle and appear in the
        /// instrument's resolved FVM.StandardProgramTemplates variants.
        /// </summary>
        public string[] GetUserProgramTemplates(HearingDeviceConfiguration instrument)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetUserProgramTemplates");
            ValidateInstrument(instrument);

            var templates = GetProgramTemplatesDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());

            // Each template must hold exactly one ProgramCycle variation, or Single throws.
            var availableTemplates = templates.Elements("Template")
                .Where(template => template.Elements("Variation")
                .Single(variation => variation.Attribute("Id").Value == "ProgramCycle")
                .Element("Variants")
                .Elements("Variant").Select(variant => variant.Attribute("Id").Value)
                .Contains("Standard"))
                .Select(template => template.Attribute("Id").Value);

            var standardTemplates = ResolveVariants(instrument, "FVM.StandardProgramTemplates", GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion()), true, true);

            // Example: a resolved value FVM.StandardProgramTemplates.Quiet maps to
            // PTM.Template.Quiet, the form in which template Ids are compared.
            var userTemplates = standardTemplates.Select(template => "PTM.Template." + template.Parts().Last());

            // Intersect keeps the order of the PTM document and drops duplicates.
            return availableTemplates.Intersect(userTemplates).ToArray();
        }

        /// <summary>
        /// The complement of the Standard test above: templates whose ProgramCycle lacks Standard,
        /// with no FVM filtering.
        /// </summary>
        public string[] GetNonUserProgramTemplates(HearingDeviceConfiguration instrument)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetNonUserProgramTemplates");
            ValidateInstrument(instrument);

            var templates = GetProgramTemplatesDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());

            return templates.Elements("Template").Where(template => !template.Elements("Variation").Single(x => x.Attribute("Id").Value == "ProgramCycle").Element("Variants").Elements("Variant").Select(variant => variant.Attribute("Id").Value).Contains("Standard"))
                    .Select(template => template.Attribute("Id").Value).ToArray();
        }

        /// <summary>
        /// Returns the resolved Property value, or null when the variation is absent from the
        /// template.
        /// </summary>
        public string GetProperty(HearingDeviceConfiguration instrument, string programTemplate, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetProperty(HearingDeviceConfiguration,ProgramTemplate,Variation)");

            ValidateInstrument(instrument);
            ValidateVariationName(variation, "PTM");

            var data = GetProgramTemplate(instrument, programTemplate);

            return ResolveProperty(instrument, variation, data, true);
        }

        /// <summary>
        /// Same as GetProperty, but for an instrument built from model and version alone and with
        /// no rules applied.
        /// </summary>
        public string GetPropertyWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetPropertyWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,ProgramTemplate,Variation)");

            ValidateInternalInstrumentModel(internalInstrumentModel);
            ValidateReleasePackageVersion(releasePackageVersion);
            ValidateVariationName(variation, "PTM");

            var instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
            var template = GetProgramTemplate(instrument, programTemplate);

            return ResolveProperty(instrument, variation, template, false);
        }

        private string ResolveProperty(HearingDeviceConfiguration instrument, string variation, XElement template, bool applyRules)
        {
            var property = ResolveVariation(instrument, variation, template, applyRules);
            var result = property?.Property;
            return result;
        }

        /// <summary>
        /// True only when the model's branding document has a Restrictions element for this scope
        /// and one of its Restriction Link values equals the full variant text, such as FVM.X.b.
        /// </summary>
        private bool IsVariantBrandingRestricted(string internalInstrumentModel, string scope, string variant)
        {
            var restriction = RetrieveBrandingRestrictions(internalInstrumentModel);

            var variants = restriction?.Elements("Restrictions").SingleOrDefault(x => x.Attribute("Scope").Value == scope)?.Elements("Restriction").Select(x => x.Attribute("Link").Value);
            return variants != null && variants.Contains(variant);
        }

        /// <summary>
        /// Returns null when there is no Override for this scope and variation, which leaves
        /// ResolveVariation to use its filtered list instead.
        /// </summary>
        private IEnumerable<string> GetVariationOverrideValue(string internalInstrumentModel, string scope, string variation)
        {
            var branding = RetrieveBrandingRestrictions(internalInstrumentModel);

            var overrideNode = branding?.Elements("Override").SingleOrDefault(x => x.Attribute("Scope").Value == scope)?.Elements("Variation").SingleOrDefault(x => x.Attribute("Id").Value == variation);
            if (overrideNode == null)
            {
                return null;
            }

            // Variant ids are used when a Variants element exists, otherwise Property Kind values;
            // either way only their Parts(2) piece is returned, so the caller can prefix it again.
            return overrideNode.Element("Variants")?.Elements("Variant").Select(x => x.Attribute("Id").Value.Parts(2))
                   ?? overrideNode.Elements("Property").Select(x => x.Attribute("Kind").Value.Parts(2));
        }

        /// <summary>
        /// Builds a bare instrument: the restrictions become properties through AsProperty, joined
        /// with the model under HIPC.InternalInstrumentModel and the release version. Union drops
        /// duplicate tuples, and with no restrictions only the two base properties are set.
        /// </summary>
        private static HearingDeviceConfiguration CreateHearingDeviceConfiguration(string internalInstrumentModel, Version releasePackageVersion, params string[] hwpcPropertyRestrictions)
        {
            var fullPropertiesToUse = hwpcPropertyRestrictions.Select(p => p.AsProperty()).Union(new[] { ("HIPC.InternalInstrumentModel", (object)internalInstrumentModel),
                                                                                                         ("ReleasePackageVersion", releasePackageVersion) });
            return new HearingDeviceConfiguration().WithProperties(fullPropertiesToUse.ToArray());
        }

        /// <summary>
        /// Cache key that compares the model string by value and the version cut to major.minor, so
        /// two lookups for the same model and release hit one entry.
        /// </summary>
        internal class ModelDependentDocumentLookup
        {
            public string InternalInstrumentModel { get; }
            public Version ReleasePackageVersion { get; }

            public ModelDependentDocumentLookup(
                string internalInstrumentModel,
                Version releasePackageVersion)
            {
                InternalInstrumentModel = internalInstrumentModel;
                // Use major and minor for cache key to avoid caching an model dependant (FVM/PTM) document multiple times (when a specific build is desired).
                ReleasePackageVersion = new Version(releasePackageVersion.Major, releasePackageVersion.Minor);
            }

            public override bool Equals(object obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                // An exact type match is required, so instances of a derived type never equal this
                // one.
                if (obj.GetType() != GetType())
                {
                    return false;
                }

                var other = (ModelDependentDocumentLookup)obj;
                return string.Equals(InternalInstrumentModel, other.InternalInstrumentModel) && Equals(ReleasePackageVersion, other.ReleasePackageVersion);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Combines the same two fields that Equals compares, so equal keys always hash
                    // alike; a null model counts as 0.
                    return (InternalInstrumentModel?.GetHashCode() ?? 0) ^ (ReleasePackageVersion?.GetHashCode() ?? 0);
                }
            }

            /// <summary>
            /// Goes through the static object.Equals, so two nulls compare equal and a null never
            /// reaches the instance Equals.
            /// </summary>
            public static bool operator ==(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right)
            {
                return !Equals(left, right);
            }

            /// <summary>
            /// The version printed here is already cut to major.minor.
            /// </summary>
            public override string ToString()
            {
                return $"{nameof(ModelDependentDocumentLookup)} " +
                    $"[{nameof(InternalInstrumentModel)}: {InternalInstrumentModel}, " +
                    $"{nameof(ReleasePackageVersion)}: {ReleasePackageVersion}]";
            }
        }
    }
}
