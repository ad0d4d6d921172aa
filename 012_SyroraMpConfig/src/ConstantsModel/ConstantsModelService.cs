/*
 * Looks up typed configuration constants and string selection frames for a hearing device. It
 * loads XML constants documents through a backend reader, picks one value group by resolving the
 * constant's dependencies, and converts that group's text. A GetConstant or TryGetConstant call
 * first validates the instrument. RetrieveConstant then checks a value cache, picks the document
 * by key prefix, and finds the Constant element. Equality and range dependencies come from
 * instrument properties, selection gates, variability variants or nested selection frames, and
 * ValueExtractor converts the chosen Value element. Documents are cached per model and major.minor
 * release, plus hardware platform or ES platform target where relevant, and each is located
 * through the generic model named in the full portfolio document. Argument, invalid-operation and
 * cast errors raised during retrieval are rethrown as an InvalidOperationException that lists the
 * instrument and the gates.
 */
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Syrora.MpConfig.ConstantsModel
{
    /// <summary>
    /// This service provides access to constants that control the hearing experience provided by the hearing system solution to its users.
    ///
    /// <para>
    /// Constants are collected in <b>constants documents</b>, of which there are several different types (such as ASTHI, HWIP, FDSM and CACP).
    /// Each of these has a specific purpose, e.g. expressing the hearing aid configuration or describing the response of the hardware.
    /// </para>
    ///
    /// <para>
    /// An example of usage of this service is:
    /// </para>
    ///
    /// <para>
    /// <code>ConstantsModelService constantsModelService;
    /// HearingDeviceConfiguration instrument;
    /// SelectionGate[] selectionGates;
    /// var spectrum = constantsModelService.GetConstant&lt;double[]&gt;("ASTHI.K10", instrument, selectionGates);</code>
    /// </para>
    ///
    /// <para>
    /// Constants are specified in an <b>constant frame</b> which differ between the different constants documents. For the ASTHI document it consists of the following elements
    /// </para>
    ///
    /// <list type="bullet">
    /// <item><description>FeatureFlags</description></item>
    /// <item><description>Constants</description></item>
    /// <item><description>Meta</description></item>
    /// </list>
    ///
    /// <para>
    /// Input to the service is typically an instrument and a number of selection gates. Where no selection gate is relevant, it can be left out of the call.
    /// The service determines a root dependency (such as <see cref="SelectionGate.HatsBackendName"/> OR a variability) on which a constant is dependent. Then
    /// a value is located via a number of dependency values.
    /// The constants are retrieved by finding the constant element in the constant frame orderd after their dependencies, matching the root dependency value against
    /// the corresponding attribute in the constant element.
    /// </para>
    ///
    /// <para>
    /// Example:
    /// </para>
    ///
    /// <para>
    /// Call:
    /// </para>
    ///
    /// <para>
    /// <code>var spectrum = constantsModelService.GetConstant&lt;double[]&gt;("ASTHI.K10", instrument, selectionGates);</code>
    /// </para>
    ///
    /// <para>
    /// gives the following information:
    /// </para>
    ///
    /// <list type="bullet">
    /// <item><description>The name of the constant "K10"</description></item>
    /// <item><description>The name/prefix of the ASTHI constant frame "ASTHI"</description></item>
    /// <item><description>That the dependency chain contains three SelectionGates (EffectControl, NumberOfHearingPrograms and FittingLevel and that a double[] should be returned</description></item>
    /// </list>
    ///
    /// <para>
    /// For some constants there are multiple ways to calculate the root dependency as seen with K09:
    /// </para>
    ///
    /// <code>
    /// &lt;Constant Id="K09" Meaning="CrossConnectionCorrection" Format="##0.0" Unit="dB" Reference="HATS_System_Properties_Requirements.doc ï¿½9.4.K09" Type="Spectrum"&gt;
    ///
    ///    &lt;ValueGroups&gt;
    ///        &lt;ValueGroup&gt;
    ///            &lt;Dependency&gt;HIPC.EndsideAudioIO.AudioInternalAudioPath&lt;/Dependency&gt;
    ///            &lt;Dependency&gt;HIPC.EndsideAudioIO.AudioInternalAudioPath&lt;/Dependency&gt;
    ///            &lt;Dependency&gt;NHP.3&lt;/Dependency&gt;
    ///            &lt;Dependency&gt;HIPC.FittingLevel.Low&lt;/Dependency&gt;
    ///            &lt;Value&gt;-99.0,0,0,0,0,0,0,0&lt;/Value&gt;
    ///        &lt;/ValueGroup&gt;
    ///
    ///        &lt;ValueGroup&gt;
    ///            &lt;Dependency&gt;*,HIPC.EndsideAudioIO.AudioInternalAcousticTransducer&lt;/Dependency&gt;
    ///            &lt;Dependency&gt;*&lt;/Dependency&gt;
    ///            &lt;Dependency&gt;*&lt;/Dependency&gt;
    ///            &lt;Dependency&gt;*&lt;/Dependency&gt;
    ///            &lt;Value&gt;10, -6, -3, 0, 0, 0, 1.0, 2.0&lt;/Value&gt;
    ///        &lt;/ValueGroup&gt;
    ///    &lt;/ValueGroups&gt;
    /// &lt;/Constant&gt;
    /// </code>
    ///
    /// <para>
    /// The constant above can either depend on selection gates with either HATS name EndsideAudioIO.AudioInternalAudioPath, EndsideAudioIO.AudioInternalAcousticTransducer OR
    /// on variabilities with names EndsideAudioIO.AudioInternalAudioPath and EndsideAudioIO.AudioInternalAcousticTransducer.
    ///
    /// </para>
    /// </summary>
    [Export(typeof(IQueryConstantsModel), IsSingleton = true)]
    public class ConstantsModelService : IQueryConstantsModel
    {
        /// <summary>
        /// Configuration key read from the generic service configuration when the dedicated
        /// provider gives no model cache size. With neither source, the default of 2 below applies.
        /// </summary>
        private const string ConfigurationFileModelsCacheKey = "NumberOfCachedModels";
        private const int DefaultNumberOfCachedModels = 2;
        /// <summary>
        /// Same fallback scheme as the model size, for the caches keyed by hardware platform (CACP,
        /// HWIP, FDSM) and for the selection gate assignment view.
        /// </summary>
        private const string ConfigurationFileHardwarePlatformCacheKey = "NumberOfCachedHardwarePlatforms";
        private const int DefaultNumberOfCachedHardwarePlatforms = 2;
        /// <summary>
        /// Fixed capacity of the value cache of converted constants. Unlike the document caches, no
        /// configuration source changes it.
        /// </summary>
        private const int ValueCacheSize = 300;

        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;

        /// <summary>
        /// Full portfolio document. GetFullPortfolioDocument loads it on first need, and the
        /// updater handler replaces it. Every generic model id is resolved from whatever this field
        /// holds at the time of a cache miss.
        /// </summary>
        private XElement fullPortfolioCache;

        /// <summary>
        /// Document caches keyed by internal model and major.minor release version. The CACP, HWIP
        /// and FDSM caches also key on the hardware platform id, and the ES platform cache on the
        /// ES platform target. InitializeCaching sizes all of them.
        /// </summary>
        private SmallLruCache<ModelDependentDocumentLookup, XElement> genericModelCache;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> acousticalModelCache;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> asthiConstantsCache;
        private SmallLruCache<HardwarePlatformDependentDocumentLookup, XElement> cacpConstantsCache;
        private SmallLruCache<HardwarePlatformDependentDocumentLookup, XElement> hwipConstantsCache;
        private SmallLruCache<HardwarePlatformDependentDocumentLookup, XElement> fdsmConstantsCache;
        private SmallLruCache<EsPlatformDependentDocumentLookup, XElement> esPlatformConstantsCache;
        /// <summary>
        /// Single slot rather than a cache: GetFsPlatformConstantsDocument reloads it whenever the
        /// version named in the generic model document changes.
        /// </summary>
        private XElement fsPlatformConstantsCache;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> selectionGateAssignmentViewCache;
        private SmallLruCache<ModelDependentDocumentLookup, XElement> ccpConstantsCache;

        /// <summary>
        /// Cache of converted constant values, keyed by instrument cache id, key, requested type
        /// and selection gates. It holds copies made by GetClonedValue, so entries are not shared
        /// with callers.
        /// </summary>
        private RandomEvictionCache<InstrumentAndSelectionGateDependentValueLookup, object> valueCache;

        /// <summary>
        /// Created lazily from the optional factory on first use. Without a factory the property
        /// stays null, and every Logger?. call is skipped.
        /// </summary>
        private ILogger Logger => this.logger ?? (this.logger = this.loggerFactory?.CreateLogger<ConstantsModelService>());

        /// <summary>
        /// Required source of every document. The constructor throws when it is null.
        /// </summary>
        private IConfigurationBackendReaderService BackendReaderService { get; set; }

        /// <summary>
        /// Optional service. When it is absent, an FVM dependency not supplied as a selection gate
        /// resolves to null and then falls back to a wildcard or fails.
        /// </summary>
        private IQueryVariabilityModel VariabilityModelService { get; set; }

        [ImportingConstructor]
        public ConstantsModelService(
                        IConfigurationBackendReaderService backendReaderService,
                        [Instance(IsOptional = true)] IConfigurationBackendUpdaterService configurationBackendUpdaterServiceService,
                        [Instance(IsOptional = true)] IConstantsModelServiceConfigurationProvider constantServiceConfigurationProvider,
                        [Instance(IsOptional = true)] IQueryVariabilityModel variabilityModelService,
                        [Instance(IsOptional = true)] ILoggerFactory loggerFactory,
                        [Instance(IsOptional = true)] IServiceConfigurationProvider serviceConfigurationProvider)
        {
            // Stored before the reader check so that the null-reader error below can already be
            // logged.
            this.loggerFactory = loggerFactory;

            this.BackendReaderService = backendReaderService;
            this.VariabilityModelService = variabilityModelService;

            if (this.BackendReaderService == null)
            {
                var exception = new ArgumentException("ConfigurationBackend Service can't be null", nameof(backendReaderService));
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            // Item1 is the model cache size and Item2 the hardware platform cache size, both
            // already clamped to zero or more.
            var cacheSizes = GetNumberOfCachedModels(constantServiceConfigurationProvider, serviceConfigurationProvider);
            this.InitializeCaching(cacheSizes.Item1, cacheSizes.Item2);

            // For offline scenarios - Ensure cache is invalidated / refreshed when appropriate
            if (configurationBackendUpdaterServiceService != null)
            {
                // The handler only swaps the portfolio field. Documents already in the per-model
                // caches keep their entries until evicted, and the updated portfolio is consulted
                // on the next cache miss.
                configurationBackendUpdaterServiceService.DocumentUpdated +=
                                                (documentId, version, document) =>
                                                {
                                                    // Only cache fullportfolio because this is the only file which in isolation can change configuration behaviour
                                                    if (documentId == "HearingSystemConfiguration.FullPortfolio")
                                                    {
                                                        this.fullPortfolioCache = document;
                                                    }
                                                };
            }
        }

        /// <summary>
        /// Each size comes from the dedicated provider first, then from the parsed service
        /// configuration value, then from the default. Example with no dedicated provider: a
        /// configured "5" gives 5, "-3" gives 0 through Math.Max, and a missing or non-numeric
        /// value gives 2. A result of zero is passed to the caches as is.
        /// </summary>
        private Tuple<int, int> GetNumberOfCachedModels(IConstantsModelServiceConfigurationProvider constantServiceConfigurationProvider, IServiceConfigurationProvider serviceConfigurationProvider)
        {
            int? cachedModels = constantServiceConfigurationProvider?.NumberOfCachedModels ??
                                (int.TryParse(serviceConfigurationProvider?.LookupValue(ConfigurationFileModelsCacheKey), out var number) ? number : (int?)null);
            int? cachedHardwarePlatforms = constantServiceConfigurationProvider?.NumberOfCachedHardwarePlatforms ??
                                (int.TryParse(serviceConfigurationProvider?.LookupValue(ConfigurationFileHardwarePlatformCacheKey), out var number2) ? number2 : (int?)null);

            int modelsToCache = cachedModels.HasValue ? Math.Max(cachedModels.Value, 0) : DefaultNumberOfCachedModels;
            int hardwarePlatformsToCache = cachedHardwarePlatforms.HasValue ? Math.Max(cachedHardwarePlatforms.Value, 0) : DefaultNumberOfCachedHardwarePlatforms;

            return Tuple.Create(modelsToCache, hardwarePlatformsToCache);
        }

        /// <summary>
        /// Model-keyed caches get the model count, and platform-keyed caches the platform count.
        /// The selection gate assignment view cache is keyed by model but sized with the platform
        /// count. The value cache receives a null logger factory.
        /// </summary>
        private void InitializeCaching(int modelsToCache, int hardwarePlatformsToCache)
        {
            this.genericModelCache = new SmallLruCache<ModelDependentDocumentLookup, XElement>("GenericModel Cache", modelsToCache, this.loggerFactory);
            this.asthiConstantsCache = new SmallLruCache<ModelDependentDocumentLookup, XElement>("AsthiConstants Cache", modelsToCache, this.loggerFactory);
            this.valueCache = new RandomEvictionCache<InstrumentAndSelectionGateDependentValueLookup, object>("ValueCache", ValueCacheSize, null);
            this.esPlatformConstantsCache = new SmallLruCache<EsPlatformDependentDocumentLookup, XElement>("ESPlatformConstants Cache", modelsToCache, this.loggerFactory);
            this.cacpConstantsCache = new SmallLruCache<HardwarePlatformDependentDocumentLookup, XElement>("CacpConstants Cache", hardwarePlatformsToCache, this.loggerFactory);
            this.hwipConstantsCache = new SmallLruCache<HardwarePlatformDependentDocumentLookup, XElement>("HwipConstants Cache", hardwarePlatformsToCache, this.loggerFactory);
            this.fdsmConstantsCache = new SmallLruCache<HardwarePlatformDependentDocumentLookup, XElement>("FdsmConstants Cache", hardwarePlatformsToCache, this.loggerFactory);
            this.acousticalModelCache = new SmallLruCache<ModelDependentDocumentLookup, XElement>("AcousticalModel Cache", modelsToCache, this.loggerFactory);
            this.selectionGateAssignmentViewCache = new SmallLruCache<ModelDependentDocumentLookup, XElement>("SelectionGateAssignmentView Cache", hardwarePlatformsToCache, this.loggerFactory);
            this.ccpConstantsCache = new SmallLruCache<ModelDependentDocumentLookup, XElement>("CcpConstants Cache", modelsToCache, this.loggerFactory);
        }

        /// <summary>
        /// The first call reads the portfolio from the backend. Later calls return the field, which
        /// the update handler may have replaced, without another read.
        /// </summary>
        private XElement GetFullPortfolioDocument()
        {
            if (this.fullPortfolioCache == null)
            {
                this.fullPortfolioCache = this.BackendReaderService.RetrieveDocument("HearingSystemConfiguration.FullPortfolio");
            }

            return this.fullPortfolioCache;
        }

        private string GetGenericModelId(string internalInstrumentModel, Version releasePackageVersion)
        {
            var genericModel = GetFullPortfolioDocument().Elements("GenericModel").SingleOrDefault(
                gm => gm.Elements("InternalInstrumentModel").Any(
                    iim => iim.Attribute("Id").Value == internalInstrumentModel &&
                    iim.Elements("ReleasePackage").Any(
                        rp => MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value), releasePackageVersion))));

            if (genericModel == null)
            {
                var exception = new ArgumentException($"No GenericModel defined for InternalInstrumentModel: '{internalInstrumentModel}' with release package version: '{releasePackageVersion}'");
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            return genericModel.Attribute("Id").Value;
        }

        /// <summary>
        /// Cache-aside loading used by all document getters. On a miss, the generic model id is
        /// resolved, the document name is built from it, and the document is validated before Add.
        /// A document that fails validation is therefore never cached and is fetched again on the
        /// next call.
        /// </summary>
        private XElement GetGenericModelDocument(HearingDeviceConfiguration instrument)
        {
            var lookup = new ModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            if (!this.genericModelCache.TryGet(lookup, out XElement doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".GenericModel", lookup.ReleasePackageVersion);
                // The generic model document is checked against its root Id attribute. The other
                // documents are checked against the GenericModel entry of their
                // Configuration.Metadata section.
                ValidateGenericModelDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.genericModelCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// Same cache-aside pattern as GetGenericModelDocument, for the AcousticalModel document,
        /// keyed by model and major.minor version.
        /// </summary>
        private XElement GetAcousticalModelDocument(HearingDeviceConfiguration instrument)
        {
            var lookup = new ModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            if (!this.acousticalModelCache.TryGet(lookup, out XElement doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".AcousticalModel", lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.acousticalModelCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// Serves the ASTHI prefix. The key holds only model and version, so every hardware
        /// platform of one model and release shares one ASTHI document.
        /// </summary>
        private XElement GetAsthiConstantsDocument(HearingDeviceConfiguration instrument)
        {
            var lookup = new ModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            if (!this.asthiConstantsCache.TryGet(lookup, out XElement doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".ASTHI", lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.asthiConstantsCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// Resolving the hardware platform loads the generic model document first, so one CACP
        /// lookup can consult two caches. The platform id is part of the key, so one model can hold
        /// one CACP document per platform.
        /// </summary>
        private XElement GetCacpConstantsDocument(HearingDeviceConfiguration instrument)
        {
            string hardwarePlatform = this.GetHardwarePlatformId(instrument);

            var lookup = new HardwarePlatformDependentDocumentLookup(instrument.InternalInstrumentModel(), hardwarePlatform, instrument.ReleasePackageVersion());
            if (!this.cacpConstantsCache.TryGet(lookup, out var doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                // The generic model id is resolved again here, while the platform id resolved
                // above also supplies part of the document name.
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".CACP." + lookup.HardwarePlatform.Parts(2), lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.cacpConstantsCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// Same flow as GetCacpConstantsDocument, for the HWIP document and its own cache.
        /// </summary>
        private XElement GetHwipConstantsDocument(HearingDeviceConfiguration instrument)
        {
            string hardwarePlatform = this.GetHardwarePlatformId(instrument);

            var lookup = new HardwarePlatformDependentDocumentLookup(instrument.InternalInstrumentModel(), hardwarePlatform, instrument.ReleasePackageVersion());
            if (!this.hwipConstantsCache.TryGet(lookup, out var doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".HWIP." + lookup.HardwarePlatform.Parts(2), lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.hwipConstantsCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// Same flow as GetCacpConstantsDocument, for the FDSM document and its own cache.
        /// </summary>
        private XElement GetFdsmConstantsDocument(HearingDeviceConfiguration instrument)
        {
            string hardwarePlatform = GetHardwarePlatformId(instrument);

            var lookup = new HardwarePlatformDependentDocumentLookup(instrument.InternalInstrumentModel(), hardwarePlatform, instrument.ReleasePackageVersion());
            if (!this.fdsmConstantsCache.TryGet(lookup, out var doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".FDSM." + lookup.HardwarePlatform.Parts(2), lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.fdsmConstantsCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// The cache key includes the ES platform target, so two platforms of one model with
        /// different targets get separate documents.
        /// </summary>
        private XElement GetEsPlatformConstantsDocument(HearingDeviceConfiguration instrument)
        {
            var esPlatformTarget = ResolveEsPlatformTarget(instrument);

            var lookup = new EsPlatformDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion(), esPlatformTarget);
            if (!this.esPlatformConstantsCache.TryGet(lookup, out var doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                // An empty target comes from a hardware platform without an EsPlatformTarget
                // element. It selects the document name with no target suffix.
                var esPlatformTargetExtension = string.IsNullOrEmpty(lookup.EsPlatformTarget) ? string.Empty : "." + lookup.EsPlatformTarget;
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".ESPlatformConstants" + esPlatformTargetExtension, lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.esPlatformConstantsCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// The version to load comes from the FSPlatformConstants entry in the generic model's
        /// DocumentVersions, not from the instrument's release version. The loaded document is not
        /// passed through ValidateDocument.
        /// </summary>
        private XElement GetFsPlatformConstantsDocument(HearingDeviceConfiguration instrument)
        {
            var internalCommunicationVersion = GetGenericModelDocument(instrument)
                                                         .Element("DocumentVersions")
                                                         .Element("FSPlatformConstants")
                                                         .Attribute("Version")
                                                         .Value;

            //Stored separately since this document only contains a single version of the constants.
            //By using the version number above, we can always retrieve the appropriate one.
            if (this.fsPlatformConstantsCache == null || this.fsPlatformConstantsCache.Attribute("Version").Value != internalCommunicationVersion)
            {
                this.fsPlatformConstantsCache = this.BackendReaderService.RetrieveDocument("FSPlatformConstants.FSPlatformConstants", new Version(internalCommunicationVersion));
            }

            return this.fsPlatformConstantsCache;
        }

        /// <summary>
        /// Maps selection frame names to the document prefix that holds them.
        /// GetSelectionGateInputSource reads it to route frame lookups.
        /// </summary>
        private XElement GetSelectionGateAssignmentViewDocument(HearingDeviceConfiguration instrument)
        {
            var lookup = new ModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            if (!this.selectionGateAssignmentViewCache.TryGet(lookup, out var doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".SelectionGateAssignmentView", lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.selectionGateAssignmentViewCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// Reached only when the generic model lists CCP under OptionalConceptsSupported. Otherwise
        /// RetrieveConstantsDocument returns null and the constant counts as not found.
        /// </summary>
        private XElement GetCcpConstantsDocument(HearingDeviceConfiguration instrument)
        {
            var lookup = new ModelDependentDocumentLookup(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
            if (!this.ccpConstantsCache.TryGet(lookup, out XElement doc))
            {
                var genericModelId = this.GetGenericModelId(lookup.InternalInstrumentModel, lookup.ReleasePackageVersion);
                doc = this.BackendReaderService.RetrieveDocument(genericModelId.Parts(2) + ".CCP", lookup.ReleasePackageVersion);
                ValidateDocument(doc, genericModelId, lookup.ReleasePackageVersion);
                this.ccpConstantsCache.Add(lookup, doc);
            }

            return doc;
        }

        /// <summary>
        /// Returns the Id of the single HardwarePlatform whose variations the instrument satisfies.
        /// No match throws ArgumentException, which RetrieveConstant wraps.
        /// </summary>
        private string GetHardwarePlatformId(HearingDeviceConfiguration instrument)
        {
            var hardwarePlatformSection = GetHardwarePlatformSection(instrument);

            if (hardwarePlatformSection == null)
            {
                throw new ArgumentException("The requested constant could not be retrieved because the provided " +
                                            "HearingDeviceConfiguration can't be mapped to a hardware platform definition. " +
                                            "Please check the HearingDeviceConfiguration", nameof(instrument));
            }

            return hardwarePlatformSection.Attribute("Id").Value;
        }

        /// <summary>
        /// Uses the same platform match as GetHardwarePlatformId but reads the optional
        /// EsPlatformTarget child. A platform without that child yields the empty string instead of
        /// an error.
        /// </summary>
        private string ResolveEsPlatformTarget(HearingDeviceConfiguration instrument)
        {
            var hardwarePlatformSection = GetHardwarePlatformSection(instrument);

            if (hardwarePlatformSection == null)
            {
                throw new ArgumentException("The requested constant could not be retrieved because the provided " +
                                            "HearingDeviceConfiguration can't be mapped to a hardware platform definition. " +
                                            "Please check the HearingDeviceConfiguration", nameof(instrument));
            }

            return hardwarePlatformSection.Element("EsPlatformTarget")?.Attribute("Id").Value ?? string.Empty;

        }

        /// <summary>
        /// Tests every HardwarePlatform in the generic model document against the instrument. Two
        /// matching platforms make SingleOrDefault throw InvalidOperationException. A platform with
        /// no Variation children matches any instrument, because All over an empty set is true.
        /// </summary>
        private XElement GetHardwarePlatformSection(HearingDeviceConfiguration instrument)
        {
            var hardwarePlatform = this.GetGenericModelDocument(instrument);
            if (hardwarePlatform == null)
            {
                return null;
            }

            var hardwarePlatformSection = hardwarePlatform
                    .Element("HardwarePlatforms")
                    .Elements("HardwarePlatform")
                    .SingleOrDefault(
                        platform => InstrumentMatchesHardwarePlatform(instrument, platform));

            return hardwarePlatformSection;
        }

        /// <summary>
        /// A platform matches only when all of its Variation elements are satisfied. Example:
        /// variations A with variants {A.1, A.2} and B with {B.1}. An instrument with A=A.2 and
        /// B=B.1 matches; one with B=B.2 does not.
        /// </summary>
        private static bool InstrumentMatchesHardwarePlatform(HearingDeviceConfiguration instrument, XElement platform)
        {
            return platform.Elements("Variation").All(variation =>
            {
                var variationValue = variation.Attribute("Id").Value;
                // Collects the Variant ids for this variation; a property value must equal one of
                // them.
                var variants = variation.Element("Variants")?.Elements("Variant").Select(x => x.Attribute("Id").Value);
                return VariationSatisfiedByInstrument(variationValue, variants, instrument);
            });
        }

        /// <summary>
        /// The FittingLevel variation counts as satisfied for instruments with a removable speaker
        /// or for which IsCrosDevice is true, whatever fitting level they carry. Every other
        /// variation needs an instrument property with exactly that key whose string value is one
        /// of the variants. A non-string property value turns into null through the as cast and
        /// does not match a listed variant.
        /// </summary>
        private static bool VariationSatisfiedByInstrument(string variation, IEnumerable<string> variants, HearingDeviceConfiguration instrument)
        {
            if (variation == "HIPC.FittingLevel")
            {
                if (instrument.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes" || instrument.IsCrosDevice())
                {
                    return true;
                }
            }

            return instrument.Properties.Any(property => property.Key == variation && variants.Contains(property.Value as string));
        }

        /// <summary>
        /// These checks run before any lookup, because every document cache key needs the model and
        /// the release version. The public GetConstant and TryGetConstant methods call this outside
        /// RetrieveConstant's try block, so these exceptions reach the caller without the wrapper.
        /// </summary>
        private void ValidateInstrument(HearingDeviceConfiguration instrument)
        {
            if (instrument == null)
            {
                var exception = new ArgumentNullException(nameof(instrument));
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            if (instrument.InternalInstrumentModel() == null)
            {
                var exception = new ArgumentException($"Invalid '{instrument}': The 'InternalInstrumentModel' on the provided instrument is null");
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }

            if (instrument.ReleasePackageVersion() == null)
            {
                var exception = new ArgumentException($"Invalid '{instrument}': The 'ReleasePackageVersion' on the provided instrument is null");
                this.Logger?.LogError(exception.GetDetailedException());
                throw exception;
            }
        }

        /// <summary>
        /// Rejects a document from the backend that belongs to another generic model or release.
        /// The metadata GenericModel must equal the full generic model id, and the metadata version
        /// must match on major and minor. Example: a request for 4.2 with metadata 4.2.17 passes,
        /// while 4.3.0 throws. A missing metadata section gives null values and fails as a
        /// mismatch.
        /// </summary>
        private static void ValidateDocument(XElement document, string genericModel, Version releasePackageVersion)
        {
            var configMetaData = document.Element("Configuration.Metadata");
            string actualProductModel = configMetaData?.Element("GenericModel")?.Value;
            string actualReleasePackageVersion = configMetaData?.Element("ReleasePackageVersion")?.Value;
            if (genericModel != actualProductModel ||
                actualReleasePackageVersion == null ||
                !MajorMinorEquals(releasePackageVersion, new Version(actualReleasePackageVersion)))
            {
                throw new InvalidOperationException(
                    "Configuration data appear to be in an inconsistent state. The retrieved document is not valid for the provided instrument");
            }
        }

        /// <summary>
        /// Same rule as ValidateDocument, except that the identity comes from the document's root
        /// Id attribute. Only the version is read from Configuration.Metadata.
        /// </summary>
        private static void ValidateGenericModelDocument(XElement document, string genericModel, Version releasePackageVersion)
        {
            var idAttribute = document.Attribute("Id")?.Value;
            var genericModelVersion = document.Element("Configuration.Metadata").Element("ReleasePackageVersion")?.Value;

            if (genericModel != idAttribute ||
                genericModelVersion == null ||
                !MajorMinorEquals(releasePackageVersion, new Version(genericModelVersion)))
            {
                throw new InvalidOperationException(
                    "Configuration data appear to be in an inconsistent state. The generic model document does not match the provided instrument");
            }
        }

        /// <summary>
        /// Build and revision are ignored. For example, 2.5.1 equals 2.5.9 but not 2.6.0. The
        /// document lookup keys apply the same rule by truncating versions.
        /// </summary>
        private static bool MajorMinorEquals(Version a, Version b) => a.Major == b.Major && a.Minor == b.Minor;

        /// <summary>
        /// Retrieves a constant of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the constant. The format should be: &lt;prefix>.&lt;constant&gt;</param>
        /// <param name="instrument">An optional HearingDeviceConfiguration, which can provide additional necessary data</param>
        /// <param name="selectionGates">Selection gates representing the user experience</param>
        /// <returns>The constant stored in the constant frame as the specified type</returns>
        /// <exception cref="System.ArgumentException">If the constant could not be found</exception>
        /// <exception cref="System.ArgumentNullException">If args contains null references</exception>
        /// <exception cref="System.ArgumentException">Invalid constant '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public T GetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates)
        {
            // The performance sensor is disposed when the block ends, including when the not-found
            // exception leaves it. With no logger factory the using holds null, which C# allows.
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "GetConstant(key,HearingDeviceConfiguration,SelectionGate[]). Key: " + key))
            {
                this.ValidateInstrument(instrument);

                if (this.RetrieveConstant(key, instrument, selectionGates, out T result))
                {
                    return result;
                }

                // Reached when no document or no Constant element with that name exists. Lookup
                // errors inside RetrieveConstant are thrown wrapped instead of returning false.
                throw new ArgumentException("The constant '" + key + "' could not be found. Consider using TryGetConstant() if appropriate.");
            }
        }

        /// <summary>
        /// Retrieves a constant of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the constant. The format should be: &lt;prefix>.&lt;constant&gt;</param>
        /// <param name="instrument">An optional HearingDeviceConfiguration, which can provide additional necessary data</param>
        /// <returns>The constant stored in the constant frame as the specified type</returns>
        /// <exception cref="System.ArgumentException">If the constant could not be found</exception>
        /// <exception cref="System.ArgumentNullException">If args contains null references</exception>
        /// <exception cref="System.ArgumentException">Invalid constant '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public T GetConstant<T>(string key, HearingDeviceConfiguration instrument)
        {
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "GetConstant(key,HearingDeviceConfiguration). Key: " + key))
            {
                this.ValidateInstrument(instrument);

                // Null selection gates mean every dependency must come from the instrument, the
                // variability model or a selection frame, or be marked as a wildcard.
                if (this.RetrieveConstant(key, instrument, null, out T result))
                {
                    return result;
                }

                throw new ArgumentException("The constant '" + key + "' could not be found. Consider using TryGetConstant() if appropriate.");
            }
        }

        /// <summary>
        /// Retrieves a constant of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the constant. The format should be: &lt;prefix>.&lt;constant&gt;</param>
        /// <param name="instrument">An optional HearingDeviceConfiguration</param>
        /// <param name="effectName">The name of the effect</param>
        /// <param name="effectState">The state of the effect</param>
        /// <returns>The constant stored in the constant frame as the specified type</returns>
        /// <exception cref="System.ArgumentException">If the constant could not be found</exception>
        /// <exception cref="System.ArgumentNullException">If args contains null references</exception>
        /// <exception cref="System.ArgumentException">Invalid constant '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public T GetConstant<T>(string key, HearingDeviceConfiguration instrument, string effectName, string effectState)
        {
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "GetConstant(key,HearingDeviceConfiguration,effectName,effectState). Key: " + key))
            {
                this.ValidateInstrument(instrument);

                // The effect name and state become one string gate. A single-part state such as On
                // for effect E is later expanded by GetSelectionGate to E.On.
                if (this.RetrieveConstant(key, instrument, new SelectionGate[] { new SelectionGateString() { Name = effectName, Value = effectState } }, out T result))
                {
                    return result;
                }

                throw new ArgumentException("The constant '" + key + "' could not be found. Consider using TryGetConstant() if appropriate.");
            }
        }

        /// <summary>
        /// Tries to Retrieves a constant of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the constant. The format should be: &lt;prefix>.&lt;constant&gt;</param>
        /// <param name="instrument">An optional HearingDeviceConfiguration, which can provide additional necessary data</param>
        /// <param name="constant">The constant stored in the constant frame as the specified type</param>
        /// <returns>True if value is found and valid, otherwise false</returns>
        /// <exception cref="System.ArgumentException">If the constant could not be found</exception>
        /// <exception cref="System.ArgumentNullException">If args contains null references</exception>
        /// <exception cref="System.ArgumentException">Invalid constant '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, out T constant)
        {
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "TryGetConstant(key,HearingDeviceConfiguration). Key: "+ key))
            {
                this.ValidateInstrument(instrument);

                // Returns false only for an unknown constant name or an unsupported CCP document.
                // Invalid keys, missing dependencies and conversion failures still throw.
                return this.RetrieveConstant(key, instrument, null, out constant);
            }
        }

        /// <summary>
        /// Tries to Retrieves a constant of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the constant. The format should be: &lt;prefix>.&lt;constant&gt;</param>
        /// <param name="instrument">An optional HearingDeviceConfiguration, which can provide additional necessary data</param>
        /// <param name="selectionGates">Selection gates representing the user experience</param>
        /// <param name="constant">The constant stored in the constant frame as the specified type</param>
        /// <returns>True if value is found and valid, otherwise false</returns>
        /// <exception cref="System.ArgumentException">If the constant could not be found</exception>
        /// <exception cref="System.ArgumentNullException">If args contains null references</exception>
        /// <exception cref="System.ArgumentException">Invalid constant '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates, out T constant)
        {
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "TryGetConstant(key,HearingDeviceConfiguration,SelectionGate[]). Key:  " + key))
            {
                this.ValidateInstrument(instrument);

                // Same as the overload without gates, except that the supplied gates can satisfy
                // HIPC, FVM, range and other dependencies before any fallback.
                return this.RetrieveConstant(key, instrument, selectionGates, out constant);
            }
        }

        /// <summary>
        /// Tries to Retrieves a constant of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the constant. The format should be: &lt;prefix>.&lt;constant&gt;</param>
        /// <param name="instrument">An optional HearingDeviceConfiguration, which can provide additional necessary data</param>
        /// <param name="effectName">The name of the effect</param>
        /// <param name="effectState">The state of the effect</param>
        /// <param name="constant">The constant stored in the constant frame as the specified type</param>
        /// <returns>True if value is found and valid, otherwise false</returns>
        /// <exception cref="System.ArgumentException">If the constant could not be found</exception>
        /// <exception cref="System.ArgumentNullException">If args contains null references</exception>
        /// <exception cref="System.ArgumentException">Invalid constant '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, string effectName, string effectState, out T constant)
        {
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "TryGetConstant(key,HearingDeviceConfiguration,effectName,effectState). Key: " + key))
            {
                this.ValidateInstrument(instrument);

                // Builds the same single string gate as the matching GetConstant overload, so both
                // reach the same value cache entries.
                return this.RetrieveConstant(key, instrument, new SelectionGate[] { new SelectionGateString() { Name = effectName, Value = effectState } }, out constant);
            }
        }

        /// <summary>
        /// Steps, in order: reject an unsupported T, split the key, try the value cache, load the
        /// document for the prefix, find the Constant by Id, pick the value element by its
        /// dependencies, convert it, and store a copy in the cache. The cache is consulted before
        /// any document, so a cached value is returned even after the portfolio has been replaced.
        /// </summary>
        private bool RetrieveConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates, out T result)
        {
            try
            {
                VerifyReturnType<T>();

                result = default;
                // The key must split into exactly two parts, prefix and constant name. For
                // example, ASTHI.K10 gives prefix ASTHI and name K10, while a single-part key
                // throws.
                var parts = key.Parts();
                if (parts.Length != 2)
                {
                    throw new ArgumentException("Invalid 'key': '" + key + "'. The format of the 'key' parameter should be <Prefix>.<ConstantName> - valid prefixes: ASTHI, HWIP, CACP, FDSM, ESPlatform and FSPlatform");
                }

                var constantModel = parts[0];
                var constantName = parts[1];

                // The instrument enters the key through its CacheId, alongside gates, key and
                // requested type. The same constant read as int[] and as double[] therefore
                // occupies two entries.
                var lookup = new InstrumentAndSelectionGateDependentValueLookup(instrument, selectionGates, key, typeof(T));

                if (this.valueCache.TryGetValue(lookup, out var value))
                {
                    // A hit is returned as a fresh copy, so the caller may modify it without
                    // altering the cached entry. If the cached object cannot be copied, the error
                    // is logged and the full lookup below runs instead.
                    if (GetClonedValue(ref result, value))
                    {
                        return true;
                    }
                    else
                    {
                        this.Logger?.LogError($"Could not clone value provided by value cache with key: {lookup}");
                    }
                }

                // Unknown prefixes throw inside RetrieveConstantsDocument. Only an unsupported CCP
                // yields null here, which makes constantElement null and the method return false.
                // Two Constant elements with the same Id make SingleOrDefault throw.
                var constantsDocument = RetrieveConstantsDocument(constantModel, instrument);
                var constantElement = constantsDocument?.Elements("Constant")
                                                        .SingleOrDefault(c => c.Attribute("Id").Value == constantName);
                if (constantElement == null)
                {
                    return false;
                }

                // A Format attribute on the document root takes precedence over the constant's own
                // Format. Both may be absent, leaving format null for ValueExtractor.
                string format = constantsDocument?.Attribute("Format")?.Value ?? constantElement.Attribute("Format")?.Value;

                Type targetType = typeof(T);
                var valueElement = ExtractValueElement(constantElement, instrument, selectionGates);
                // Every Constant must carry a Type attribute. It is passed to ValueExtractor
                // together with the requested T.
                string actualType = constantElement.Attribute("Type").Value;

                // Vector constants requested as jagged arrays are paired with their axis: element
                // 0 is the axis and element 1 the values. Example: axis 250,500,1000 with values
                // 1,2,3 gives {{250,500,1000},{1,2,3}}. Every other combination goes straight to
                // ValueExtractor with T.
                if (actualType == "VectorInt" && targetType == typeof(int[][]))
                {
                    int[] mz = ValueExtractor.ExtractValue<int[]>(valueElement, actualType, format);
                    int[] axis = ExtractAxis<int[]>(constantElement, constantsDocument, format);
                    result = (T)(object)new int[][] { axis, mz };
                }
                else if (actualType == "VectorDouble" && targetType == typeof(double[][]))
                {
                    double[] mz = ValueExtractor.ExtractValue<double[]>(valueElement, actualType, format);
                    double[] axis = ExtractAxis<double[]>(constantElement, constantsDocument, format);
                    result = (T)(object)new double[][] { axis, mz };
                }
                else
                {
                    result = ValueExtractor.ExtractValue<T>(valueElement, actualType, format);
                }

                var clonedValue = default(T);

                // The cache receives a copy while the caller keeps the freshly extracted result,
                // so neither sees the other's changes. Types that GetClonedValue does not handle
                // are still returned but not cached, so each request for them repeats the full
                // lookup.
                if (GetClonedValue(ref clonedValue, result))
                {
                    this.valueCache.Add(lookup, clonedValue);
                }
                else
                {
                    this.Logger?.LogError($"Could not clone reference type provided by value cache with key: {lookup}");
                }

                return true;
            }
            catch (Exception e)
            {
                // ArgumentNullException is an ArgumentException, so it is wrapped too. Other
                // exceptions, such as a FormatException from parsing, propagate unchanged. An
                // error already wrapped by a nested selection frame lookup gets wrapped a second
                // time.
                if (e is ArgumentException || e is InvalidOperationException || e is InvalidCastException)
                {
                    var exception = WrapException(e, "constant", key, instrument, selectionGates);
                    this.Logger?.LogError(exception.GetDetailedException());
                    throw exception;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Compares only the simple type name, so any type called Spectrum is rejected whatever its
        /// namespace. Callers use double[][] to get axis and values together.
        /// </summary>
        private void VerifyReturnType<T>()
        {
            var type = typeof(T);
            if (type.Name == "Spectrum")
            {
                throw new ArgumentException("The requested type '" + type.Name + "' is not supported. Please use 'double[][]' instead.");
            }
        }

        private static double[] Copy(double[] doubleArray)
        {
            var result = new double[doubleArray.Length];
            // Buffer.BlockCopy counts bytes, hence length times sizeof(double): 8 doubles copy 64
            // bytes. An empty array yields an empty copy.
            Buffer.BlockCopy(doubleArray, 0, result, 0, doubleArray.Length * sizeof(double));
            return result;
        }

        private static int[] Copy(int[] intArray)
        {
            var result = new int[intArray.Length];
            // Same byte-count rule as the double version: 8 ints copy 32 bytes.
            Buffer.BlockCopy(intArray, 0, result, 0, intArray.Length * sizeof(int));
            return result;
        }

        /// <summary>
        /// Produces a copy independent of the source for each supported type. Arrays and jagged
        /// arrays are copied row by row, while int, double, string and Complex are values or
        /// immutable and are passed through or rebuilt. The cast to T relies on the stored object
        /// having been produced for the same T, which the cache key's Type guarantees. Any other
        /// type returns false and leaves result unchanged.
        /// </summary>
        private static bool GetClonedValue<T>(ref T result, object objectToClone)
        {
            switch (objectToClone)
            {
                case int[][] ii:
                    {
                        // Each row is copied separately, so modifying a row of the returned jagged
                        // array does not reach the cached rows.
                        var copy = new int[ii.Length][];
                        for (int i = 0; i < ii.Length; i++)
                        {
                            copy[i] = Copy(ii[i]);
                        }

                        result = (T)(object)copy;
                        return true;
                    }

                case double[][] di:
                    {
                        var copy = new double[di.Length][];
                        for (int i = 0; i < di.Length; i++)
                        {
                            copy[i] = Copy(di[i]);
                        }

                        result = (T)(object)copy;
                        return true;
                    }

                case int[] i:
                    {
                        result = (T)(object)Copy(i);
                        return true;
                    }

                case double[] d:
                    {
                        result = (T)(object)Copy(d);
                        return true;
                    }

                case double d:
                    {
                        result = (T)(object)d;
                        return true;
                    }

                case int i:
                    {
                        result = (T)(object)i;
                        return true;
                    }

                case string s:
                    {
                        result = (T)(object)s;
                        return true;
                    }

                case System.Numerics.Complex c:
                    {
                        var copy = new System.Numerics.Complex(c.Real, c.Imaginary);
                        result = (T)(object)copy;
                        return true;
                    }

                case System.Numerics.Complex[] ca:
                    {
                        var copy = ca.Select(a => new System.Numerics.Complex(a.Real, a.Imaginary)).ToArray();
                        result = (T)(object)copy;
                        return true;
                    }

                case System.Numerics.Complex[][] ca:
                    {
                        // Rebuilds every Complex of every row. The outer and inner arrays are both
                        // new, matching the int and double jagged cases.
                        var copy = ca.Select(a => (a.Select(c => new System.Numerics.Complex(c.Real, c.Imaginary)).ToArray())).ToArray();
                        result = (T)(object)copy;
                        return true;
                    }

                default:
                    return false;
            }
        }

        /// <summary>
        /// The gates are joined with commas using each gate's ToString, or shown as "empty" when
        /// the array is null. The original error is kept as InnerException.
        /// </summary>
        private static InvalidOperationException WrapException(Exception exception, string requestedEntity, string requestedElement, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates)
        {
            var selectionGatesAsString = selectionGates == null
                                             ? "empty"
                                             : string.Join(
                                                 ",",
                                                 from x in selectionGates
                                                 select x);

            return new InvalidOperationException($"Retrieving the {requestedEntity} '{requestedElement}' failed using the provided arguments:\n\nInstrument:\n{instrument}\nSelection gates:\n{selectionGatesAsString}\n\n", exception);
        }

        /// <summary>
        /// Chooses one ValueGroup of a constant or selection frame from the Dependencies (equality)
        /// and RangeDependencies attributes of ValueGroups. With neither attribute, the first
        /// ValueGroup is used. With equality only, or a single range dependency, groups are matched
        /// on their Dependency children. With both kinds, or two or more range dependencies, each
        /// group is matched through its DependencyGroup children. No matching group throws
        /// InvalidOperationException listing the resolved values.
        /// </summary>
        private XElement ExtractValueElement(XElement constantElement, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates)
        {
            XElement valueGroup;
            var valueGroups = constantElement.Element("ValueGroups");
            var dependencies = valueGroups.Attribute("Dependencies")?.Value;
            bool hasEqualityDependencies = !string.IsNullOrEmpty(dependencies);
            string providedEqualityDependencyValues = null;
            if (hasEqualityDependencies)
            {
                // Resolves every name in the attribute through GetDependencyValue and joins the
                // results with commas in attribute order. The tuples written in the document must
                // list their entries in that same order.
                providedEqualityDependencyValues = this.CreateEqualityDependencyValue(dependencies, instrument, selectionGates);
            }

            var rangeDependencies = valueGroups.Attribute("RangeDependencies")?.Value;
            bool hasRangeDependencies = !string.IsNullOrEmpty(rangeDependencies);
            IEnumerable<SelectionGate> providedRangeDependencyValues = null;
            if (hasRangeDependencies)
            {
                // Range values come only from selection gates, never from the instrument, and a
                // missing gate throws before any group is tested.
                providedRangeDependencyValues = CreateRangeDependencyValues(selectionGates, rangeDependencies);
            }

            // Example: RangeDependencies="A" alone takes the single-range path.
            // RangeDependencies="A,B", or Dependencies together with any range dependency, takes
            // the DependencyGroup path.
            bool hasRangeAndEqualityDependencies = (hasEqualityDependencies && hasRangeDependencies) ||
                                 (hasRangeDependencies && providedRangeDependencyValues.Count() > 1);
            if (!hasEqualityDependencies && !hasRangeDependencies)
            {
                // Only the first ValueGroup is read; any further groups are ignored.
                valueGroup = valueGroups.Element("ValueGroup");
            }
            else if (!hasRangeAndEqualityDependencies)
            {
                if (hasEqualityDependencies)
                {
                    // The best-fitting tuple is chosen first and then looked up by exact text. If
                    // two ValueGroups both contain that exact tuple, SingleOrDefault throws.
                    string compareValue = GetClosestMatchingDependency(valueGroups, providedEqualityDependencyValues);

                    valueGroup = valueGroups.Elements("ValueGroup")
                        .SingleOrDefault(
                            x => x.Elements("Dependency")
                                .Any(dependency => dependency.Value == compareValue));
                }
                else
                {
                    //only one dependency:
                    var compareValue = providedRangeDependencyValues.Single();

                    // The one range gate is tested against every Dependency of every group. A
                    // group matches when any of its rules holds, and more than one matching group
                    // throws.
                    valueGroup = valueGroups.Elements("ValueGroup")
                        .SingleOrDefault(
                            x => x.Elements("Dependency")
                                .Any(dependency => EvaluateRangeDependencyRule(dependency, compareValue)));
                }
            }
            else
            {
                // A group matches when exactly one of its DependencyGroup children passes
                // EvaluateDependencyGroup. Two passing children within one group make the inner
                // SingleOrDefault throw, and two matching groups make the outer one throw.
                valueGroup = valueGroups.Elements("ValueGroup")
                    .SingleOrDefault(
                        valueGroup => valueGroup.Elements("DependencyGroup")
                                          .SingleOrDefault(
                                              dependencyGroup => EvaluateDependencyGroup(
                                                  dependencyGroup,
                                                  providedEqualityDependencyValues,
                                                  providedRangeDependencyValues)) != null);
            }

            if (valueGroup == null)
            {
                // Each range dependency name is paired with the gate supplied for it. Zip stops at
                // the shorter sequence, which here is equal in length to the names.
                var allRangeDependencies = hasRangeDependencies
                                               ? $" and range values '{string.Join(", ", rangeDependencies.Split(',').Zip(providedRangeDependencyValues, (dep, val) => $"({dep} : {val})"))}'"
                                               : string.Empty;

                throw new InvalidOperationException(
                    "A constant value could not be found using the resolved dependencies: '" +
                    providedEqualityDependencyValues + "'" + allRangeDependencies);
            }

            // The caller converts this Value element: through ValueExtractor for constants, or as
            // raw text for selection frames.
            return valueGroup.Element("Value");
        }

        /// <summary>
        /// Among all Dependency tuples of all groups that fit the input, picks the one with the
        /// fewest asterisk characters. An exact entry therefore beats a partial wildcard, which
        /// beats a full wildcard, and ties keep document order because OrderBy is stable. Example:
        /// input Low,3 fits both *,* (two asterisks) and Low,* (one), so Low,* is returned. A
        /// negated entry such as !Low counts as zero asterisks, like an exact one.
        /// </summary>
        private static string GetClosestMatchingDependency(XElement valueGroups, string compareValue)
        {
            var bestMatch =
            (from valueGroup in valueGroups.Elements("ValueGroup")
             from dependency in valueGroup.Elements("Dependency")
             where IsValidDependency(dependency.Value, compareValue)
             select new { dependencyValue = dependency.Value, asteriskCount = dependency.Value.Count(x => x == '*') })
            .OrderBy(x => x.asteriskCount).FirstOrDefault();

            if (bestMatch != null)
            {
                return bestMatch.dependencyValue;
            }

            throw new ArgumentException($"GetClosestMatchingDependency-> Unable to locate the matching dependency for '{compareValue}'.", nameof(compareValue));
        }

        /// <summary>
        /// A tuple fits when each of its comma-separated entries is satisfied by the input entry at
        /// the same position. Example: *,!Low fits High,Medium with two of two satisfied, but not
        /// High,Low, where only one is. The input must have at least as many entries as the tuple,
        /// since inputValues is indexed by the tuple's positions; extra input entries are not
        /// checked.
        /// </summary>
        private static bool IsValidDependency(string constantDependencyTuple, string inputValueTuple)
        {
            var constantDependencies = constantDependencyTuple.Split(',');
            var inputValues = inputValueTuple.Split(',');

            var matches = constantDependencies
                .Where((dependency, index) => IsDependencySatisfied(dependency, inputValues[index]))
                .Count();

            return matches == constantDependencies.Length;
        }

        /// <summary>
        /// An entry is satisfied by exact text, by the wildcard *, or by a negation !v when the
        /// input differs from v. TrimStart removes every leading '!', so !!v behaves like !v. An
        /// input of * from an absent optional dependency matches only a * entry or a negation.
        /// </summary>
        private static bool IsDependencySatisfied(string dependency, string inputValue)
        {
            if (dependency == inputValue)
            {
                return true;
            }

            if (dependency == "*")
            {
                return true;
            }

            if (dependency.StartsWith("!", StringComparison.Ordinal))
            {
                var antiDependency = dependency.TrimStart('!');
                return antiDependency != inputValue;
            }

            return false;
        }

        /// <summary>
        /// When equality values were resolved, the group's first Dependency is an equality tuple
        /// checked with IsValidDependency, and the rest are range rules. Otherwise all Dependency
        /// children are range rules. Range rules pair with the range gates by position, in
        /// RangeDependencies order, and all must hold.
        /// </summary>
        private static bool EvaluateDependencyGroup(
            XElement dependencyGroupElement,
            string providedEqualityDependencyValues,
            IEnumerable<SelectionGate> providedRangeDependencyValues)
        {
            var remainingDependencies = dependencyGroupElement.Elements("Dependency").ToList();
            if (!string.IsNullOrEmpty(providedEqualityDependencyValues))
            {
                if (IsValidDependency(
                    remainingDependencies.First().Value,
                    providedEqualityDependencyValues))
                {
                    remainingDependencies = remainingDependencies.Skip(1).ToList();
                }
                else
                {
                    return false;
                }
            }

            // A group whose only Dependency was the equality tuple passes on that tuple alone.
            if (!remainingDependencies.Any())
            {
                return true;
            }

            // Zip stops at the shorter sequence, so surplus rules or surplus gates are not
            // evaluated and cannot reject the group.
            var comparisonResults = remainingDependencies.Zip(
                providedRangeDependencyValues,
                EvaluateRangeDependencyRule);
            return comparisonResults.All(result => result);
        }

        /// <summary>
        /// Every attribute of the Dependency element is one comparison, and all must hold, so
        /// several attributes form a range. Example: &lt;Dependency ge="2" lt="5"/&gt; accepts an
        /// int gate of 2, 3 or 4 and rejects 5. An element with no attributes accepts anything.
        /// </summary>
        private static bool EvaluateRangeDependencyRule(XElement rangeDependencyRule, SelectionGate value)
        {
            return rangeDependencyRule.Attributes().All(
                attribute =>
                    {
                        if (value is SelectionGateInt integerValue)
                        {
                            return EvaluateIntegerRangeDependency(integerValue.Value, attribute);
                        }

                        // A gate that is neither SelectionGateInt nor SelectionGateDouble fails
                        // every attribute, so it only passes a rule without attributes.
                        return value is SelectionGateDouble doubleValue && EvaluateDoubleRangeDependency(doubleValue.Value, attribute);
                    });
        }

        private static bool EvaluateIntegerRangeDependency(int value1, XAttribute attribute)
        {
            // The names eq, ne, lt, le, gt and ge compare the gate value to the parsed attribute.
            // Any other attribute name yields true and so never blocks a match. Attribute text
            // that is not an integer makes int.Parse throw FormatException, which RetrieveConstant
            // does not wrap.
            switch (attribute.Name.LocalName)
            {
                case "eq":
                    return value1 == int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                case "ne":
                    return value1 != int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                case "lt":
                    return value1 < int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                case "le":
                    return value1 <= int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                case "gt":
                    return value1 > int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                case "ge":
                    return value1 >= int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                default:
                    return true;
            }
        }

        private static bool EvaluateDoubleRangeDependency(double value1, XAttribute attribute)
        {
            // Same operators as the integer version, but the comparison goes through a
            // DoubleComparer built with 3. Parsing uses the invariant culture, so the document
            // must write decimals with a point.
            var comparer = new DoubleComparer(3);
            switch (attribute.Name.LocalName)
            {
                case "eq":
                    return comparer.Compare(value1, double.Parse(attribute.Value, CultureInfo.InvariantCulture)) == 0;
                case "ne":
                    return comparer.Compare(value1, double.Parse(attribute.Value, CultureInfo.InvariantCulture)) != 0;
                case "lt":
                    return comparer.Compare(value1, double.Parse(attribute.Value, CultureInfo.InvariantCulture)) < 0;
                case "le":
                    return comparer.Compare(value1, double.Parse(attribute.Value, CultureInfo.InvariantCulture)) <= 0;
                case "gt":
                    return comparer.Compare(value1, double.Parse(attribute.Value, CultureInfo.InvariantCulture)) > 0;
                case "ge":
                    return comparer.Compare(value1, double.Parse(attribute.Value, CultureInfo.InvariantCulture)) >= 0;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Finds the axis values of a vector constant. The Axis child names it, and the name is
        /// looked up first by full Id under the document's Axes element, then as a Constant whose
        /// Id is the second part of that name. Example: axis ASTHI.F is tried as Axis Id="ASTHI.F",
        /// then as Constant Id="F". The axis is parsed with its own Type attribute but with the
        /// constant's format.
        /// </summary>
        private T ExtractAxis<T>(XElement constantElement, XElement doc, string format)
        {
            var axisElement = constantElement.Element("Axis");
            if (axisElement == null)
            {
                // A vector constant without an Axis cannot become a jagged array, so this is
                // reported as a type mismatch.
                throw new ArgumentException("The return type is different from the type of the actual constant and no conversion is available");
            }

            var axisName = axisElement.Attribute("Id").Value;
            var parts = axisName.Parts();

            var axesElement = doc.Element("Axes");
            var axisConstant = axesElement?.Elements("Axis").SingleOrDefault(a => a.Attribute("Id").Value == axisName)
                               ?? doc.Elements("Constant").SingleOrDefault(a => a.Attribute("Id").Value == parts[1]);

            var actualType = axisConstant.Attribute("Type").Value;
            var result = ValueExtractor.ExtractValue<T>(axisConstant, actualType, format);

            return result;
        }

        /// <summary>
        /// Maps the key prefix to its document getter. Prefixes compare case-sensitively. Selection
        /// frames reuse this switch with their input source as prefix.
        /// </summary>
        private XElement RetrieveConstantsDocument(string constantModel, HearingDeviceConfiguration instrument)
        {
            switch (constantModel)
            {
                case "ASTHI":
                    return this.GetAsthiConstantsDocument(instrument);
                case "CACP":
                    return this.GetCacpConstantsDocument(instrument);
                case "HWIP":
                    return this.GetHwipConstantsDocument(instrument);
                case "FDSM":
                    return this.GetFdsmConstantsDocument(instrument);
                case "ESPlatform":
                    return this.GetEsPlatformConstantsDocument(instrument);
                case "FSPlatform":
                    return this.GetFsPlatformConstantsDocument(instrument);
                case "CCP":
                    // Unsupported CCP is treated as "no document", so callers see a missing
                    // constant or frame instead of an error.
                    return this.IsOptionalConceptSupported(instrument, "CCP") ? this.GetCcpConstantsDocument(instrument) : null;
                default:
                    throw new ArgumentException("The constant could not be resolved. Unknown constant prefix.: '" + constantModel + "'", nameof(constantModel));
            }
        }

        /// <summary>
        /// A concept is supported when the generic model's OptionalConceptsSupported element has a
        /// child with that name. A missing OptionalConceptsSupported element counts as unsupported.
        /// </summary>
        private bool IsOptionalConceptSupported(HearingDeviceConfiguration instrument, string concept)
        {
            XElement concepts = this.GetGenericModelDocument(instrument).Element("OptionalConceptsSupported");
            return concepts?.Element(concept) != null;
        }

        /// <summary>
        /// Retrieves a selection frame of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the selection frame. The format should be: &lt;prefix>.&lt;frameName&gt;</param>
        /// <param name="instrument">An HearingDeviceConfiguration, which can provide additional necessary data</param>
        /// <returns>The selection frame stored in the constants document frame as the specified type</returns>
        /// <exception cref="System.ArgumentException">If the selection frame could not be found</exception>
        /// <exception cref="System.ArgumentNullException">If args contains null references</exception>
        /// <exception cref="System.ArgumentException">Invalid selection frame '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public T GetSelectionFrame<T>(string key, HearingDeviceConfiguration instrument)
        {
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "GetSelectionFrame(key,HearingDeviceConfiguration). Key: " + key))
            {
                // Unlike GetConstant, no instrument check precedes this call. Validation happens
                // inside RetrieveSelectionFrame, so its errors arrive wrapped.
                if (this.RetrieveSelectionFrame(key, instrument, out T result))
                {
                    return result;
                }

                throw new ArgumentException("The selection frame could not be found in the " + key + " constants document");
            }
        }

        /// <summary>
        /// Tries to retrieve a selection frame of the specific type.
        /// </summary>
        /// <typeparam name="T">The type to retrieve.</typeparam>
        /// <param name="key">The key identifying the selection frame. The format should be: &lt;prefix>.&lt;frameName&gt;</param>
        /// <param name="instrument">An HearingDeviceConfiguration, which can provide additional necessary data</param>
        /// <param name="selectionFrame">The selection frame stored in the constant frame as the specified type or default if not found</param>
        /// <returns>True if frame is found, otherwise false</returns>
        /// <exception cref="System.ArgumentException">Invalid selection frame '{0}'. This constant has the ReferenceDependentFormat '{1}'</exception>
        /// <exception cref="System.ApplicationException">If unable to convert value</exception>
        public bool TryGetSelectionFrame<T>(string key, HearingDeviceConfiguration instrument, out T selectionFrame)
        {
            using (this.loggerFactory?.CreatePerformanceSensor(nameof(ConstantsModelService), "TryGetSelectionFrame(key,HearingDeviceConfiguration). Key: " + key))
            {
                return this.RetrieveSelectionFrame(key, instrument, out selectionFrame);
            }
        }

        /// <summary>
        /// The frame name is looked up in the selection gate assignment view to learn which
        /// document holds the frame. The frame's value group is then chosen like a constant's, but
        /// with no selection gates. Its dependencies must therefore come from the instrument, the
        /// variability model, nested frames or wildcards.
        /// </summary>
        private bool RetrieveSelectionFrame<T>(string frameName, HearingDeviceConfiguration instrument, out T result)
        {
            try
            {
                // The string-only check runs inside the try block, so a wrong T surfaces as a
                // wrapped InvalidOperationException.
                if (typeof(T) != typeof(string))
                {
                    throw new ArgumentException("Only of type 'string' selection frames are supported.");
                }

                if (instrument != null)
                {
                    this.ValidateInstrument(instrument);
                }

                result = default;

                if (frameName.Parts().Length != 2)
                {
                    throw new ArgumentException("Invalid 'key': '" + frameName + "'. The format of the 'key' parameter should be <Prefix>.<FrameName> - valid prefixes: ASTHI, HWIP, CACP");
                }

                var selectionGateInputSource = this.GetSelectionGateInputSource(frameName, instrument);
                // A frame not listed in the assignment view gives false. GetDependencyValue relies
                // on this to fall back to a wildcard.
                if (string.IsNullOrEmpty(selectionGateInputSource))
                {
                    return false;
                }

                // The input source text is used directly as a document prefix, so it must be one
                // of the names RetrieveConstantsDocument accepts.
                var constantsDocument = RetrieveConstantsDocument(selectionGateInputSource, instrument);
                var selectionFrame = constantsDocument?.Element("SelectionFrames")
                    ?.Elements("SelectionFrame")
                    .SingleOrDefault(frame => frame.Attribute("Id").Value == frameName);
                if (selectionFrame == null)
                {
                    return false;
                }

                var valueElement = ExtractValueElement(selectionFrame, instrument, null);

                // The Value text is returned raw, without ValueExtractor or the value cache, so
                // every frame lookup repeats the value group search.
                result = (T)(object)valueElement.Value;

                return true;
            }
            catch (Exception e)
            {
                if (e is ArgumentException || e is InvalidOperationException || e is InvalidCastException)
                {
                    var exception = WrapException(e, "selection frame", frameName, instrument, null);
                    this.Logger?.LogError(exception.GetDetailedException());
                    throw exception;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns AssignedInInputSource of the SelectionGate whose Link equals the frame name, or
        /// null when no gate links to it. Two gates linking the same frame make SingleOrDefault
        /// throw.
        /// </summary>
        private string GetSelectionGateInputSource(string selectionFrame, HearingDeviceConfiguration instrument)
        {
            var selectionGateAssignmentView = this.GetSelectionGateAssignmentViewDocument(instrument);
            string inputSource = selectionGateAssignmentView
                .Elements("SelectionGate")
                .SingleOrDefault(gate => gate.Attribute("Link").Value == selectionFrame)
                ?.Attribute("AssignedInInputSource").Value;

            return inputSource;
        }

        /// <summary>
        /// Cache key for documents that depend only on model and release. Equals requires the exact
        /// same runtime type, so a base lookup never equals a platform or ES lookup with the same
        /// model and version.
        /// </summary>
        internal class ModelDependentDocumentLookup
        {
            public string InternalInstrumentModel { get; private set; }

            public Version ReleasePackageVersion { get; private set; }

            public ModelDependentDocumentLookup(string internalInstrumentModel, Version releasePackageVersion)
            {
                this.InternalInstrumentModel = internalInstrumentModel;
                // Truncating to major.minor makes, for example, 5.1.3 and 5.1.8 share one entry,
                // consistent with the MajorMinorEquals checks used when the document was located.
                this.ReleasePackageVersion = new Version(releasePackageVersion.Major, releasePackageVersion.Minor);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                var other = (ModelDependentDocumentLookup)obj;
                return
                    string.Equals(this.InternalInstrumentModel, other.InternalInstrumentModel) &&
                    Equals(this.ReleasePackageVersion, other.ReleasePackageVersion);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // XOR of the two hashes, where a null model or version contributes zero. Equal
                    // lookups thus hash equally, since both fields are compared in Equals.
                    return (this.InternalInstrumentModel?.GetHashCode() ?? 0) ^
                           (this.ReleasePackageVersion?.GetHashCode() ?? 0);
                }
            }

            public static bool operator ==(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right)
            {
                // object.Equals handles null on either side before calling the overridden Equals.
                return Equals(left, right);
            }

            public static bool operator !=(ModelDependentDocumentLookup left, ModelDependentDocumentLookup right)
            {
                return !Equals(left, right);
            }

            public override string ToString() =>
                $"ModelDependentDocumentLookup " +
                $"[{nameof(this.InternalInstrumentModel)}: {this.InternalInstrumentModel}, " +
                $"{nameof(this.ReleasePackageVersion)}: {this.ReleasePackageVersion}]";
        }

        /// <summary>
        /// Key of the value cache. Two lookups are equal when key, requested type and instrument
        /// CacheId match and they hold the same selection gates in any order. Two null instruments
        /// also count as equal.
        /// </summary>
        internal sealed class InstrumentAndSelectionGateDependentValueLookup
        {
            public HearingDeviceConfiguration InstrumentProperties { get; }

            public SelectionGate[] SelectionGates { get; }

            public string Key { get; }

            public Type Type { get; }

            public InstrumentAndSelectionGateDependentValueLookup(HearingDeviceConfiguration instrumentProperties, SelectionGate[] selectionGates, string key, Type type)
            {
                this.InstrumentProperties = instrumentProperties;
                this.SelectionGates = selectionGates;
                this.Key = key;
                this.Type = type;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                var other = (InstrumentAndSelectionGateDependentValueLookup)obj;

                // Instruments are compared by CacheId value rather than by reference, so two
                // configuration objects with the same cache id share cached values.
                return
                    string.Equals(this.Key, other.Key) &&
                    (string.Equals(this.InstrumentProperties?.CacheId.Value, other.InstrumentProperties?.CacheId.Value) ||
                    (this.InstrumentProperties == null && other.InstrumentProperties == null)) &&
                    this.AreSelectionGatesEqual(other) &&
                    this.Type == other.Type;
            }

            /// <summary>
            /// A null array counts as empty. With gates present, the lengths must match and each
            /// gate here must be found in the other array by SelectionGate equality, so [A, B]
            /// equals [B, A].
            /// </summary>
            private bool AreSelectionGatesEqual(InstrumentAndSelectionGateDependentValueLookup other)
            {
                SelectionGate[] thisGates = this.SelectionGates ?? new SelectionGate[0];
                SelectionGate[] otherGates = other.SelectionGates ?? new SelectionGate[0];

                if (thisGates.Length != 0 || otherGates.Length != 0)
                {
                    if (thisGates.Length != otherGates.Length)
                    {
                        return false;
                    }

                    foreach (SelectionGate gate in thisGates)
                    {
                        if (!otherGates.Contains(gate))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            public override int GetHashCode()
            {
                int hashcode = 0;
                if (this.InstrumentProperties != null)
                {
                    hashcode = this.InstrumentProperties.GetHashCode();
                }

                if (this.SelectionGates != null)
                {
                    // XOR over the gates makes the hash independent of gate order, matching the
                    // order-insensitive gate comparison. Null gates contribute nothing, exactly
                    // like an empty array.
                    Array.ForEach(this.SelectionGates, (x) => { hashcode = hashcode ^ x.GetHashCode(); });
                }

                hashcode = hashcode ^ this.Type.GetHashCode();

                return hashcode ^ this.Key.GetHashCode();
            }

            public static bool operator ==(InstrumentAndSelectionGateDependentValueLookup left, InstrumentAndSelectionGateDependentValueLookup right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(InstrumentAndSelectionGateDependentValueLookup left, InstrumentAndSelectionGateDependentValueLookup right)
            {
                return !Equals(left, right);
            }

            public override string ToString()
            {
                // Used in logged cache errors. Gates are appended one after another without
                // separators.
                var builder = new StringBuilder();
                if (this.SelectionGates != null)
                {
                    foreach (SelectionGate gate in this.SelectionGates)
                    {
                        builder.Append(gate);
                    }
                }

                return $"InstrumentAndSelectionGateDependentValueLookup " +
                       $"[InternalInstrumentModel: {this.InstrumentProperties?.CacheId.Value}, " +
                       $"{nameof(this.Key)}: {this.Key}, " +
                       $"{nameof(this.SelectionGates)}: {builder}, " +
                       $"{nameof(this.Type)}: {this.Type}]";
            }
        }

        /// <summary>
        /// Adds the ES platform target to the model key. base.Equals re-checks the type and
        /// compares model and version, then the targets are compared as ordinal strings.
        /// </summary>
        internal class EsPlatformDependentDocumentLookup : ModelDependentDocumentLookup
        {
            public string EsPlatformTarget { get; private set; }

            public EsPlatformDependentDocumentLookup(string productModel, Version releasePackageVersion, string esPlatformTarget)
                : base(productModel, releasePackageVersion)
            {
                EsPlatformTarget = esPlatformTarget;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                if (!base.Equals(obj))
                {
                    return false;
                }

                var other = (EsPlatformDependentDocumentLookup)obj;

                return
                    string.Equals(this.EsPlatformTarget, other.EsPlatformTarget);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // XOR of the base hash with the target's, where a null target contributes
                    // zero.
                    return base.GetHashCode() ^ (this.EsPlatformTarget?.GetHashCode() ?? 0);
                }
            }

            public static bool operator ==(EsPlatformDependentDocumentLookup left, EsPlatformDependentDocumentLookup right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(EsPlatformDependentDocumentLookup left, EsPlatformDependentDocumentLookup right)
            {
                return !Equals(left, right);
            }

            public override string ToString() =>
                $"EsPlatformDependentDocumentLookup " +
                $"[{nameof(this.InternalInstrumentModel)}: {this.InternalInstrumentModel}, " +
                $"{nameof(this.ReleasePackageVersion)}: {this.ReleasePackageVersion}, " +
                $"{nameof(this.EsPlatformTarget)}: {this.EsPlatformTarget}]";
        }

        /// <summary>
        /// Adds the hardware platform id to the model key, so CACP, HWIP and FDSM documents are
        /// cached per model, platform and major.minor version. The constructor takes the platform
        /// before the version, unlike the ES lookup.
        /// </summary>
        internal class HardwarePlatformDependentDocumentLookup : ModelDependentDocumentLookup
        {
            public string HardwarePlatform { get; private set; }

            public HardwarePlatformDependentDocumentLookup(string internalInstrumentModel, string hardwarePlatform, Version releasePackageVersion)
                : base(internalInstrumentModel, releasePackageVersion)
            {
                this.HardwarePlatform = hardwarePlatform;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                if (!base.Equals(obj))
                {
                    return false;
                }

                var other = (HardwarePlatformDependentDocumentLookup)obj;

                return
                    string.Equals(this.HardwarePlatform, other.HardwarePlatform);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // XOR of the base hash with the platform id's hash, where a null platform
                    // contributes zero.
                    return base.GetHashCode() ^ (this.HardwarePlatform?.GetHashCode() ?? 0);
                }
            }

            public static bool operator ==(HardwarePlatformDependentDocumentLookup left, HardwarePlatformDependentDocumentLookup right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(HardwarePlatformDependentDocumentLookup left, HardwarePlatformDependentDocumentLookup right)
            {
                return !Equals(left, right);
            }

            public override string ToString() =>
                $"ModelDependentDocumentLookup " +
                $"[{nameof(this.InternalInstrumentModel)}: {this.InternalInstrumentModel}, " +
                $" {nameof(this.HardwarePlatform)}: {this.HardwarePlatform}," +
                $" {nameof(this.ReleasePackageVersion)}: {this.ReleasePackageVersion}]";
        }

        /// <summary>
        /// The lazy Select is consumed once by string.Join, so each name is resolved once, in
        /// order. A failure on any name aborts the whole tuple.
        /// </summary>
        private string CreateEqualityDependencyValue(string dependenciesScheme, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates)
        {
            var dependencyValues = dependenciesScheme.Split(',').Select(
                dependencyType => this.GetDependencyValue(dependencyType, instrument, selectionGates));

            string catenatedDependendyValues = string.Join(",", dependencyValues);
            return catenatedDependendyValues;
        }

        /// <summary>
        /// Looks up one gate per comma-separated name, keeping the scheme's order that
        /// EvaluateDependencyGroup relies on. The error lists every name without a gate, not just
        /// the first.
        /// </summary>
        private static IEnumerable<SelectionGate> CreateRangeDependencyValues(SelectionGate[] selectionGates, string rangeDependenciesScheme)
        {
            var gateWithName = rangeDependenciesScheme.Split(',').Select(
                dependencyType => new { Type = dependencyType, Gate = GetSelectionGate(dependencyType, selectionGates) }).ToList();

            if (gateWithName.Any(x => x.Gate == null))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "The constant has the following dependencies: '{0}' for which no selection gates match. Please check that the needed selection gates are supplied and that they are of type SelectionGateInt", string.Join(",", gateWithName.Where(x => x.Gate == null).Select(x => x.Type))),
                    nameof(selectionGates));
            }

            // The gates are not type-checked here. A gate that is neither int nor double later
            // fails every comparison attribute.
            return gateWithName.Select(x => x.Gate);
        }

        /// <summary>
        /// Resolves one dependency name to the value used in tuple matching. A trailing * on the
        /// name, for example HIPC.FittingLevel*, marks it optional: the star is stripped before
        /// lookup and a missing value becomes *. The first part of the name chooses the source.
        /// HIPC reads the instrument, then the gates. FVM reads a gate, then the variability model.
        /// Anything else reads a gate, then a selection frame of that name.
        /// </summary>
        private string GetDependencyValue(string dependencyType, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates)
        {
            var isWildcardAllowed = dependencyType.EndsWith("*", StringComparison.Ordinal);
            var dependencyTypeWithoutWildCard = dependencyType.TrimEnd('*');
            var prefix = dependencyTypeWithoutWildCard.Parts(0);

            string dependency;
            switch (prefix)
            {
                case "HIPC":
                    dependency = this.GetHipcDependencyValue(dependencyTypeWithoutWildCard, instrument, selectionGates);
                    // An empty string counts as missing, just like null.
                    if (string.IsNullOrEmpty(dependency))
                    {
                        if (isWildcardAllowed)
                        {
                            dependency = "*";
                        }
                        else
                        {
                            throw new ArgumentException($"The requested constant depends on '{dependencyTypeWithoutWildCard}', " +
                                                        $"which isn't found in the{(instrument != null ? "instrument" :"selection gates")}." +
                                                        $"Please specify the required dependency. Alternatively, there may be an inconsistency in the configuration data.");
                        }
                    }

                    break;
                case "FVM":
                    var variants = this.GetFvmDependencyValue(dependencyTypeWithoutWildCard, instrument, selectionGates);
                    // The variability must narrow to exactly one variant. None, several, or a null
                    // result when no variability service exists fall back to * when allowed and
                    // throw otherwise.
                    if (variants != null && variants.Count() == 1)
                    {
                        dependency = variants.Single();
                    }
                    else if (isWildcardAllowed)
                    {
                        dependency = "*";
                    }
                    else
                    {
                        throw new ArgumentException(
                                                    string.Format(
                                                        CultureInfo.InvariantCulture,
                                                        "The requested constant depends on the variability '{0}', which has multiple variants. " +
                                                        "Please specify the desired variant as a selection gate of type SelectionGateString. " +
                                                        "Alternatively, there may be an inconsistency in the configuration data.",
                                                        dependencyTypeWithoutWildCard),
                                                    nameof(selectionGates));
                    }

                    break;
                default:
                    // This path reads the gate through ToStringValue, so any SelectionGate type
                    // can supply it, not only string gates.
                    var selectionGate = GetSelectionGate(dependencyTypeWithoutWildCard, selectionGates);
                    var tempDependency = selectionGate?.ToStringValue();

                    if (string.IsNullOrEmpty(tempDependency))
                    {
                        // When no gate supplies a value, the dependency is looked up as a
                        // selection frame. If that also fails and a wildcard is allowed,
                        // tempDependency stays null and the dependency falls back to "*".
                        if (!this.RetrieveSelectionFrame<string>(dependencyTypeWithoutWildCard, instrument, out tempDependency) && !isWildcardAllowed)
                        {
                            throw new ArgumentException(
                                "The requested constant has the dependency '" + dependencyTypeWithoutWildCard + "', for which no selection gate matches. Please check that the needed selection gate is supplied and that it is of type SelectionGateString",
                                nameof(selectionGates));
                        }
                    }

                    dependency = tempDependency ?? "*";
                    break;
            }

            // Only the last of the resolved value's parts joins the tuple, so the document's
            // tuples are written in that shortened form.
            return dependency.Parts().Last();
        }

        /// <summary>
        /// A string gate named after the variability overrides the variability model and yields
        /// exactly one variant. Without such a gate, an instrument is required, and the variants
        /// come from the variability service, or are null when that service is absent.
        /// </summary>
        private IEnumerable<string> GetFvmDependencyValue(string dependencyType, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates)
        {
            var selectionGate = GetSelectionGate(dependencyType, selectionGates) as SelectionGateString;
            if (selectionGate != null)
            {
                return new string[] { selectionGate.Value };
            }
            else
            {
                if (instrument == null)
                {
                    throw new ArgumentException(string.Format(
                            CultureInfo.InvariantCulture,
                            "The requested constant depends on the variability '{0}', which isn't found in the selection gates. " +
                            "In order to look up the variability via the Variability Model Service, an HearingDeviceConfiguration is needed - please supply one", dependencyType),
                            nameof(instrument));
                }
                return this.VariabilityModelService?.GetVariants(instrument, dependencyType);
            }
        }

        /// <summary>
        /// The instrument's property wins over a selection gate of the same name. The gate is
        /// consulted only when the instrument is null or lacks a non-empty value. Returns null when
        /// neither source has a value, leaving the wildcard or error decision to
        /// GetDependencyValue.
        /// </summary>
        private string GetHipcDependencyValue(string dependencyType, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates)
        {
            string variant;

            variant = instrument != null && instrument.TryGetPropertyValue(dependencyType, out string property) // try first from the instrument
                      ? property
                      : string.Empty;

            if (string.IsNullOrEmpty(variant)) // then try from selection gates
            {
                variant = (GetSelectionGate(dependencyType, selectionGates) as SelectionGateString)?.Value;
            }

            if (string.IsNullOrEmpty(variant))
            {
                return null;
            }

            // The value must begin with the dependency name. For HIPC.FittingLevel,
            // HIPC.FittingLevel.Low is accepted, while a value under another HIPC name throws.
            if (!variant.StartsWith(dependencyType, StringComparison.Ordinal))
            {
                throw new InvalidOperationException($"The resolved dependency value '{variant}' has a wrong prefix, '{dependencyType}' was expected. " +
                    $"Please check the instrument and/or selection gates." +
                    $"Alternatively, there may be an inconsistency in the configuration data.");
            }

            return variant;
        }

        /// <summary>
        /// Finds the gate with this exact name; two gates with the same name make SingleOrDefault
        /// throw. Non-string gates are returned as given.
        /// </summary>
        private static SelectionGate GetSelectionGate(string gateName, SelectionGate[] selectionGates)
        {
            if (selectionGates == null)
            {
                return null;
            }

            SelectionGate gate = selectionGates.SingleOrDefault(x => x.Name == gateName);
            // String gates must carry the gate name as prefix. A single-part value such as Low for
            // gate HIPC.FittingLevel becomes HIPC.FittingLevel.Low in a new gate object, so the
            // caller's array stays unchanged. A multi-part value with another prefix throws
            // ArgumentException.
            if (gate is SelectionGateString stringGate &&
                !stringGate.Value.StartsWith(gateName + ".", StringComparison.Ordinal))
            {
                if (stringGate.Value.Parts().Length == 1)
                {
                    return new SelectionGateString()
                    {
                        Name = gateName,
                        Value = gateName + "." + stringGate.Value
                    };
                }

                throw new ArgumentException($"The provided gate with gate name '{gateName}' and gate value '{stringGate.Value}' are invalid. Check if the gate value has correct prefix.", nameof(selectionGates));
            }

            return gate;
        }
    }
}
