/*
 * Answers variation queries for hearing-device configuration by reading XML documents from a
 * configuration backend. The documents are a full portfolio that maps an internal instrument model
 * and release version to a generic model, per-generic-model FVM and PTM documents, brand-level
 * FSVM documents and per-model branding restrictions. Each public query validates its arguments
 * and picks the document: the FVM, one PTM template, or the FSVM when no instrument is given.
 * ResolveVariation then reads the variation's variants or property, applies its rules, prefixes
 * the values, and overrides or filters them by branding restrictions. FVM, PTM and restriction
 * documents sit in small LRU caches sized at construction, while the portfolio and FSVM are kept
 * in single fields. Rule dependencies can resolve other variations recursively through the same
 * path.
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

namespace Syrora.MpConfig.VariabilityModel
{
    /// <summary>
    /// Reads VariabilityModel 
    /// </summary>
    [Export(typeof(IQueryVariabilityModel), IsSingleton = true)]
    public class VariabilityModelService : IQueryVariabilityModel
    {
        /// <summary>
        /// Brand scope, set once by InitializeBrandInfo. GetFsvmDocument throws when the brand is
        /// null or empty, while a missing customer only skips the customer-specific FSVM.
        /// </summary>
        private string customer;
        private string applicationBrand;

        /// <summary>
        /// Creates a <see cref="VariabilityModelService"/>.
        /// </summary>
        /// <param name="backendReaderService">The <see cref="IConfigurationBackendReaderService"/> which will be used to retrieve data.</param>
        /// <param name="configurationBackendUpdaterServiceService">A ConfiguationBackend update service. If provided, the VariabilitiModelService will refresh cached documentents on update.</param>
        /// <param name="variabilityServiceConfigurationProvider">A provider which provides service configuration (super-priority).</param>
        /// <param name="brandInfoProvider">A provider which provides configuration indicating the the application instance branding scope.</param>
        /// <param name="serviceConfigurationProvider">A provider which provides service configuration (prioritized).</param>
        /// <param name="loggerFactory">An ILoggerFactory that will be used to aquire ILoggers. If unassigned, no logging takes place.</param>
        [ImportingConstructor] 
        public VariabilityModelService(
            IConfigurationBackendReaderService backendReaderService,
            [Instance(IsOptional = true)] IConfigurationBackendUpdaterService configurationBackendUpdaterServiceService,
            [Instance(IsOptional = true)] IVariabilityModelServiceConfigurationProvider variabilityServiceConfigurationProvider,
            [Instance(IsOptional = true)] IBrandInfoProvider brandInfoProvider,
            [Instance(IsOptional = true)] IServiceConfigurationProvider serviceConfigurationProvider,
            [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            // Assigned first because the Logger property used in the null check below and the
            // caches built by InitializeCaching both read the factory.
            this.loggerFactory = loggerFactory;

            this.BackendReaderService = backendReaderService;
            // Only the backend reader is required. Without any of the other dependencies the
            // service falls back to configuration values or defaults.
            if (this.BackendReaderService == null)
            {
                var ex = new ArgumentException("ConfigurationBackend Service can't be null", nameof(backendReaderService));
                this.Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }
            
            // Cache size comes from the dedicated provider first, then the general configuration,
            // then the default (see GetNumberOfCachedModels).
            this.InitializeCaching(this.GetNumberOfCachedModels(variabilityServiceConfigurationProvider, serviceConfigurationProvider));
            this.InitializeBrandInfo(brandInfoProvider, serviceConfigurationProvider);

            // Without an updater, the full portfolio document is fetched once and kept for the
            // service's lifetime.
            if (configurationBackendUpdaterServiceService != null)
            {
                // Only the full portfolio is replaced on update, and any other document id is
                // ignored. The FVM, PTM, FSVM and branding caches keep their entries.
                configurationBackendUpdaterServiceService.DocumentUpdated += (documentId, version, document) =>
                {
                    if (documentId == FullPortfolioDocumentId)
                    {
                        this.FullPortfolioCache = document;
                    }
                };
            }
        }

        /// <summary>
        /// Each value falls back independently. A brand provider that supplies a brand but a null
        /// customer still lets the customer come from the configuration key; with neither source
        /// the value stays null.
        /// </summary>
        private void InitializeBrandInfo(IBrandInfoProvider brandInfoProvider, IServiceConfigurationProvider serviceConfigurationProvider)
        {
            this.applicationBrand = brandInfoProvider?.ApplicationBrand ?? serviceConfigurationProvider?.LookupValue(ConfigurationFileApplicationBrandKey);
            this.customer = brandInfoProvider?.Customer ?? serviceConfigurationProvider?.LookupValue(ConfigurationFileCustomerKey);
        }

        /// <summary>
        /// Configuration key whose integer value sets the capacity of each of the three LRU caches.
        /// </summary>
        private const string ConfigurationFileModelsCacheKey = "NumberOfCachedModels";
        
        /// <summary>
        /// Used when neither the dedicated provider nor the configuration gives a parseable number.
        /// </summary>
        private const int DefaultNumberOfCachedModels = 2;

        /// <summary>
        /// Tries the dedicated provider's nullable value first and parses the configuration entry
        /// only when that has none. An absent or unparseable entry yields the default, and negative
        /// values are clamped to zero. So a configured "-3" gives 0, "abc" gives 2 and "5" gives 5.
        /// </summary>
        private int GetNumberOfCachedModels(IVariabilityModelServiceConfigurationProvider variabilityServiceConfigurationProvider, IServiceConfigurationProvider serviceConfigurationProvider)
        {
            int? numberOfCachedModels = variabilityServiceConfigurationProvider?.NumberOfCachedModels;
            if (!numberOfCachedModels.HasValue)
            {
                if (Int32.TryParse(serviceConfigurationProvider?.LookupValue(ConfigurationFileModelsCacheKey), out int result))
                {
                    numberOfCachedModels = result;
                }
            }
            return numberOfCachedModels.HasValue ? Math.Max(numberOfCachedModels.Value, 0) : DefaultNumberOfCachedModels;
        }

        /// <summary>
        /// All three caches get the same capacity. They are separate, so one model's FVM and PTM
        /// documents each occupy a slot in their own cache.
        /// </summary>
        private void InitializeCaching(int numberOfCachedModels)
        {
            variabilityModelCache = new SmallLruCache<ModelDependentDocumentLookup, XElement>("VariabilityModel Cache", numberOfCachedModels, this.loggerFactory);
            programTemplatesCache = new SmallLruCache<ModelDependentDocumentLookup, XElement>("ProgramTemplates Cache", numberOfCachedModels, this.loggerFactory);
            brandingRestrictionsCache = new SmallLruCache<string, XElement>("BrandingRestrictions Cache", numberOfCachedModels, this.loggerFactory);
        }

        /// <summary>
        /// Cache key for documents that depend on the model and release package. The version is cut
        /// to Major.Minor, so 3.2.1 and 3.2.7 share an entry; this matches the Major/Minor
        /// comparison used when resolving the generic model and validating documents.
        /// </summary>
        internal class ModelDependentDocumentLookup
        {
            public string InternalInstrumentModel { get; }
            public Version ReleasePackageVersion { get; }

            public ModelDependentDocumentLookup(string internalInstrumentModel, Version releasePackageVersion)
            {
                this.InternalInstrumentModel = internalInstrumentModel;
                // The two-part Version constructor leaves Build and Revision undefined, so
                // equality effectively compares major and minor only. A null version throws here,
                // which the public callers prevent by validating first.
                this.ReleasePackageVersion = new Version(releasePackageVersion.Major, releasePackageVersion.Minor);
            }

            /// <summary>
            /// Equal only to another instance of exactly this type with the same model string
            /// (ordinal, case-sensitive) and the same truncated version.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                // ReSharper disable once PossibleNullReferenceException
                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                return Equals((ModelDependentDocumentLookup)obj);
            }

            /// <summary>
            /// Callers pass a non-null argument. The two-argument Equals on the versions is
            /// object.Equals, which tolerates nulls on either side.
            /// </summary>
            protected bool Equals(ModelDependentDocumentLookup other)
            {
                return string.Equals(this.InternalInstrumentModel, other.InternalInstrumentModel) && Equals(this.ReleasePackageVersion, other.ReleasePackageVersion);
            }

            /// <summary>
            /// XOR of the two hash codes, with a null part contributing 0, so equal keys always
            /// hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return (this.InternalInstrumentModel?.GetHashCode() ?? 0) ^ (this.ReleasePackageVersion?.GetHashCode() ?? 0);
            }

            /// <summary>
            /// The two-argument Equals here is object.Equals. It returns true for two nulls and
            /// false for one null, and otherwise calls the override above.
            /// </summary>
            public static bool operator ==(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right)
            {
                return !Equals(left, right);
            }

            public override string ToString()
            {
                return $"ModelDependentDocumentLookup [InternalInstrumentModel: {this.InternalInstrumentModel}, ReleasePackageVersion: {this.ReleasePackageVersion}]";
            }
        }

        /// <summary>
        /// Created on first use by the Logger property. It stays null when no factory was supplied,
        /// which is why every log call is null-conditional.
        /// </summary>
        private ILogger logger;
        private readonly ILoggerFactory loggerFactory;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> variabilityModelCache;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> programTemplatesCache;
        
        /// <summary>
        /// Full portfolio document, loaded lazily by GetFullPortfolioDocument and replaced by the
        /// DocumentUpdated handler.
        /// </summary>
        private XElement FullPortfolioCache;
        /// <summary>
        /// FSVM for the configured brand, kept once a lookup succeeds. A failed lookup leaves it
        /// null, so the next call asks the backend again.
        /// </summary>
        private XElement fsvmCache;
        /// <summary>
        /// Keyed by the full internal instrument model string. Results are added even when the
        /// backend returned null.
        /// </summary>
        private SmallLruCache<string, XElement> brandingRestrictionsCache;

        private ILogger Logger => this.logger ?? (this.logger = this.loggerFactory?.CreateLogger<VariabilityModelService>());
        
        private IConfigurationBackendReaderService BackendReaderService { get; set; }
        
        /// <summary>
        /// On a cache miss, resolves the generic model id from the portfolio and reads the document
        /// named after that id with a .FVM suffix for the truncated version. It checks the metadata
        /// before caching, so a mismatching document throws and is never cached.
        /// </summary>
        private XElement GetVariabilityModelDocument(string internalInstrumentModel, Version releasePackageVersion)
        {
            var lookup = new ModelDependentDocumentLookup(internalInstrumentModel, releasePackageVersion);
            if (!this.variabilityModelCache.TryGet(lookup, out XElement variabilityModelDocument))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                var genericModelVersion = genericModelId.Parts(2); 
                variabilityModelDocument = this.BackendReaderService.RetrieveDocument(String.Format(CultureInfo.InvariantCulture, $"{genericModelVersion}.FVM"), lookup.ReleasePackageVersion);
                ValidateDocument(variabilityModelDocument, genericModelId, lookup.ReleasePackageVersion);
                this.variabilityModelCache.Add(lookup, variabilityModelDocument);
            }
            return variabilityModelDocument;
        }

        /// <summary>
        /// Same flow as GetVariabilityModelDocument, but reads the program templates document with
        /// the .PTM suffix into its own cache.
        /// </summary>
        private XElement GetProgramTemplatesDocument(string internalInstrumentModel, Version releasePackageVersion)
        {
            var lookup = new ModelDependentDocumentLookup(internalInstrumentModel, releasePackageVersion);
            if (!this.programTemplatesCache.TryGet(lookup, out XElement programTeamplatesDocument))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                var genericModelVersion = genericModelId.Parts(2); 
                programTeamplatesDocument = this.BackendReaderService.RetrieveDocument(String.Format(CultureInfo.InvariantCulture, $"{genericModelVersion}.PTM"), lookup.ReleasePackageVersion);
                ValidateDocument(programTeamplatesDocument, genericModelId, lookup.ReleasePackageVersion);
                this.programTemplatesCache.Add(lookup, programTeamplatesDocument);
            }
            return programTeamplatesDocument;
        }

        /// <summary>
        /// One id serves both the update handler and the lazy load, so both refer to the same
        /// document.
        /// </summary>
        private const string FullPortfolioDocumentId = "HearingSystemConfiguration.FullPortfolio";

        /// <summary>
        /// Loads on first use, then serves the field until an update event replaces it.
        /// </summary>
        private XElement GetFullPortfolioDocument()
        {
            return this.FullPortfolioCache ?? (this.FullPortfolioCache = this.BackendReaderService.RetrieveDocument(FullPortfolioDocumentId));
        }

        private const string ConfigurationFileApplicationBrandKey = "ApplicationBrand";
        private const string ConfigurationFileCustomerKey = "Customer";

        /// <summary>
        /// A customer-specific document FSVM.{brand}.{customer} wins when a customer is set and the
        /// backend has it; otherwise FSVM.{brand} is used. A null from TryRetrieveDocument counts
        /// as not found. For brand B and customer C it tries FSVM.B.C, then FSVM.B, and throws if
        /// both are missing.
        /// </summary>
        private XElement GetFsvmDocument()
        {
            if (this.fsvmCache != null)
            {
                return this.fsvmCache;
            }

            if (String.IsNullOrEmpty(this.applicationBrand))
            {
                var ex = new InvalidOperationException($"Querying FSVM requires setting Brand and optionally Customer through the {nameof(IBrandInfoProvider)} or {nameof(IServiceConfigurationProvider)}");
                this.Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }

            if (!String.IsNullOrEmpty(this.customer))
            {
                this.fsvmCache = this.BackendReaderService.TryRetrieveDocument($"FSVM.{this.applicationBrand}.{this.customer}");

                if (this.fsvmCache != null)
                {
                    return this.fsvmCache;
                }
            }

            // Also reached when the customer-specific document is missing, falling back to the
            // brand-wide one.
            this.fsvmCache = this.BackendReaderService.TryRetrieveDocument($"FSVM.{this.applicationBrand}");
            if (this.fsvmCache == null)
            {
                var ex = new InvalidOperationException($"FSVM for the brand '{this.applicationBrand}' not found.");
                this.Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }

            return this.fsvmCache;
        }

        /// <summary>
        /// Looked up once per internal instrument model, on every branded resolution. The result,
        /// null or not, is added to the cache, so repeated queries for the same model do not go
        /// back to the backend while the entry stays cached.
        /// </summary>
        private XElement RetrieveBrandingRestrictions(string internalInstrumentModel)
        {
            if (!this.brandingRestrictionsCache.TryGet(internalInstrumentModel, out XElement document))
            {
                document = this.BackendReaderService.TryRetrieveDocument($"BrandingRestrictions.{internalInstrumentModel.Parts(2)}");

                this.brandingRestrictionsCache.Add(internalInstrumentModel, document);
            }

            return document;
        }

        /// <summary>
        /// Checks the document's Configuration.Metadata: it must name the expected generic model
        /// and carry a release package version equal in major and minor. A missing metadata
        /// element, a missing version or a different model throws InvalidOperationException. A
        /// malformed version string throws from the Version constructor.
        /// </summary>
        private static void ValidateDocument(XElement document, string genericModel, System.Version releasePackageVersion)
        {
            var metadata = document.Element("Configuration.Metadata");
            string documentGenericModel = metadata?.Element("GenericModel")?.Value;
            string documentReleasePackageVersion = metadata?.Element("ReleasePackageVersion")?.Value;
            if (genericModel != documentGenericModel || documentReleasePackageVersion == null || !MajorMinorEquals(releasePackageVersion, new Version(documentReleasePackageVersion)))
            {
                throw new InvalidOperationException("Configuration data appear to be in an inconsistent state. " +
                                                    "The retrieved document is not valid for the provided instrument");
            }
        }

        /// <summary>
        /// Compares only the first two components, so 3.2 and 3.2.5 are equal while 3.3 is not.
        /// </summary>
        private static bool MajorMinorEquals(Version a, Version b)
        {
            return a.Major == b.Major && a.Minor == b.Minor;
        }
        
        /// <summary>
        /// Finds the GenericModel element that lists an InternalInstrumentModel with this Id and a
        /// ReleasePackage of the same major and minor version; for example, a request for 3.2.1
        /// matches ReleasePackageVersion 3.2. If two generic models match, SingleOrDefault throws.
        /// If none match, an ArgumentException is logged and thrown.
        /// </summary>
        private string GetGenericModelId(string internalInstrumentModel, System.Version releasePackageVersion)
        {
            var genericModel = this.GetFullPortfolioDocument()
                .Elements("GenericModel")
                .SingleOrDefault(gm => gm.Elements("InternalInstrumentModel")
                    .Any(iim => iim.Attribute("Id").Value == internalInstrumentModel &&
                                iim.Elements("ReleasePackage").Any(rp => MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value), releasePackageVersion))));

            if (genericModel is null)
            {
                var exception = new ArgumentException($"No GenericModel defined for InternalInstrumentModel: '{internalInstrumentModel}' with release package version: '{releasePackageVersion}'");
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            return genericModel.Attribute("Id").Value;
        }
        
        /// <inheritdoc/>
        public string GetVariant(string variation)
        {
            // The sensor is null without a logger factory. A using statement on null disposes
            // nothing, so the query then runs unmeasured.
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariant(variation)"))
            {
                this.ValidateVariationName(variation, "FSVM");
                var fsvmDocument = this.GetFsvmDocument();
                // With a null instrument, ResolveVariation returns every value with its prefix and
                // skips branding.
                var variant = this.ResolveVariant(null, variation, fsvmDocument, true);
                return variant;
            }
        }

        /// <inheritdoc/>
        public string GetVariant(HearingDeviceConfiguration instrument, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariant(HearingDeviceConfiguration,Variation))"))
            {
                // Validation comes before the document lookup, which needs both the model and the
                // release package version.
                this.ValidateInstrument(instrument);
                this.ValidateVariationName(variation, "FVM");
                var variabilityModel = this.GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
                var variant = this.ResolveVariant(instrument, variation, variabilityModel, true);
                return variant;
            }
        }
        
        /// <inheritdoc/>
        public string[] GetVariants(string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariants(variation)"))
            {
                this.ValidateVariationName(variation, "FSVM");
                var fsvmDocument = this.GetFsvmDocument();
                // The two true flags allow multi-selection variations and apply the rules.
                return this.ResolveVariants(null, variation, fsvmDocument, true, true);
            }
        }

        /// <inheritdoc/>
        public string[] GetVariants(HearingDeviceConfiguration instrument, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariants(HearingDeviceConfiguration,variation)"))
            {
                this.ValidateInstrument(instrument);
                this.ValidateVariationName(variation, "FVM");
                var variabilityModel = this.GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
                var variant = this.ResolveVariants(instrument, variation, variabilityModel, true, true);
                return variant;
            }
        }

        /// <inheritdoc/>
        public string GetVariant(HearingDeviceConfiguration instrument, string programTemplate, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariant(HearingDeviceConfiguration,programTemplate,variation)"))
            {
                this.ValidateInstrument(instrument);
                this.ValidateVariationName(variation, "PTM");
                // The resolved element is one Template inside the PTM document, so the variation
                // is looked up among that template's own Variation elements.
                var variabilityModel = this.GetProgramTemplate(instrument, programTemplate);
                var variant = this.ResolveVariant(instrument, variation, variabilityModel, true);
                return variant;
            }
        }
        
        /// <inheritdoc/>
        public string[] GetVariants(HearingDeviceConfiguration instrument, string programTemplate, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariants(HearingDeviceConfiguration,programTemplate,variation)"))
            {
                this.ValidateInstrument(instrument);
                this.ValidateVariationName(variation, "PTM");
                var variabilityModel = this.GetProgramTemplate(instrument, programTemplate);
                var variant = this.ResolveVariants(instrument, variation, variabilityModel, true, true);
                return variant;
            }
        }

        /// <summary>
        /// Picks the Template whose Id equals programTemplate from the cached PTM document. An
        /// unknown id throws ArgumentException, and a duplicate id makes SingleOrDefault throw.
        /// </summary>
        private XElement GetProgramTemplate(HearingDeviceConfiguration instrument, string programTemplate)
        {
            XElement template = this.GetProgramTemplatesDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion())
                .Elements("Template")
                .SingleOrDefault(x => x.Attribute("Id").Value == programTemplate);

            if (template == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, $"Program template '{programTemplate}' could not be found given product model '{instrument.InternalInstrumentModel()}' and release package version '{instrument.ReleasePackageVersion()}' "));
            }
            return template;
        }

        /// <inheritdoc/>
        public string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,Variation)"))
            {
                this.ValidateInternalInstrumentModel(internalInstrumentModel);
                this.ValidateReleasePackageVersion(releasePackageVersion);
                this.ValidateVariationName(variation, "FVM");
                // Builds a configuration carrying only the model and version, so the same document
                // lookup and branding code can run.
                HearingDeviceConfiguration instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
                var variabilityModel = this.GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
                // Passing false skips every rule of the variation, not only its HIPC terms.
                return this.ResolveVariant(instrument, variation, variabilityModel, false);
            }
        }

        /// <inheritdoc/>
        public string GetVariantWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,ProgramTemplate,Variation)"))
            {
                this.ValidateInternalInstrumentModel(internalInstrumentModel);
                this.ValidateReleasePackageVersion(releasePackageVersion);
                this.ValidateVariationName(variation, "PTM");
                HearingDeviceConfiguration instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
                var variabilityModel = this.GetProgramTemplate(instrument, programTemplate);
                return this.ResolveVariant(instrument, variation, variabilityModel, false);
            }
        }
        
        /// <inheritdoc/>
        public string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantsWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,Variation)"))
            {
                this.ValidateInternalInstrumentModel(internalInstrumentModel);
                this.ValidateReleasePackageVersion(releasePackageVersion);
                this.ValidateVariationName(variation, "FVM");
                HearingDeviceConfiguration instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
                var variabilityModel = this.GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
                // Multi-selection is allowed, and the false flag skips all rules.
                return this.ResolveVariants(instrument, variation, variabilityModel, true, false);
            }
        }

        /// <inheritdoc/>
        public string[] GetVariantsWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetVariantsWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,ProgramTemplace,Variation)"))
            {
                this.ValidateInternalInstrumentModel(internalInstrumentModel);
                this.ValidateReleasePackageVersion(releasePackageVersion);
                this.ValidateVariationName(variation, "PTM");
                HearingDeviceConfiguration instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
                var variabilityModel = this.GetProgramTemplate(instrument, programTemplate);
                return this.ResolveVariants(instrument, variation, variabilityModel, true, false);
            }
        }

        /// <summary>
        /// Goes through ResolveVariants with multi-selection disallowed. It returns null when the
        /// variation does not exist, an empty string when no value remains, and the single value
        /// otherwise. If rules or an override leave more than one value, Single throws
        /// InvalidOperationException.
        /// </summary>
        private string ResolveVariant(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, bool applyRules)
        {
            var variants = this.ResolveVariants(instrument, variation, variabilityModel, false, applyRules);
            if (variants == null)
            {
                return null;
            }

            return variants.Any() ? variants.Single() : string.Empty;
        }

        /// <summary>
        /// Rejects a variation marked MultiSelection="true" when a single value was requested. An
        /// unknown variation returns null rather than throwing.
        /// </summary>
        private string[] ResolveVariants(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, bool isMultiSelect, bool applyRules)
        {
            XElement variationElement = variabilityModel.Elements("Variation").SingleOrDefault(x => x.Attribute("Id").Value == variation.Parts(1));

            if (variationElement == null)
            {
                return null;
            }

            if (variationElement.Attribute("MultiSelection").Value == "true" && !isMultiSelect)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The variation '" + variation +
                    "' is multi select, but the 'GetVariant' method was called. This method only returns a single value. Please use the 'GetVariants' method instead."));
            }

            return ResolveVariation(instrument, variation, variabilityModel, applyRules).Variants;
        }
        
        /// <summary>
        /// Starts from the variation's Property Kind or its list of variant Ids and applies the
        /// satisfied rules in document order. For an instrument, it then either returns branding
        /// override values or drops restricted values. Example: variants [A,B] with one satisfied
        /// rule that adds "B,C" and removes "A" give [B,C], returned as FVM.Volume.B and
        /// FVM.Volume.C for FVM.Volume.
        /// </summary>
        private ResolvedVariation ResolveVariation(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, bool applyRules)
        {
            string[] variationParts = variation.Parts();
            // The second part is the Id looked up in the model; the first part later serves as the
            // branding scope.
            string variationName = variationParts[1];
            XElement variationElement = variabilityModel.Elements("Variation").SingleOrDefault(x => x.Attribute("Id").Value == variationName);

            if (variationElement == null)
            {
                return null;
            }

            // A Property element takes precedence: the start list is its single Kind value and any
            // Variants are ignored. With neither element, the list starts empty.
            Boolean variationIsProperty = variationElement.Element("Property") != null;
            List<string> valuesToReturn = variationIsProperty
                ? new List<string> { variationElement.Element("Property").Attribute("Kind").Value }
                : variationElement.Element("Variants")?.Elements("Variant").Select(x => x.Attribute("Id").Value).ToList() ?? new List<string>();

            // Later rules see the list as changed by earlier ones, including in dependencies on
            // the variation itself.
            if (applyRules)
            {
                IEnumerable<XElement> rules = variationElement.Element("Rules")?.Elements("Rule");

                if (rules != null)
                {
                    foreach (XElement rule in rules)
                    {
                        if (this.RuleSatisfied(instrument, variation, variabilityModel, rule, valuesToReturn))
                        {
                            // Each satisfied rule resets the flag. A rule without
                            // IsProperty="true" marks the result as variants even if the variation
                            // began as a property.
                            variationIsProperty = rule.Attribute("IsProperty")?.Value == "true";

                            // Only values not yet in the list are added.
                            var valuesToAdd = rule.Element("Add")?.Value.Split(',').Where(x => !valuesToReturn.Contains(x));
                            if (valuesToAdd != null)
                            {
                                valuesToReturn.AddRange(valuesToAdd);
                            }

                            // Names not in the list are ignored, and a missing Remove element
                            // yields nothing to remove.
                            var valuesToRemove = rule.Element("Remove")?.Value.Split(',').Where(valuesToReturn.Contains) ?? Enumerable.Empty<string>();
                            foreach (var rm in valuesToRemove)
                            {
                                valuesToReturn.Remove(rm);
                            }
                        }
                    }
                }
            }

            // token to return the actual variation. value together with the Scope variable
            string variationPrefix = variation;
            // Check if variation defines a scope (a certain set of parts) 
            string variationScope = variationElement.Attribute("SourceScope")?.Value;
            // Example: variation PTM.Volume with SourceScope FVM gives the prefix FVM.Volume.
            if (variationScope != null)
            {
                string[] scopeParts = variationScope.Parts();
                // Override parts of variation with parts from the scope (starting from the beginnning)
                variationPrefix = String.Join(".", variationParts.Select((variationPart, i) => i < scopeParts.Length ? scopeParts[i] : variationPart));
            }

            // if instrument == null then we are querying the FSVM - so we want all variants
            if (instrument is null)
            {
                // Branding documents are looked up per instrument model, so none apply without an
                // instrument.
                return new ResolvedVariation(variationIsProperty, valuesToReturn.Select(variationValue => variationPrefix + "." + variationValue));
            }

            // An override replaces the computed values entirely. Its values are returned as
            // written in the document, without the prefix and regardless of the rule results.
            IEnumerable<string> brandingOverrideValues = this.GetVariationOverrideValue(instrument.InternalInstrumentModel(), variationParts[0], variationName);
            if (brandingOverrideValues != null)
            {
                return new ResolvedVariation(variationIsProperty, brandingOverrideValues);
            }
            
            // Restriction links are matched against the full prefixed value, such as
            // FVM.Volume.High.
            return new ResolvedVariation(variationIsProperty, 
                valuesToReturn.Select(variationValue => variationPrefix + "." + variationValue)
                    .Where(x => !this.IsVariantBrandingRestricted(instrument.InternalInstrumentModel(), variationParts[0], x)));
        }

        /// <summary>
        /// A rule holds when any one of its Dependency elements is fully satisfied. Each element is
        /// a comma-separated list of terms that must all hold, so elements combine as OR and terms
        /// as AND. A term has the form [!]TYPE.Variation.Value, and a leading ! requires the value
        /// to be absent.
        /// </summary>
        private bool RuleSatisfied(HearingDeviceConfiguration instrument, string variation, XElement variabilityModel, XElement rule, List<string> variantsToReturn)
        {
            return rule
                .Elements("Dependency").Select(x => x.Value.Split(','))
                .Any(dependencies => dependencies.All(dependency =>
                    {
                        string[] parts = dependency.TrimStart('!').Split('.');
                        bool wantValue = !dependency.StartsWith("!", StringComparison.Ordinal);
                        // parts[0] and parts[1] name the variation and parts[2] is the value. A
                        // term with fewer than three dot-separated parts throws
                        // IndexOutOfRangeException.
                        string dependencyVariation = String.Format(CultureInfo.InvariantCulture, parts[0] + "." + parts[1]);
                        string requiredDependencyValue = parts[2];

                        // A dependency on the variation being resolved is checked against the list
                        // built so far, not by resolving it again, which would recurse forever.
                        // The "!" prefix is applied in this branch as for the other terms.
                        if (dependencyVariation == variation)
                        {
                            return wantValue == variantsToReturn.Contains(requiredDependencyValue);
                        }

                        // The term's type selects where it is checked: HIPC against instrument
                        // properties, FVM against the instrument's FVM, and PTM against the model
                        // currently being resolved.
                        switch (dependencyVariation.Parts(0))
                        {
                            case "HIPC":
                                // With no instrument, the term evaluates to false whether or not
                                // it carries the ! prefix.
                                if (instrument == null) 
                                {
                                    return false;
                                }
                                return wantValue == IsHipcDependencySatisfied(dependencyVariation, requiredDependencyValue, instrument);
                            case "FVM":
                                // Resolves the dependency recursively, with rules applied, against
                                // the instrument's FVM, even when the rule belongs to a program
                                // template.
                                return wantValue == IsVariabilityModelDependencySatisfied(dependencyVariation, requiredDependencyValue, instrument, this.GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion()));
                            case "PTM":
                                // Resolves against the same model that was passed in, such as the
                                // current template.
                                return wantValue == IsVariabilityModelDependencySatisfied(dependencyVariation, requiredDependencyValue, instrument, variabilityModel);
                            default:
                                var exception = new InvalidOperationException("Unknown dependency type: " + dependencyVariation);
                                this.Logger?.LogError(exception.GetDetailedException());
                                throw exception;    
                        }
                    })
                );
        }

        /// <summary>
        /// Requires a property whose key is the dependency variation and whose string value is the
        /// full term. For HIPC.Battery.Rechargeable, the instrument needs key HIPC.Battery with
        /// value HIPC.Battery.Rechargeable. Non-string values never match.
        /// </summary>
        private static bool IsHipcDependencySatisfied(string key, string value, HearingDeviceConfiguration instrument)
        {
            return instrument.Properties.Any(hipcProperty => hipcProperty.Key == key && (hipcProperty.Value as string) == $"{key}.{value}");
        }

        /// <summary>
        /// Resolves the dependency's variation with rules and branding applied, then checks whether
        /// the prefixed value key.value is among the results. An unknown variation counts as
        /// unsatisfied.
        /// </summary>
        private Boolean IsVariabilityModelDependencySatisfied(string key, string value, HearingDeviceConfiguration instrument, XElement variabilityModel)
        {
            var result = this.ResolveVariation(instrument, key, variabilityModel, true);
            return result != null && result.Contains($"{key}.{value}");
        }

        /// <summary>
        /// Shared by every instrument-based query. A null instrument throws ArgumentNullException,
        /// and the model and version read from it are checked as in the overloads that take them
        /// directly.
        /// </summary>
        private void ValidateInstrument(HearingDeviceConfiguration instrument)
        { 
            if (instrument == null)
            {
                var ex = new ArgumentNullException(nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }
            
            this.ValidateInternalInstrumentModel(instrument.InternalInstrumentModel());
            this.ValidateReleasePackageVersion(instrument.ReleasePackageVersion());
        }

        private void ValidateInternalInstrumentModel(string internalInstrumentModel)
        {
            if (string.IsNullOrEmpty(internalInstrumentModel))
            {
                var ex = new ArgumentException("The 'InternalInstrumentModel' is null or empty");
                this.Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }
        }

        private void ValidateReleasePackageVersion(Version releasePackageVersion)
        {
            if (releasePackageVersion == null)
            {
                var ex = new ArgumentException("The 'ReleasePackageVersion' is null");
                this.Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }
        }

        /// <summary>
        /// Requires exactly two parts, with the first equal to the expected type. For FVM,
        /// FVM.Volume passes while FVM.Volume.High and PTM.Volume are rejected.
        /// </summary>
        private void ValidateVariationName(string variation, string expectedType)
        {
            string[] variationParts = variation.Parts();
            string variationType = variationParts[0];
            if (variationParts.Length != 2 || variationType != expectedType)
            {
                var ex = new ArgumentException($"Invalid 'variation': '{variation}'. The format of the 'variation' parameter should be {expectedType}.<VariationName>");
                this.Logger?.LogError(ex.GetDetailedException());
                throw ex;
            }
        }

        /// <inheritdoc/>
        public string[] GetUserProgramTemplates(HearingDeviceConfiguration instrument)
        {
            // A template counts as a user template only if its PTM entry lists Standard among its
            // ProgramCycle variants and FVM.StandardProgramTemplates also selects it. A resolved
            // FVM.StandardProgramTemplates.Music becomes PTM.Template.Music and is kept only if a
            // Standard template has that Id. The result follows PTM template order, without
            // duplicates.
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetUserProgramTemplates"))
            {
                this.ValidateInstrument(instrument);
                // Every template needs exactly one ProgramCycle variation with a Variants element;
                // otherwise Single or the element access throws.
                var instrumentTypes = this.GetProgramTemplatesDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion())
                    .Elements("Template")
                    .Where(template => template
                        .Elements("Variation")
                        .Single(variation => variation.Attribute("Id").Value == "ProgramCycle")
                        .Element("Variants")
                        .Elements("Variant")
                        .Select(variant => variant.Attribute("Id").Value)
                        .Contains("Standard"))
                    .Select(template => template.Attribute("Id").Value);

                var variabilityModel = this.GetVariabilityModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
                // Rules and branding apply to this selection, so an override or restriction for
                // the instrument model changes the returned templates.
                var standardSelections = this.ResolveVariants(instrument, "FVM.StandardProgramTemplates", variabilityModel, true, true)
                    .Select(template => "PTM.Template." + template.Parts().Last());
                return instrumentTypes.Intersect(standardSelections).ToArray();
            }
        }

        /// <inheritdoc/>
        public string[] GetNonUserProgramTemplates(HearingDeviceConfiguration instrument)
        {
            // The complement of the Standard test in GetUserProgramTemplates, taken from the PTM
            // alone; the FVM selection is not consulted.
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetNonUserProgramTemplates"))
            {
                this.ValidateInstrument(instrument);
                return this.GetProgramTemplatesDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion())
                    .Elements("Template")
                    .Where(template => !template
                        .Elements("Variation")
                        .Single(x => x.Attribute("Id").Value == "ProgramCycle")
                        .Element("Variants")
                        .Elements("Variant")
                        .Select(variant => variant.Attribute("Id").Value)
                        .Contains("Standard"))
                    .Select(template => template.Attribute("Id").Value).ToArray();
            }
        }

        /// <inheritdoc/>
        public string GetProperty(HearingDeviceConfiguration instrument, string programTemplate, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetProperty(HearingDeviceConfiguration,ProgramTemplate,Variation)"))
            {
                this.ValidateInstrument(instrument);
                this.ValidateVariationName(variation, "PTM");
                var template = this.GetProgramTemplate(instrument, programTemplate);
                var property = this.ResolveProperty(instrument, variation, template, true);
                return property;
            }
        }

        /// <inheritdoc/>
        public string GetPropertyWithoutApplyingHipcRules(string internalInstrumentModel, Version releasePackageVersion, string programTemplate, string variation)
        {
            using (var ps = this.loggerFactory?.CreatePerformanceSensor("VariabilityModelService", "GetPropertyWithoutApplyingHipcRules(InternalInstrumentModel,releasePackageVersion,ProgramTemplate,Variation)"))
            {
                this.ValidateInternalInstrumentModel(internalInstrumentModel);
                this.ValidateReleasePackageVersion(releasePackageVersion);
                this.ValidateVariationName(variation, "PTM");
                HearingDeviceConfiguration instrument = CreateHearingDeviceConfiguration(internalInstrumentModel, releasePackageVersion);
                var template = this.GetProgramTemplate(instrument, programTemplate);
                var property = this.ResolveProperty(instrument, variation, template, false);
                return property;
            }
        }
        
        /// <summary>
        /// Returns null when the variation is missing from the template.
        /// </summary>
        private string ResolveProperty(HearingDeviceConfiguration instrument, string variation, XElement template, bool applyRules)
        {
            var resolvedVariation = ResolveVariation(instrument, variation, template, applyRules);
            return resolvedVariation?.Property;
        }

        /// <summary>
        /// A value is restricted when the model's restrictions document has a Restrictions element
        /// for this scope containing a Restriction whose Link equals the value. No document or no
        /// matching scope means nothing is restricted, while two Restrictions elements for one
        /// scope make SingleOrDefault throw.
        /// </summary>
        private bool IsVariantBrandingRestricted(string internalInstrumentModel, string scope, string variant)
        {
            // Document specifies restrictions for all brands that the IIM can be branded to.
            XElement document = this.RetrieveBrandingRestrictions(internalInstrumentModel);

            // Reading document with each set of restrictions filtered by current scope e.g. UserPreferences, Programming, LifestyleProgramming
            IEnumerable<string> scopedRestrictions = document?.Elements("Restrictions")
                .SingleOrDefault(x => x.Attribute("Scope").Value == scope)?
                .Elements("Restriction")
                .Select(x => x.Attribute("Link").Value);

            return scopedRestrictions != null && scopedRestrictions.Contains(variant);
        }
        
        /// <summary>
        /// Returns null when there is no document, no Override for the scope, or no Variation with
        /// this Id. Otherwise it returns the override's Variant Ids, or its Property Kind values
        /// when there is no Variants element. An override with neither yields an empty sequence,
        /// which still replaces the computed values.
        /// </summary>
        private IEnumerable<string> GetVariationOverrideValue(string internalInstrumentModel, string scope, string variation)
        {
            // Document specifies restrictions for all brands that the IIM can be branded to.
            XElement document = this.RetrieveBrandingRestrictions(internalInstrumentModel);

            // Reading document with each set of overrides filtered by current scope e.g. UserPreferences, Programming, LifestyleProgramming
            XElement variationOverride = document?.Elements("Override")
                .SingleOrDefault(x => x.Attribute("Scope").Value == scope)?
                .Elements("Variation")
                .SingleOrDefault(x => x.Attribute("Id").Value == variation);
            // Return null if no override is defined.
            if (variationOverride is null)
            {
                return null;
            }

            // Return variant or property
            return variationOverride.Element("Variants")?.Elements("Variant").Select(x => x.Attribute("Id").Value) ??
                   variationOverride.Elements("Property").Select(x => x.Attribute("Kind").Value);
        }

        /// <summary>
        /// Builds a configuration holding only the HIPC.InternalInstrumentModel and
        /// ReleasePackageVersion properties, for the overloads that take these values directly.
        /// </summary>
        private static HearingDeviceConfiguration CreateHearingDeviceConfiguration(string internalInstrumentModel, Version releasePackageVersion)
        {
            return new HearingDeviceConfiguration()
                .WithProperties(("HIPC.InternalInstrumentModel", internalInstrumentModel), ("ReleasePackageVersion", releasePackageVersion));
        }
    }
}
