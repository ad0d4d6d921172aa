/*
 * Serves configuration XML documents, one binary library and values read from them. Each item is
 * fetched from the injected backend reader service by a composed document id, often with a
 * version. Most documents tied to a generic model are checked by ValidateDocument against the
 * requested generic model and release package version before they are returned or stored. Some
 * results are kept in memory: single documents in plain fields loaded on first use, and per-key
 * results in SmallLruCache instances whose capacity is fixed at construction by
 * GetNumberOfCachedModels. When an updater service is supplied, its update events replace or reset
 * some of the single-document fields and are then raised again through DocumentUpdated.
 */
namespace Syrora.MpConfig
{
    using Composition;
    using Core;
    using Extensions;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// All fields below are per-instance state, so the caches and the update subscription belong to
    /// whichever instance the composition container creates.
    /// </summary>
    [Export(typeof(DocumentRetrieval), IsSingleton = true)]
    public class DocumentRetrieval
    {
        /// <summary>
        /// Backing field for Logger. It stays null until the first Logger read, and stays null
        /// after that when no logger factory was injected, which is why every log call uses the
        /// null-conditional operator.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Holds the portfolio document. It is loaded on the first RetrieveFullPortfolioDocument
        /// call or replaced directly by an update event, and GetGenericModelId searches it whenever
        /// a model-dependent cache misses.
        /// </summary>
        private XElement fullPortfolioCache;
        /// <summary>
        /// Keyed by generic model id and release package version. IsConceptSupported and
        /// RetrieveCompatibilityInformation also read through this cache, so they reuse one loaded
        /// generic model document.
        /// </summary>
        private SmallLruCache<GenericModelDependentDocumentLookup, XElement> genericModelCache;
        /// <summary>
        /// Keyed by internal instrument model and release version, so two instrument models that
        /// map to the same generic model get separate entries holding the same document.
        /// </summary>
        private SmallLruCache<InternalInstrumentModelDependentDocumentLookup, XElement> acousticalModelCache;
        private XElement styleRelationsCache;
        /// <summary>
        /// Holds the full properties document per instrument model and version;
        /// RetrievePropertiesAndUids builds its dictionaries from it.
        /// </summary>
        private SmallLruCache<InternalInstrumentModelDependentDocumentLookup, XElement> hipcPropertyValuesCache;
        /// <summary>
        /// Uses the same key type as the properties document cache but is a separate cache, so a
        /// hit here skips both the document lookup and the parsing of every property.
        /// </summary>
        private SmallLruCache<InternalInstrumentModelDependentDocumentLookup, Dictionary<string, uint>> hipcPropertyValuesUidsCache;
        private XElement hardwareValuesCache;
        private SmallLruCache<Version, XElement> hiidInterfaceCache;
        /// <summary>
        /// Null means the list is not loaded yet. The update event sets it back to null so that the
        /// next RetrieveHiidInterfaceVersions read reloads it from the backend.
        /// </summary>
        private Version[] hiidInterfaceVersions;
        private SmallLruCache<string, XElement> brandingRestrictionsCache;
        /// <summary>
        /// Keyed by HIID version and sized with the same count as the model caches.
        /// </summary>
        private SmallLruCache<Version, XElement> ESPlatformTargetsCache;
        /// <summary>
        /// Each entry holds every workflow of one generic model, release version and ES platform
        /// target, keyed by the workflow's name attribute.
        /// </summary>
        private SmallLruCache<EsPlatformDependentDocumentLookup, IDictionary<string, XElement>> actionWorkflowsCache;
        private SmallLruCache<GenericModelDependentDocumentLookup, XElement> prodRegsCache;
        /// <summary>
        /// Stores only the extracted effect Id strings, not the SimulationEffects document they
        /// came from.
        /// </summary>
        private SmallLruCache<GenericModelDependentDocumentLookup, string[]> simulationEffectsCache;
        private XElement utlServiceContractsCache;

        /// <summary>
        /// Key looked up in the service configuration when the cache configuration provider
        /// supplies no count.
        /// </summary>
        private const string ConfigurationFileModelsCacheKey = "NumberOfCachedModels";
        /// <summary>
        /// Used only when neither provider yields a count. A configured zero or negative count
        /// never falls back to this value.
        /// </summary>
        private const int DefaultNumberOfCachedModels = 2;

        /// <summary>
        /// The number of HIID interface versions to cache.
        /// </summary>
        private const int HiidInterfaceCacheSize = 4;

        /// <summary>
        /// Kept so the logger can be created lazily and so each SmallLruCache receives the same
        /// factory.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        // Private shortcurt to avoid all the ? comparisons
        private ILogger Logger => this.logger ??= this.loggerFactory?.CreateLogger<DocumentRetrieval>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentRetrieval"/> class.
        /// </summary>
        /// <param name="backendReaderService">The backend reader service.</param>
        /// <param name="backendUpdaterService">The backend updater service.</param>
        /// <param name="loggerFactory">Logging service.</param>
        [ImportingConstructor]
        public DocumentRetrieval(IConfigurationBackendReaderService backendReaderService,
                                 [Instance(IsOptional = true)] IConfigurationBackendUpdaterService backendUpdaterService,
                                 [Instance(IsOptional = true)] ILoggerFactory loggerFactory,
                                 [Instance(IsOptional = true)] IServiceConfigurationProvider serviceConfigurationProvider,
                                 [Instance(IsOptional = true)] ICacheConfigurationProvider numberOfCachedModelsProvider)
        {
            // Assigned first so the Logger property can already log the missing-backend error
            // below.
            this.loggerFactory = loggerFactory;
            this.BackendReaderService = backendReaderService;
            // The reader service is the only required dependency, and every retrieval goes through
            // it, so construction fails at once instead of at first use.
            if (this.BackendReaderService is null)
            {
                // The exception is built first so that the same instance is logged and then
                // thrown.
                var noBackendException = new ArgumentNullException(nameof(backendReaderService));
                this.Logger?.LogError(noBackendException.GetDetailedException());
                throw noBackendException;
            }

            // The caches must exist before any Retrieve method runs. Their capacity is fixed here
            // and is not changed later.
            this.InitializeCaching(this.GetNumberOfCachedModels(numberOfCachedModelsProvider, serviceConfigurationProvider));

            // Without an updater service no update events arrive, so the single-document fields
            // keep whatever was loaded first for the life of the instance.
            if (backendUpdaterService != null)
            {
                // The handler only touches single-document fields. Entries already held in the
                // SmallLruCache instances are left unchanged when a document is updated.
                backendUpdaterService.DocumentUpdated += (documentId, version, document) =>
                {
                    switch (documentId)
                    {
                        // The pushed document replaces the cached portfolio directly. Later
                        // model-id lookups search the new content without a backend read and
                        // without the UpdateLevel log line.
                        case "HearingSystemConfiguration.FullPortfolio":
                            this.fullPortfolioCache = document;
                            break;

                        // The pushed document is not stored here; only the version list is
                        // cleared, and RetrieveHiidInterfaceVersions rebuilds the array from the
                        // backend on its next read.
                        case "Hiid.HiidInterfaceVersions":
                            this.hiidInterfaceVersions = null;
                            break;

                        case "HearingSystemConfiguration.HardwareValues":
                            this.hardwareValuesCache = document;
                            break;

                        case "UtlServiceContracts.InstalledContracts":
                            this.utlServiceContractsCache = document;
                            break;
                    }

                    // Every update is raised again to this class's subscribers after the field
                    // refresh above, including ids the switch does not match, so subscribers
                    // observe the refreshed state.
                    this.DocumentUpdated?.Invoke(documentId, version, document);
                };
            }
        }

        /// <summary>
        /// Gets the backend reader service.
        /// </summary>
        /// <value>
        /// The backend reader service.
        /// </value>
        private IConfigurationBackendReaderService BackendReaderService { get; }

        /// <summary>
        /// Occurs when a document is updated.
        /// </summary>
        public event DocumentUpdatedEventHandler DocumentUpdated;

        #region PUBLIC METHODS

        /// <summary>
        /// Picks the capacity for the model caches in priority order: the cache configuration
        /// provider, then the parsed service configuration value, then DefaultNumberOfCachedModels.
        /// For example, a provider value of 5 wins even if the configuration says 3, while no
        /// provider and no key gives 2.
        /// </summary>
        private int GetNumberOfCachedModels(ICacheConfigurationProvider numberOfCachedModelsProvider, IServiceConfigurationProvider serviceConfigurationProvider)
        {
            // If the provider returns a value, the service configuration is never consulted.
            int? numberOfModelsToCache = numberOfCachedModelsProvider?.NumberOfCachedModels;
            if (!numberOfModelsToCache.HasValue)
            {
                // A missing provider or key produces a null string, which TryParse rejects.
                // Unparsable text such as 'abc' is rejected the same way, and both fall through to
                // the default.
                if (int.TryParse(serviceConfigurationProvider?.LookupValue(DocumentRetrieval.ConfigurationFileModelsCacheKey), out int n))
                {
                    numberOfModelsToCache = n;
                }
            }

            if (!numberOfModelsToCache.HasValue)
            {
                return DocumentRetrieval.DefaultNumberOfCachedModels;
            }

            // Negative counts are clamped to 0. A configured '-3' yields 0, whereas a missing
            // value yields 2.
            return Math.Max(numberOfModelsToCache.Value, 0);
        }

        /// <summary>
        /// Every model-related cache gets modelsToCache as its capacity; only the HIID interface
        /// cache uses the fixed HiidInterfaceCacheSize. The first argument is a name string for
        /// each cache, and the logger factory is passed on.
        /// </summary>
        private void InitializeCaching(int modelsToCache)
        {
            this.genericModelCache = new SmallLruCache<GenericModelDependentDocumentLookup, XElement>("GenericModel Cache", modelsToCache, this.loggerFactory);
            this.acousticalModelCache = new SmallLruCache<InternalInstrumentModelDependentDocumentLookup, XElement>("AcousticalModel Cache", modelsToCache, this.loggerFactory);
            this.hipcPropertyValuesCache = new SmallLruCache<InternalInstrumentModelDependentDocumentLookup, XElement>("HipcPropertyValues Cache", modelsToCache, this.loggerFactory);
            this.hiidInterfaceCache = new SmallLruCache<Version, XElement>("HiidInterface Cache", DocumentRetrieval.HiidInterfaceCacheSize, this.loggerFactory);
            this.brandingRestrictionsCache = new SmallLruCache<string, XElement>("BrandingRestrictions Cache", modelsToCache, this.loggerFactory);
            this.hipcPropertyValuesUidsCache = new SmallLruCache<InternalInstrumentModelDependentDocumentLookup, Dictionary<string, uint>>("HipcPropertyValuesUidsCache Cache", modelsToCache, this.loggerFactory);
            this.prodRegsCache = new SmallLruCache<GenericModelDependentDocumentLookup, XElement>("ProdRegs Cache", modelsToCache, this.loggerFactory);
            this.actionWorkflowsCache = new SmallLruCache<EsPlatformDependentDocumentLookup, IDictionary<string, XElement>>("ActionWorkflows Cache", modelsToCache, this.loggerFactory);
            this.simulationEffectsCache = new SmallLruCache<GenericModelDependentDocumentLookup, string[]>("SimulationEffects Cache", modelsToCache, this.loggerFactory);
            this.ESPlatformTargetsCache = new SmallLruCache<Version, XElement>("ESPlatformTargetsName", modelsToCache, this.loggerFactory);
        }

        /// <summary>
        /// Gets the full portfolio document.
        /// </summary>
        public XElement RetrieveFullPortfolioDocument()
        {
            // The null check makes this a lazy load. The backend is read once, and later calls
            // return the same element until an update event replaces it.
            if (this.fullPortfolioCache == null)
            {
                this.fullPortfolioCache = this.BackendReaderService.RetrieveDocument("HearingSystemConfiguration.FullPortfolio");
                // The UpdateLevel attribute may be absent. The null-conditional operator keeps
                // that from throwing, and the log line then reports 'None', as it also does for an
                // empty value.
                var updateLevelValue = this.fullPortfolioCache.Attribute("UpdateLevel")?.Value;
                this.Logger?.LogInformation("Active portfolio 'UpdateLevel': " + (string.IsNullOrEmpty(updateLevelValue) ? "None" : updateLevelValue));
            }

            return this.fullPortfolioCache;
        }

        /// <summary>
        /// Gets the generic model document.
        /// </summary>
        /// <param name="genericModel">The generic model.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public XElement RetrieveGenericModelDocument(string genericModel, Version releasePackageVersion)
        {
            // An empty model id or a null version yields null instead of an exception.
            // IsConceptSupported and RetrieveCompatibilityInformation dereference this result, so
            // they need non-empty input.
            if (string.IsNullOrEmpty(genericModel) || releasePackageVersion == null)
            {
                return null;
            }

            // The backend read below uses the lookup object's ReleasePackageVersion, not the raw
            // argument.
            var documentLookup = new GenericModelDependentDocumentLookup(genericModel, releasePackageVersion);
            if (!this.genericModelCache.TryGet(documentLookup, out XElement document))
            {
                // The document id is Parts(2) of the generic model id followed by '.GenericModel'.
                // The other model-specific document ids in this class are composed from the same
                // Parts(2) value.
                document = this.BackendReaderService.RetrieveDocument($"{(genericModel.Parts(2))}.GenericModel", documentLookup.ReleasePackageVersion);
                // Validation runs before Add. A document that fails the consistency check throws
                // InvalidOperationException and is never cached, so the next call tries the
                // backend again.
                DocumentRetrieval.ValidateDocument(document, genericModel, documentLookup.ReleasePackageVersion);
                this.genericModelCache.Add(documentLookup, document);
            }

            return document;
        }

        /// <summary>
        /// Maps an internal instrument model and release version to its generic model id by
        /// searching the full portfolio. It throws when no generic model matches.
        /// </summary>
        public string GetGenericModelId(string internalInstrumentModel, Version releasePackageVersion)
        {
            // Finds the one GenericModel element that has a child InternalInstrumentModel with the
            // given Id and, inside it, a ReleasePackage whose version satisfies MajorMinorEquals
            // with the request. SingleOrDefault throws InvalidOperationException if two
            // GenericModel elements both match.
            var genericModelElement = this.RetrieveFullPortfolioDocument()
                .Elements("GenericModel")
                .SingleOrDefault(gm => gm.Elements("InternalInstrumentModel")
                    .Any(iim => iim.Attribute("Id").Value == internalInstrumentModel
                        && iim.Elements("ReleasePackage")
                            .Any(rp => releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value)))));
            // No match means the portfolio does not list this instrument model for this release,
            // which is reported as ArgumentException after logging.
            if (genericModelElement == null)
            {
                var exception = new ArgumentException(string.Format($"No GenericModel defined for InternalInstrumentModel: '{internalInstrumentModel}', with release package version: {'\''}{releasePackageVersion}{'\''}"));
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            // The explicit string cast returns null, rather than throwing, if the matched
            // GenericModel has no Id attribute.
            return (string)genericModelElement.Attribute("Id");
        }

        /// <summary>
        /// Gets the document for Acoustical model.
        /// </summary>
        /// <param name="internalInstrumentModel">The InternalInstrumentModel id</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public XElement RetrieveAcousticalModelDocument(string internalInstrumentModel, Version releasePackageVersion)
        {
            // On a cache hit neither the portfolio nor the backend is touched.
            var documentLookup = new InternalInstrumentModelDependentDocumentLookup(internalInstrumentModel, releasePackageVersion);
            if (!this.acousticalModelCache.TryGet(documentLookup, out XElement document))
            {
                // The generic model id is needed twice: to build the document id and to validate
                // the result, whose metadata names the generic model rather than the instrument
                // model.
                var genericModel = this.GetGenericModelId(documentLookup.Model, documentLookup.ReleasePackageVersion);
                document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.AcousticalModel", documentLookup.ReleasePackageVersion);
                DocumentRetrieval.ValidateDocument(document, genericModel, documentLookup.ReleasePackageVersion);
                this.acousticalModelCache.Add(documentLookup, document);
            }

            return document;
        }

        /// <summary>
        /// Gets the document for style relation.
        /// </summary>
        public XElement RetrieveStyleRelationsDocument() =>
            this.styleRelationsCache ??= this.BackendReaderService.RetrieveDocument("StyleRelations.StyleRelations");

        /// <summary>
        /// Gets the document for properties.
        /// </summary>
        /// <param name="instrument">
        /// Information how the instrument should be programmed.
        /// </param>
        public XElement RetrievePropertiesDocument(HearingDeviceConfiguration instrument)
        {
            // Cache is using basically the same tuple as the documents is found with.
            var documentLookup = new InternalInstrumentModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            // A hit returns the cached document without resolving the generic model again.
            if (!this.hipcPropertyValuesCache.TryGet(documentLookup, out XElement document))
            {
                // Resolving through the portfolio means an instrument model missing from the
                // portfolio throws ArgumentException here, before any backend read.
                var genericModel = this.GetGenericModelId(documentLookup.InternalInstrumentModel, documentLookup.ReleasePackageVersion);
                document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.HIPCProperties", documentLookup.ReleasePackageVersion);
                DocumentRetrieval.ValidateDocument(document, genericModel, documentLookup.ReleasePackageVersion);
                // Added only after validation succeeds, so a mismatching document is never cached.
                this.hipcPropertyValuesCache.Add(documentLookup, document);
            }

            return document;
        }

        /// <summary>
        /// Return a set of Properties, name and uid from the properties document
        /// </summary>
        /// <param name="instrument">
        /// Information how the instrument should be programmed.
        /// </param>
        public Dictionary<string, uint> RetrievePropertiesAndUids(HearingDeviceConfiguration instrument)
        {
            // The key is built from the same two values as in RetrievePropertiesDocument, so both
            // caches describe the same instrument model and release.
            var documentLookup = new InternalInstrumentModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            if (!this.hipcPropertyValuesUidsCache.TryGet(documentLookup, out Dictionary<string, uint> uids))
            {
                // Takes every descendant of the Properties element, at any depth, as one entry of
                // Id to Uid. A repeated Id makes ToDictionary throw ArgumentException, and a Uid
                // that is not a valid unsigned integer makes uint.Parse throw.
                uids = this.RetrievePropertiesDocument(instrument).Element("Properties").Descendants().ToDictionary(x => x.Attribute("Id").Value, x => uint.Parse(x.Attribute("Uid").Value));
                // On a miss the properties document may also be loaded and cached through
                // RetrievePropertiesDocument, so one call can fill both caches.
                this.hipcPropertyValuesUidsCache.Add(documentLookup, uids);
            }

            return uids;
        }

        /// <summary>
        /// Gets the document for maturity toggle.
        /// </summary>
        /// <param name="instrument">
        /// Information how the instrument should be programmed.
        /// </param>
        public XElement RetrieveMaturityToggleDocument(HearingDeviceConfiguration instrument)
        {
            // No cache is consulted here, so each call resolves the generic model and reads the
            // backend again.
            var documentLookup = new InternalInstrumentModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            // The generic model id is needed for the document id and for validation, so an unknown
            // instrument model throws ArgumentException before the read.
            var genericModel = this.GetGenericModelId(documentLookup.InternalInstrumentModel, documentLookup.ReleasePackageVersion);

            // The try-variant is used and its result is checked for null below; a missing
            // MaturityToggles document is returned to the caller as null instead of failing.
            var document = this.BackendReaderService.TryRetrieveDocument($"{genericModel.Parts(2)}.MaturityToggles", documentLookup.ReleasePackageVersion);
            // Only a document that exists is validated; a null result is passed through unchecked.
            if (document != null)
            {
                DocumentRetrieval.ValidateDocument(document, genericModel, documentLookup.ReleasePackageVersion);
            }

            return document;
        }

        /// <summary>
        /// Gets the hardware values document.
        /// </summary>
        public XElement RetrieveHardwareValuesDocument() =>
            this.hardwareValuesCache ??= this.BackendReaderService.RetrieveDocument("HearingSystemConfiguration.HardwareValues");

        /// <summary>
        /// Confirms that a retrieved document's metadata names the requested generic model and a
        /// matching release package version, and throws InvalidOperationException otherwise. It is
        /// the shared consistency check for most model-specific reads.
        /// </summary>
        private static void ValidateDocument(XElement document, string genericModel, Version releasePackageVersion)
        {
            // A document without Configuration.Metadata gives null for both values below, which
            // fails the check whenever a generic model id was requested.
            var metadata = document.Element("Configuration.Metadata");
            var documentGenericModel = metadata?.Element("GenericModel")?.Value;
            var documentReleasePackageVersion = metadata?.Element("ReleasePackageVersion")?.Value;

            // The generic model must match exactly as a string. For example, metadata naming model
            // 'A' while 'B' was requested throws, and so does metadata with no
            // ReleasePackageVersion element. Version text that cannot be parsed makes the Version
            // constructor throw before the comparison.
            if (genericModel != documentGenericModel || documentReleasePackageVersion == null || !releasePackageVersion.MajorMinorEquals(new Version(documentReleasePackageVersion)))
            {
                throw new InvalidOperationException("Configuration data appear to be in an inconsistent state. The retrieved document is not valid for the provided instrument");
            }
        }

        /// <summary>
        /// Exposed as a property that returns the stored array itself, so every read after the
        /// first yields the same instance until an update event clears it.
        /// </summary>
        public Version[] RetrieveHiidInterfaceVersions
        {
            get
            {
                // Loaded lazily; the backend is read only while the field is null.
                if (this.hiidInterfaceVersions == null)
                {
                    var document = this.BackendReaderService.RetrieveDocument("Hiid.HiidInterfaceVersions");
                    // Each HiidInterfaceVersion child must carry a parsable Version attribute,
                    // otherwise the Version constructor throws and the field stays null.
                    this.hiidInterfaceVersions = document.Elements("HiidInterfaceVersion")
                        .Select(v => new Version(v.Attribute("Version").Value)).ToArray();
                }

                return this.hiidInterfaceVersions;
            }
        }

        /// <summary>
        /// Retrieves the HiidInterface with the specified version.
        /// </summary>
        /// <param name="version">Specified Hiid version.</param>
        public XElement RetrieveHiidInterface(Version version) => this.DoGetHiidInterface(version);

        /// <summary>
        /// Shared by RetrieveHiidInterface and RetrieveCompatibleHiidInterface, so both read
        /// through the same HIID interface cache.
        /// </summary>
        private XElement DoGetHiidInterface(Version version)
        {
            // A null version is answered with a warning and null instead of an exception.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            // HIID interface documents are cached per exact version, in a cache of fixed size
            // four.
            if (!this.hiidInterfaceCache.TryGet(version, out XElement document))
            {
                try
                {
                    // These documents are not checked with ValidateDocument; HIID documents carry
                    // no generic model to compare against.
                    document = this.BackendReaderService.RetrieveDocument("Hiid.HiidInterface", version);
                }
                catch (ArgumentException e)
                {
                    // The backend's ArgumentException becomes a warning and a null result. Nothing
                    // is cached, so a later call retries the backend.
                    this.Logger?.LogWarning($"Document could not be retrieved with version '{version}'.", e);
                    return null;
                }

                this.hiidInterfaceCache.Add(version, document);
            }

            return document;
        }

        /// <summary>
        /// Retrieves the compatible HIID interface document.
        /// <para>Returns null if either no interface version matches, or no corresponding document can be retrieved.</para>
        /// </summary>
        /// <param name="version">Specified Hiid version.</param>
        public HiidInterface RetrieveCompatibleHiidInterface(Version version)
        {
            // Same null handling as the other HIID lookups: a warning and a null result.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            // Picks the highest listed version with the same major number and a minor number not
            // above the request. For example, with versions 1.0, 1.2, 1.5 and 2.0 and a request
            // for 1.3, the candidates are 1.0 and 1.2 and the result is 1.2.
            var interfaceVersion = this.RetrieveHiidInterfaceVersions
                .Where(x => x.Major == version.Major && x.Minor <= version.Minor).ToArray().Max();
            // LINQ Max over an empty set of reference values returns null, which is the case when
            // no listed version has the requested major number and a small enough minor number.
            if (interfaceVersion == null)
            {
                return null;
            }

            // The chosen version is returned along with the document so callers know which
            // interface version was actually used, which may be lower than the one requested.
            var hiidInterface = this.DoGetHiidInterface(interfaceVersion);
            return new HiidInterface { Document = hiidInterface, Version = interfaceVersion };
        }

        /// <summary>
        /// Retrieves the HIIDmappings document with the specified version.
        /// </summary>
        /// <param name="version">Specified Hiid version.</param>
        public XElement RetrieveHiidMappings(Version version)
        {
            // Mappings are not cached, so each call reads the backend.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            try
            {
                // The backend's ArgumentException is turned into a warning and null below; other
                // exception types propagate to the caller.
                return this.BackendReaderService.RetrieveDocument("Hiid.HiidMappings", version);
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"HIID mappings document could not be retrieved with version '{version}'", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the HIIDmappings document with the specified version and esPlatformTarget
        /// </summary>
        /// <param name="version">Specified Hiid version.</param>
        public XElement RetrieveHiidMappings(Version version, string esPlatformTargetId)
        {
            // Both arguments are checked before any backend read; either check failing gives a
            // warning and null.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            // Without a target id the composed document id would end in a dot, so empty or null
            // targets are rejected here.
            if (string.IsNullOrEmpty(esPlatformTargetId))
            {
                this.Logger?.LogWarning("EsPlatformTarget UID cannot be found '" + esPlatformTargetId + "'.");
                return null;
            }

            try
            {
                // The target-specific id is the base id, a dot and the target id; there is no
                // fallback to the untargeted mappings when this read fails.
                var deliveredFolder = this.BackendReaderService.RetrieveDocument("Hiid.HiidMappings" + "." + esPlatformTargetId, version);
                return deliveredFolder;
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"HIID mappings document could not be retrieved with version '{version}' and esPlatformTarget '{esPlatformTargetId}'.", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the HIIDreaders document with the specified version.
        /// <para>Readers delivery must be collapsed before consumption, by using LinkedExtract tool.</para>
        /// </summary>
        /// <param name="version">Specified Hiid version</param>
        public XElement[] RetrieveHiidReaders(Version version)
        {
            // Readers arrive as a collection of documents rather than one document, hence the
            // array result.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            try
            {
                // Not cached and not validated; each call returns what the backend delivers for
                // this version.
                var deliveredFolder = this.BackendReaderService.RetrieveDocumentCollection("Hiid.HiidReaders", version);
                return deliveredFolder;
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"HIID readers package could not be retrieved with version '{version}'", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the HIIDreaders document with the specified version and esPlatformTarget
        /// <para>Readers delivery must be collapsed before consumption, by using LinkedExtract tool.</para>
        /// </summary>
        /// <param name="version">Specified Hiid version</param>
        public XElement[] RetrieveHiidReaders(Version version, string esPlatformTargetId)
        {
            // Null version and empty target both end in a warning and null, before the backend is
            // called.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            if (string.IsNullOrEmpty(esPlatformTargetId))
            {
                this.Logger?.LogWarning("EsPlatformTarget UID cannot be found '" + esPlatformTargetId + "'.");
                return null;
            }

            try
            {
                // Composed as 'Hiid.HiidReaders', a dot and the target id; a failed read is not
                // retried with the untargeted id.
                var deliveredFolder = this.BackendReaderService.RetrieveDocumentCollection("Hiid.HiidReaders" + "." + esPlatformTargetId, version);
                return deliveredFolder;
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"HIID readers package could not be retrieved with version '{version}' and esPlatformTarget '{esPlatformTargetId}'.", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the HIIDwriters document with the specified version.
        /// <para>Writers delivery must be collapsed before consumption, by using LinkedExtract tool.</para>
        /// </summary>
        /// <param name="version">Specified Hiid version</param>
        public XElement[] RetrieveHiidWriters(Version version)
        {
            // Mirrors RetrieveHiidReaders for writers, with the same null and failure handling.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            try
            {
                // Not cached; each call reads the backend again.
                var deliveredFolder = this.BackendReaderService.RetrieveDocumentCollection("Hiid.HiidWriters", version);
                return deliveredFolder;
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"HIID writers package could not be retrieved with version '{version}'", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the HIIDwriters document with the specified version and esPlatformTarget.
        /// <para>Writers delivery must be collapsed before consumption, by using LinkedExtract tool.</para>
        /// </summary>
        /// <param name="version">Specified Hiid version</param>
        public XElement[] RetrieveHiidWriters(Version version, string esPlatformTargetId)
        {
            // Same argument checks as the other target-specific HIID lookups.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            if (string.IsNullOrEmpty(esPlatformTargetId))
            {
                this.Logger?.LogWarning("EsPlatformTarget UID cannot be found '" + esPlatformTargetId + "'.");
                return null;
            }

            try
            {
                // Composed as 'Hiid.HiidWriters', a dot and the target id.
                var deliveredFolder = this.BackendReaderService.RetrieveDocumentCollection("Hiid.HiidWriters" + "." + esPlatformTargetId, version);
                return deliveredFolder;
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"HIID writers package could not be retrieved with version '{version}' and esPlatformTarget '{esPlatformTargetId}'.", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the HIIDmemorymap document with the specified version.
        /// </summary>
        /// <param name="version">Specified Hiid version.</param>
        public XElement RetrieveHiidMemoryMap(Version version)
        {
            // A null version gives a warning and null; a backend ArgumentException does the same
            // below.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            try
            {
                // Not cached and not validated.
                return this.BackendReaderService.RetrieveDocument("Hiid.HiidMemoryMap", version);
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"Document could not be retrieved with version '{version}'", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the HIIDmemorymap document with the specified version.
        /// </summary>
        /// <param name="version">Specified Hiid version.</param>
        public XElement RetrieveHiidMemoryMap(Version version, string esPlatformTargetId)
        {
            // Both the version and the target id must be present before the backend is called.
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            if (string.IsNullOrEmpty(esPlatformTargetId))
            {
                this.Logger?.LogWarning("EsPlatformTarget UID cannot be found '" + esPlatformTargetId + "'.");
                return null;
            }

            try
            {
                // The target id is appended to the base id with a dot; there is no fallback to the
                // untargeted memory map.
                return this.BackendReaderService.RetrieveDocument("Hiid.HiidMemoryMap" + "." + esPlatformTargetId, version);
            }
            catch (ArgumentException e)
            {
                this.Logger?.LogWarning($"Document could not be retrieved with version '{version}' and esPlatformTarget '{esPlatformTargetId}'", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves the  coredump memory map.
        /// </summary>
        /// <param name="genericModel">The generic model id.</param>
        /// <param name="releasePackageVersion">The relase package version.</param>
        /// <param name="esPlatformTarget">The ES Platform Target.</param>
        public XElement RetrieveCoreDumpMemoryMap(string genericModel, Version releasePackageVersion, string esPlatformTarget)
        {
            // The core dump map is optional. It is fetched only when the generic model document
            // lists CoreDumpMemoryMap under OptionalConceptsSupported, and null is returned
            // otherwise.
            if (this.IsConceptSupported(genericModel, releasePackageVersion, "CoreDumpMemoryMap"))
            {
                // Unlike the generic model read, the version passed here is converted with
                // ToMajorMinor, and the target is always appended to the id.
                var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.CoreDumpMemoryMap.{esPlatformTarget}", releasePackageVersion.ToMajorMinor());
                // Validation uses the caller's original version, not the converted one.
                DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
                return document;
            }

            return null;
        }

        /// <summary>
        /// Retrieves the latest HIID version.
        /// </summary>
        public Version GetLatestHiidVersion() =>
            this.RetrieveHiidInterfaceVersions.Max();

        /// <summary>
        /// Retrieves a BrandingRestrictions delivery.
        /// </summary>
        /// <param name="internalInstrumentModel">The Internal Instrument Model.</param>
        public XElement RetrieveBrandingRestrictions(string internalInstrumentModel)
        {
            // Keyed by the raw instrument model string, while the document id uses only its
            // Parts(2) value.
            if (!this.brandingRestrictionsCache.TryGet(internalInstrumentModel, out XElement document))
            {
                // No version is passed, and the try-variant is used, so a missing restrictions
                // document comes back as null rather than as an exception.
                document = this.BackendReaderService.TryRetrieveDocument($"BrandingRestrictions.{internalInstrumentModel.Parts(2)}", null);
                // The result is added whether or not it is null, and it is not run through
                // ValidateDocument.
                this.brandingRestrictionsCache.Add(internalInstrumentModel, document);
            }

            return document;
        }

        /// <summary>
        /// Retrieves an ESPlatformTargets document.
        /// </summary>
        /// <param name="hiidVersion">The requested HIID for which ESPlatformTarget.</param>
        public XElement RetrieveESPlatformTargetsDocument(Version hiidVersion)
        {
            // A null version gives a warning and null before any cache or backend access.
            if (hiidVersion == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            // Cached per HIID version in a cache sized by the model count.
            if (!this.ESPlatformTargetsCache.TryGet(hiidVersion, out XElement document))
            {
                try
                {
                    // Failures are caught below and never reach the cache, so the next call
                    // retries.
                    document = this.BackendReaderService.RetrieveDocument("Hiid.ESPlatformTargets", hiidVersion);
                }
                catch (ArgumentException e)
                {
                    this.Logger?.LogWarning($"ESPlatformTargets could not be retrieved with version '{hiidVersion}'.", e);
                    return null;
                }
                // Only a successfully read document is stored.
                this.ESPlatformTargetsCache.Add(hiidVersion, document);
            }

            return document;
        }

        /// <summary>
        /// Retrieves an ActionsInterface delivery.
        /// </summary>
        /// <param name="genericModel">The Generic Model.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public XElement RetrieveActionsInterface(string genericModel, Version releasePackageVersion)
        {
            // Not cached, so every call reads the backend and validates again.
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.ActionsInterface", releasePackageVersion.ToMajorMinor());
            // Throws InvalidOperationException if the delivered metadata does not match the
            // requested model and version.
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// Retrieves an ActionsBindings delivery.
        /// </summary>
        /// <param name="genericModel">The Generic Model id.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatform">The ES platform.</param>
        public XElement RetrieveActionsBindings(string genericModel, Version releasePackageVersion, string esPlatform)
        {
            // A null or empty platform selects the unsuffixed document. For example, esPlatform
            // 'P' selects the '.ActionsBindings.P' document, while null selects
            // '.ActionsBindings'.
            var esPlatformSuffix = string.IsNullOrEmpty(esPlatform) ? string.Empty : "." + esPlatform;
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.ActionsBindings{esPlatformSuffix}", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// Retrieves a collection of ActionsHelpers.
        /// </summary>
        /// <param name="genericModel">The Generic Model id.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatformTarget">The ES platform target.</param>
        public XElement[] RetrieveActionsHelpers(string genericModel, Version releasePackageVersion, string esPlatformTarget)
        {
            // Unlike the bindings lookup, the target is always appended to the id, even when it is
            // empty.
            var documents = this.BackendReaderService.RetrieveDocumentCollection($"{genericModel.Parts(2)}.ActionsHelpers.{esPlatformTarget}", releasePackageVersion.ToMajorMinor());
            foreach (var document in documents)
            {
                // Every document in the collection must pass validation; the first mismatch
                // throws, and no documents are returned.
                DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            }

            return documents;
        }

        /// <summary>
        /// Retrieves an ActionsWorkflow delivery.
        /// </summary>
        /// <param name="genericModel">The Generic Model id.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatformTarget">The ES platform target.</param>
        /// <param name="actionName">The workflow name.</param>
        public XElement RetrieveActionWorkflow(string genericModel, Version releasePackageVersion, string esPlatformTarget, string actionName)
        {
            // One cache entry covers all workflows of a model, version and target, so requests for
            // different action names share a single backend read.
            var documentLookup = new EsPlatformDependentDocumentLookup(genericModel, releasePackageVersion, esPlatformTarget);
            // A hit skips both the collection read and the validation.
            if (!this.actionWorkflowsCache.TryGet(documentLookup, out IDictionary<string, XElement> actionWorkflows))
            {
                // An empty or null target selects the unsuffixed collection, as in
                // RetrieveActionsBindings.
                var esPlatformSuffix = string.IsNullOrEmpty(documentLookup.EsPlatformTarget) ? string.Empty : "." + documentLookup.EsPlatformTarget;
                // Each workflow document is keyed by its 'name' attribute. Two workflows with the
                // same name make ToDictionary throw ArgumentException, and a workflow without that
                // attribute makes the read fail.
                actionWorkflows = this.BackendReaderService
                    .RetrieveDocumentCollection($"{genericModel.Parts(2)}.ActionsWorkflows{esPlatformSuffix}", documentLookup.ReleasePackageVersion)
                    .ToDictionary(key => key.Attribute("name").Value, workflow => workflow);
                // All workflows are validated before the dictionary is cached, so a single
                // mismatching workflow prevents caching of the whole set.
                foreach (var actionWorkflow in actionWorkflows.Values)
                {
                    DocumentRetrieval.ValidateDocument(actionWorkflow, genericModel, releasePackageVersion);
                };
                // Stored before the lookup below, so even a request for an unknown action name
                // leaves the loaded set cached.
                this.actionWorkflowsCache.Add(documentLookup, actionWorkflows);
            }

            // The dictionary indexer throws KeyNotFoundException when no workflow has the
            // requested name; no null is returned.
            return actionWorkflows[actionName];
        }

        /// <summary>
        /// Retrieves an effects Call Interface delivery.
        /// </summary>
        /// <param name="genericModel">The Generic Model id.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public XElement RetrieveEffectsInterface(string genericModel, Version releasePackageVersion)
        {
            // Not cached; reads and validates on every call.
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.EffectsInterface", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// Retrieves an EffectsTransformations delivery.
        /// </summary>
        /// <param name="genericModel">The Generic Model id.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatform">The ES platform.</param>
        public XElement RetrieveEffectsTransformations(string genericModel, Version releasePackageVersion, string esPlatform)
        {
            // An empty or null platform selects the unsuffixed EffectsTransformations document.
            var esPlatformSuffix = string.IsNullOrEmpty(esPlatform) ? string.Empty : "." + esPlatform;
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.EffectsTransformations{esPlatformSuffix}", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// Returns every dataflow document for the target, each validated against the requested
        /// model and version.
        /// </summary>
        public XElement[] RetrieveEffectsDataflows(string genericModel, Version releasePackageVersion, string esPlatformTarget)
        {
            // The target is always appended to the id, as with the helpers and workers
            // collections.
            var documents = this.BackendReaderService.RetrieveDocumentCollection($"{genericModel.Parts(2)}.EffectsDataflows.{esPlatformTarget}", releasePackageVersion.ToMajorMinor());
            foreach (var document in documents)
            {
                DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            }

            return documents;
        }

        /// <summary>
        /// Retrieves a collection of EffectsWorkers.
        /// </summary>
        /// <param name="genericModel">The Generic Model id.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatformTarget">The ES platform target.</param>
        public XElement[] RetrieveEffectsWorkers(string genericModel, Version releasePackageVersion, string esPlatformTarget)
        {
            // Same pattern as the dataflows: one collection read, and each document must pass
            // validation before the array is returned.
            var documents = this.BackendReaderService.RetrieveDocumentCollection($"{genericModel.Parts(2)}.EffectsWorkers.{esPlatformTarget}", releasePackageVersion.ToMajorMinor());
            foreach (var document in documents)
            {
                DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            }

            return documents;
        }

        /// <summary>
        /// A concept counts as supported when the generic model document has an
        /// OptionalConceptsSupported element containing a child named after the concept. A missing
        /// OptionalConceptsSupported element means false. The generic model document comes through
        /// its cache, so repeated checks cost no backend reads.
        /// </summary>
        private bool IsConceptSupported(string genericModel, Version releasePackageVersion, string concept) =>
            this.RetrieveGenericModelDocument(genericModel, releasePackageVersion).Element("OptionalConceptsSupported")?.Element(concept) != null;

        /// <summary>
        /// Retrieves the prod regs Map.
        /// </summary>
        /// <param name="genericModel">The generic model to use for transformation.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public XElement RetrieveProdRegsMap(string genericModel, Version releasePackageVersion)
        {
            // Cached per generic model and version; a hit returns the stored map without any
            // backend read.
            var documentLookup = new GenericModelDependentDocumentLookup(genericModel, releasePackageVersion);
            if (!this.prodRegsCache.TryGet(documentLookup, out XElement document))
            {
                // Read with the lookup's version, while validation below uses the caller's
                // argument.
                document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.ProdRegsMap", documentLookup.ReleasePackageVersion);
                DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
                this.prodRegsCache.Add(documentLookup, document);
            }

            return document;
        }

        /// <summary>
        /// Retrieves the ProdRegs Transformations.
        /// </summary>
        /// <param name="genericModel">The generic model to use for transformation.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public ProdRegsTransformationsPackage RetrieveProdRegsTransformations(string genericModel, Version releasePackageVersion)
        {
            // The index document lists the transformation parts in order and is the only document
            // here passed through ValidateDocument.
            var transformation = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.ProdRegsTransformations", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(transformation, genericModel, releasePackageVersion);

            // The package collection holds the part documents and the scope translation table, and
            // is read without validation.
            var transformationDocuments = this.BackendReaderService.RetrieveDocumentCollection($"{genericModel.Parts(2)}.ProdRegsTransformationsPackage", releasePackageVersion.ToMajorMinor());
            // Part names are taken in the order the index lists them; that order decides the order
            // of TransformationParts below.
            var parts = transformation.Element("TransformationParts").Elements("TransformationPart").Select(x => x.Attribute("Name").Value).ToList();

            // Only ProdRegsTransformationPart documents are candidates for the join; any other
            // document types in the package are ignored.
            var sortedParts = transformationDocuments.Where(x => x.Name.LocalName == "ProdRegsTransformationPart");
            // The PackageVersion attribute is optional; when it is absent or empty the package
            // version below is null.
            var packageVersion = transformation?.Element("TransformationParts").Attribute("PackageVersion")?.Value;
            // Configuration.Metadata is known to exist here because ValidateDocument passed; only
            // Generation inside it is optional.
            var generation = transformation.Element("Configuration.Metadata").Element("Generation")?.Value;
            // ScopeTranslation requires exactly one ProdRegsProgramSlot2RecordTable document;
            // Single throws if there are none or several. The join keeps the index order: with an
            // index listing 'B' then 'A' and package parts 'A' and 'B', the result is B then A. A
            // name with no matching part is dropped, and a name matched by two parts yields both.
            return new ProdRegsTransformationsPackage
            {
                ScopeTranslation =
                    transformationDocuments.Single(x => x.Name.LocalName == "ProdRegsProgramSlot2RecordTable"),
                TransformationParts = parts.Join(
                    sortedParts,
                    name => name,
                    part => part.Attribute("Name").Value,
                    (name, part) => part).ToArray(),
                // TransformationPackages PackageVersion is a Text, thus it needs to be converted into a
                // Version.
                PackageVersion = string.IsNullOrEmpty(packageVersion) ? null : Version.Parse(packageVersion),
                Generation = string.IsNullOrEmpty(generation) ? null : Version.Parse(generation)
            };
        }

        /// <summary>
        /// Gets prod regs function library binary  resource.
        /// </summary>
        /// <param name="genericModel">The generic model.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public byte[] GetProdRegsFunctionsLibrary(string genericModel, Version releasePackageVersion)
        {
            // Feature is optional
            if (this.IsConceptSupported(genericModel, releasePackageVersion, "ProdRegsFunctions"))
            {
                // Parts(2) of the generic model id, used as the prefix of the binary's id.
                var idAndOperatingSystem = genericModel.Parts(2);
                // The library is fetched as raw bytes and, unlike the XML documents, is not
                // validated.
                return this.BackendReaderService.RetrieveBinary($"{idAndOperatingSystem}.ProdRegsFunctions", releasePackageVersion.ToMajorMinor());
            }
            // Unsupported means null plus a warning, so callers must handle a null array.
            this.Logger?.LogWarning($"ProdRegsFunctions not supported. GenericModel '{genericModel}', releasePackageVersion '{releasePackageVersion}'");
            return null;
        }

        /// <summary>
        /// Gets HardwareValues transformation.
        /// </summary>
        /// <param name="genericModel">The generic model.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        public HwTransformationsPackage RetrieveHWTransformations(string genericModel, Version releasePackageVersion)
        {
            // Feature is optional
            if (this.IsConceptSupported(genericModel, releasePackageVersion, "HWTransformationsPackage"))
            {
                // The whole package is one collection read; nothing in it is run through
                // ValidateDocument.
                var allDocuments = this.BackendReaderService.RetrieveDocumentCollection($"{genericModel.Parts(2)}.HWTransformationsPackage", releasePackageVersion.ToMajorMinor());
                // Parts keep the order of the collection; unlike the ProdRegs package, no index
                // reorders them.
                var sortedParts = allDocuments.Where(x => x.Name.LocalName == "HWTransformationPart");
                // Exactly one HWTransformationPackage document is required, and Single throws
                // otherwise.
                var hwPackage = allDocuments.Single(x => x.Name.LocalName == "HWTransformationPackage");

                // Here the package version is read from the package element's Version attribute
                // rather than from a PackageVersion attribute.
                var packageVersion = hwPackage.Attribute("Version")?.Value;
                var generation = hwPackage.Element("Configuration.Metadata").Element("Generation")?.Value;

                return new HwTransformationsPackage
                {
                    TransformationParts = sortedParts.ToArray(),
                    // TransformationPackages Generation is a Text, thus it needs to be converted into a
                    // System.Version.
                    Generation = string.IsNullOrEmpty(generation) ? null : Version.Parse(generation),
                    PackageVersion = string.IsNullOrEmpty(packageVersion) ? null : Version.Parse(packageVersion)
                };
            }
            // When the concept is not supported, an empty package is returned rather than null, so
            // callers can iterate TransformationParts without a null check.
            return new HwTransformationsPackage { PackageVersion = null, Generation = null, TransformationParts = Array.Empty<XElement>() };
        }

        /// <summary>
        /// Gets the RuntimeMemoryMap.
        /// </summary>
        /// <param name="genericModel">The generic model.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatform">The ES platform.</param>
        public XElement RetrieveRuntimeMemoryMap(string genericModel, Version releasePackageVersion, string esPlatform)
        {
            // An empty or null platform selects the unsuffixed RuntimeMemoryMap document.
            var esPlatformSuffix = string.IsNullOrEmpty(esPlatform) ? string.Empty : $".{esPlatform}";
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.RuntimeMemoryMap{esPlatformSuffix}", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }


        /// <summary>
        /// Retrieves the runtime command map.
        /// </summary>
        /// <param name="genericModel">The generic model.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        /// <param name="esPlatform">The ES platform.</param>
        public XElement RetrieveRuntimeCommandMap(string genericModel, Version releasePackageVersion, string esPlatform)
        {
            // Same suffix rule as the memory map: a platform id is appended with a dot only when
            // it is present.
            var esPlatformSuffix = string.IsNullOrEmpty(esPlatform) ? string.Empty : $".{esPlatform}";
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.RuntimeCommandMap{esPlatformSuffix}", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// Fetches the default production effects for one hardware platform, not cached and
        /// validated against the model and version.
        /// </summary>
        public XElement RetrieveDefaultProductionEffectsConfiguration(string genericModel, Version releasePackageVersion, string hardwarePlatformId)
        {
            // Hardware Platform id consist of prefix 'HardwarePlatform.' and a string e.g. 'HardwarePlatform.M31'.
            // To retrieve HardwarePlatform id, the string 'HardwarePlatform.' is split out.
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.DefaultProductionEffectsConfiguration.{hardwarePlatformId.Parts(2)}", releasePackageVersion.ToMajorMinor());
            // Throws InvalidOperationException if the metadata names another model or release.
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// Same pattern as the production effects configuration, for the default production
        /// settings document.
        /// </summary>
        public XElement RetrieveDefaultProductionSettings(string genericModel, Version releasePackageVersion, string hardwarePlatform)
        {
            // Hardware Platform id consist of prefix 'HardwarePlatform.' and a string e.g. 'HardwarePlatform.M31'.
            // To retrieve HardwarePlatform id, the string 'HardwarePlatform.' is split out.
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.DefaultProductionSettings.{hardwarePlatform.Parts(2)}", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// An empty or null platform selects the unsuffixed FDSMEffectsMappings document; the
        /// result is validated but not cached.
        /// </summary>
        public XElement RetrieveFdsmEffectsMappings(string genericModel, Version releasePackageVersion, string esPlatform)
        {
            var esPlatformSuffix = string.IsNullOrEmpty(esPlatform) ? string.Empty : $".{esPlatform}";
            var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.FDSMEffectsMappings{esPlatformSuffix}", releasePackageVersion.ToMajorMinor());
            DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
            return document;
        }

        /// <summary>
        /// Returns the Id values of the model's simulation effects, cached per model and version.
        /// </summary>
        public string[] RetrieveSimulationEffects(string genericModel, Version releasePackageVersion)
        {
            var documentLookup = new GenericModelDependentDocumentLookup(genericModel, releasePackageVersion);
            // A hit returns the cached array, so callers share one array instance per key.
            if (!this.simulationEffectsCache.TryGet(documentLookup, out string[] idConcepts))
            {
                var document = this.BackendReaderService.RetrieveDocument($"{genericModel.Parts(2)}.SimulationEffects", releasePackageVersion.ToMajorMinor());
                DocumentRetrieval.ValidateDocument(document, genericModel, releasePackageVersion);
                // Only direct Effect children are read, and an Effect without an Id attribute
                // contributes nothing, so the array can be shorter than the number of Effect
                // elements.
                idConcepts = document.Elements("Effect")
                    .Attributes("Id").Select(x => x.Value).ToArray();
                // Cached only after validation and extraction both succeed.
                this.simulationEffectsCache.Add(documentLookup, idConcepts);
            }

            return idConcepts;
        }

        /// <summary>
        /// Optional like the other ProdRegs extras: it returns the worker documents when supported,
        /// or null with a warning otherwise.
        /// </summary>
        internal XElement[] GetProdRegsWorkers(string genericModel, Version releasePackageVersion)
        {
            // Feature is optional
            if (this.IsConceptSupported(genericModel, releasePackageVersion, "ProdRegsWorkers"))
            {
                // Returned unvalidated and uncached.
                var documents = this.BackendReaderService.RetrieveDocumentCollection($"{genericModel.Parts(2)}.ProdRegsWorkers", releasePackageVersion.ToMajorMinor());
                return documents;
            }
            // The warning covers the unsupported case only; backend failures during the read above
            // propagate.
            this.Logger?.LogWarning($"ProdRegsWorkers could not be retrieved for generic model '{genericModel}' and releasePackageVersion '{releasePackageVersion}'.");
            return null;
        }

        /// <summary>
        /// Gets hw transformation workers.
        /// </summary>
        /// <param name="genericModel">The generic model.</param>
        /// <param name="releasePackageVersion">The release package version.</param>
        internal XElement[] GetHwTransformationWorkers(string genericModel, Version releasePackageVersion)
        {
            // Feature is optional
            if (this.IsConceptSupported(genericModel, releasePackageVersion, "HwTransformationWorkers"))
            {
                // Read only when the generic model document lists HwTransformationWorkers as
                // supported; not validated or cached.
                var documents = this.BackendReaderService.RetrieveDocumentCollection($"{genericModel.Parts(2)}.HWTransformationWorkers", releasePackageVersion.ToMajorMinor());
                return documents;
            }
            // Callers get null rather than an empty array when the concept is not supported.
            this.Logger?.LogWarning($"HwTransformationWorkers could not be retrieved for generic model '{genericModel}' and releasePackageVersion '{releasePackageVersion}'.");
            return null;
        }

        /// <summary>
        /// Retrieve ServiceContract document as per serviceName and version.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <param name="version">The version.</param>
        public XElement RetrieveUtlServiceContract(string serviceName, Version version)
        {
            // No argument checks and no caching; every call reads the backend, and its exceptions
            // propagate.
            return this.BackendReaderService.RetrieveDocument($"UtlServiceContracts.{serviceName}", version);
        }

        /// <summary>
        /// Retrieve installed UTL service contracts.
        /// </summary>
        public XElement RetrieveInstalledUtlServiceContracts() =>
            this.utlServiceContractsCache ??= this.BackendReaderService.RetrieveDocument("UtlServiceContracts" + ".InstalledContracts");

        /// <summary>
        /// Retrieve compatibility information for a specific system.
        /// </summary>
        /// <param name="genericModel">The generic model identifier.</param>
        /// <param name="releasePackageVersion">The relevant release package version.</param>
        /// <param name="hardwarePlatformId">The hardware platform id.</param>
        public CompatibilityInformation RetrieveCompatibilityInformation(string genericModel, Version releasePackageVersion,
            string hardwarePlatformId)
        {
            // Goes through the generic model cache, so the document here has already passed
            // ValidateDocument when it was first loaded.
            var genericModelDocument = this.RetrieveGenericModelDocument(genericModel, releasePackageVersion);
            // Exactly one HardwarePlatform with the given Id is expected; SingleOrDefault throws
            // InvalidOperationException if several share it.
            var hardwarePlatform = genericModelDocument.Element("HardwarePlatforms").Elements("HardwarePlatform")
                .SingleOrDefault(h => h.Attribute("Id").Value == hardwarePlatformId);
            // A platform the model does not declare is reported as ArgumentException after
            // logging.
            if (hardwarePlatform is null)
            {
                var exception = new ArgumentException($"GenericModel '{genericModel}', ReleasePackageVersion '{releasePackageVersion}' does not contain HardwarePlatform '{hardwarePlatformId}'");
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            // DocumentVersions holds the per-document version entries; those tagged with a
            // HardwarePlatform attribute are matched against the requested platform below.
            var documentVersions = genericModelDocument.Element("DocumentVersions");
            // ProdRegsMap is optional; its absence gives a null version in the result.
            var prodRegsMapVersion = documentVersions.Element("ProdRegsMap")?.Attribute("Version").Value;
            // Configuration.Metadata exists because validation passed; only Generation inside it
            // is optional.
            var generation = genericModelDocument.Element("Configuration.Metadata").Element("Generation")?.Value;
            // At most one RuntimeCommandMap entry may name the platform; none gives a null
            // version.
            var runtimeCommandMapVersion = documentVersions.Elements("RuntimeCommandMap")
                .SingleOrDefault(x => x.Attribute("HardwarePlatform")?.Value == hardwarePlatformId)?.Attribute("Version").Value;

            // FinalImage follows the same rule: optional per platform, and at most one entry per
            // platform.
            var finalImageVersion = documentVersions.Elements("FinalImage")
                .SingleOrDefault(fe => fe.Attribute("HardwarePlatform")?.Value == hardwarePlatformId)?.Attribute("Version").Value;
            // Both app versions are optional, either as elements or as attributes, and missing
            // ones become null.
            var primaryAppVersion = documentVersions.Element("PrimaryAppVersion")?.Attribute("Version")?.Value;
            var maintenanceAppVersion = documentVersions.Element("MaintenanceAppVersion")?.Attribute("Version")?.Value;

            // Optional values become null when missing or empty. RuntimeMemoryMap must have
            // exactly one entry for the platform and HiidInterface must exist, or the conversion
            // throws. Uid attributes are parsed with the invariant culture so the result does not
            // depend on the current locale.
            return new CompatibilityInformation
            {
                Generation = string.IsNullOrEmpty(generation) ? null : new Version(generation),
                ProdRegsMapVersion = string.IsNullOrEmpty(prodRegsMapVersion) ? null : new Version(prodRegsMapVersion),
                ReleasePackageVersion = new Version(genericModelDocument.Element("Configuration.Metadata").Element("ReleasePackageVersion").Value),
                RuntimeCommandMapVersion = string.IsNullOrEmpty(runtimeCommandMapVersion) ? null : new Version(runtimeCommandMapVersion),
                RuntimeMemoryMapVersion = new Version(documentVersions.Elements("RuntimeMemoryMap").Single(x => x.Attribute("HardwarePlatform").Value == hardwarePlatformId).Attribute("Version").Value),
                FinalImageVersion = string.IsNullOrEmpty(finalImageVersion) ? null : new Version(finalImageVersion),
                HardwarePlatformConfiguration = Convert.ToUInt32(hardwarePlatform.Attribute("Uid").Value, CultureInfo.InvariantCulture),
                HardwarePlatformConfigurationVersion = hardwarePlatform.Attribute("Version").Value.ToSingleDigitVersion(),
                GenericModel = Convert.ToUInt32(genericModelDocument.Attribute("Uid").Value, CultureInfo.InvariantCulture),
                GenericModelVersion = genericModelDocument.Attribute("Version").Value.ToSingleDigitVersion(),
                HiidInterfaceVersion = new Version(documentVersions.Element("HiidInterface").Attribute("Version").Value),
                PrimaryAppVersion = string.IsNullOrEmpty(primaryAppVersion) ? null : new Version(primaryAppVersion),
                MaintenanceAppVersion = string.IsNullOrEmpty(maintenanceAppVersion) ? null : new Version(maintenanceAppVersion)
            };
        }
        #endregion
    }
}
