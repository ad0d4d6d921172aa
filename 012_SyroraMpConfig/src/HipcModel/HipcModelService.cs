/*
 * Answers catalogue queries about hearing-device models and builds validated device configurations
 * from XML documents supplied by DocumentRetrieval: full portfolio, generic models, acoustical
 * models, style relations, property tables and HIID interfaces. Models are read once from the
 * portfolio into two cached arrays, split by hearing device type, and these are cleared when the
 * full portfolio document is updated. Queries walk from portfolio to generic model, hardware
 * platform and acoustical model, removing branding-restricted items, and an optional
 * IFilterPortfolio adds filtering and activation. Instruments from plain properties or legacy keys
 * are created by matching exactly one hardware platform, filling in resolved values, then
 * validating acoustics and branding, while HIID data is converted step by step into the same
 * property form.
 */
namespace Syrora.MpConfig.HipcModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Composition;
    using Core;
    using Extensions;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// HIPC model service implementation of <see cref="IQueryHipcModel" />.
    /// </summary>
    [Export(typeof(IQueryHipcModel), IsSingleton = true)]
    public class HipcModelService : IQueryHipcModel
    {
        /// <summary>
        /// May be null when no factory is composed. Performance sensors and the lazy Logger both
        /// depend on it, so without a factory the service runs with no timing and no logging.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        /// <summary>
        /// Filled on the first use of Logger and left null when there is no factory, which is why
        /// every log call goes through Logger?.
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// Source of every XML document this service reads. Its DocumentUpdated event drives cache
        /// invalidation in the constructor.
        /// </summary>
        private readonly DocumentRetrieval documentRetrieval;

        private readonly HardwarePlatformResolver hardwarePlatformResolver;

        /// <summary>
        /// Consulted for hardware platforms, variants and acoustic parts. Restricted items are
        /// dropped from the lists returned and are rejected when a caller supplies them.
        /// </summary>
        private readonly BrandingRestrictions brandingRestrictions;

        private readonly HiidToHipcConversion hiidToHipcConversion;

        private readonly HipcToHiidConversion hipcToHiidConversion;

        /// <summary>
        /// Decides whether development-model checksum handling applies during instrument creation
        /// and HIID conversion.
        /// </summary>
        private readonly DevelopmentModelSupport developmentModels;

        private readonly DevelopmentModelDetailsResolver developmentModelDetailsResolver;

        /// <summary>
        /// Lazily built caches of portfolio models, filled together by InitializeVersionedModels
        /// and cleared together when the full portfolio document changes. Null means the cache has
        /// not been built yet.
        /// </summary>
        private VersionedModel[] crosDevices;
        private VersionedModel[] hiAndBahsDevices;

        /// <summary>
        /// Created on first access. It stays null without a factory, so callers must use the
        /// null-conditional operator.
        /// </summary>
        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<HipcModelService>();

        /// <summary>
        /// Optional. When it is null, model lists are unfiltered, DemoFlex and activation calls
        /// throw, and GetActivationState reports Unknown.
        /// </summary>
        private IFilterPortfolio PortfolioService { get; }

        /// <summary>
        /// The default Constructor of <see cref="IQueryHipcModel" />.
        /// </summary>
        /// <param name="documentRetrieval">Document retrieval service</param>
        /// <param name="hardwarePlatformResolver">Hardware platform resolution service</param>
        /// <param name="brandingRestrictions">Brand restriction service</param>
        /// <param name="hiidToHipcConversion">HIID to HIPC conversion service</param>
        /// <param name="hipcToHiidConversion">HIPC to HIID conversion service</param>
        /// <param name="developmentModelDetailsResolver">Development models resolution service</param>
        /// <param name="developmentModels">Development model constants</param>
        /// <param name="portfolioService">Optional portfolio service</param>
        /// <param name="loggerFactory">Optional logging factory</param>
        [ImportingConstructor]
        public HipcModelService(
            DocumentRetrieval documentRetrieval, 
            HardwarePlatformResolver hardwarePlatformResolver,
            BrandingRestrictions brandingRestrictions, 
            HiidToHipcConversion hiidToHipcConversion,
            HipcToHiidConversion hipcToHiidConversion,
            DevelopmentModelDetailsResolver developmentModelDetailsResolver,
            DevelopmentModelSupport developmentModels,
            [Instance(IsOptional = true)] IFilterPortfolio portfolioService,
            [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            this.documentRetrieval = documentRetrieval;
            this.hardwarePlatformResolver = hardwarePlatformResolver;
            this.brandingRestrictions = brandingRestrictions;
            this.hiidToHipcConversion = hiidToHipcConversion;
            this.hipcToHiidConversion = hipcToHiidConversion;
            this.PortfolioService = portfolioService;
            this.developmentModels = developmentModels;
            this.developmentModelDetailsResolver = developmentModelDetailsResolver;
            
            // The handler stays attached for the lifetime of the service and reacts only to the
            // full portfolio document id.
            this.documentRetrieval.DocumentUpdated += (documentId, version, document) =>
            {
                if (documentId == "HearingSystemConfiguration.FullPortfolio")
                {
                    // Both caches are cleared before regenerating because RegeneratePortfolio
                    // reads HiAndBahsDevices, and that getter rebuilds from the new document only
                    // when the field is null.
                    this.crosDevices = null;
                    this.hiAndBahsDevices = null;
                    // Without a portfolio service, the null-conditional call in
                    // RegeneratePortfolio never evaluates its argument, so the caches stay empty
                    // until the next access rebuilds them.
                    RegeneratePortfolio();
                }
            };
        }

        /// <inheritdoc />
        public InternalInstrumentBrand[] GetSupportedBrands()
        {
            // A using statement on a null resource is legal in C# and disposes nothing, so without
            // a logger factory the method simply runs without a sensor.
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetSupportedBrands)))
            {
                // Collects the brand element under every internal instrument model of every
                // generic model. uint.Parse throws FormatException on a non-numeric Uid, and
                // duplicates are removed only as far as InternalInstrumentBrand's own equality
                // treats them as equal.
                return documentRetrieval
                    .RetrieveFullPortfolioDocument()
                    .Elements(HipcXml.GenericModelXName)
                    .Elements(HipcXml.InternalInstrumentModelXName)
                    .Elements(HipcXml.InternalInstrumentBrandXName)
                    .Select(brand => new InternalInstrumentBrand
                    {
                        InternalInstrumentBrandId = brand.Attribute(HipcXml.IdXName).Value,
                        InternalInstrumentBrandUid = uint.Parse(brand.Attribute(HipcXml.UidXName).Value)
                    })
                    .Distinct()
                    .ToArray();
            }
        }

        /// <summary>
        /// Builds the full, unfiltered instruments tree of every HI/BAHS model and hands them all
        /// to the portfolio service. An entry is null where DoGetAllInstruments finds no generic
        /// model for that model.
        /// </summary>
        private void RegeneratePortfolio()
        {
            PortfolioService?.RegeneratePortfolio(HiAndBahsDevices.Select(DoGetAllInstruments).ToArray());
        }

        /// <inheritdoc />
        public VersionedModel[] GetAvailablePortfolio()
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailablePortfolio)))
            {
                // Regeneration runs before filtering so that DoGetAvailableModels sees the
                // service's current state. The comparison with true treats a missing service as
                // not requiring regeneration.
                if (PortfolioService?.RegeneratePortfolioRequired == true)
                {
                    RegeneratePortfolio();
                }

                return DoGetAvailableModels();
            }
        }

        /// <inheritdoc/>
        public HearingDeviceConfiguration[] GetAvailableDemoFlexInstruments(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableDemoFlexInstruments) + "(HearingDeviceConfiguration)"))
            {
                // DemoFlex filtering and activation states exist only in the portfolio service, so
                // the call throws at once instead of returning an unfiltered list.
                if (PortfolioService == null)
                {
                    throw new InvalidOperationException($"Instance of {nameof(IFilterPortfolio)} needs to be composed for providing DemoFlex information");
                }
                if (PortfolioService.RegeneratePortfolioRequired)
                {
                    RegeneratePortfolio();
                }

                // A removable speaker lets each new instrument be created without a resolved
                // fitting level, because this flag is passed on as allowUndefinedFittingLevel.
                var removableSpeakerYes = instrument.RemovableSpeaker() == HipcModelConstants.RemovableSpeakerYes;
                // First throws InvalidOperationException when the instrument's model is not in the
                // HI/BAHS list, so CROS instruments are rejected here.
                var family = HiAndBahsDevices.First(x => x.InternalInstrumentModel == instrument.InternalInstrumentModel()).InternalInstrumentFamily;
                var releasePackageVersion = instrument.ReleasePackageVersion();
                // Get versioned models from models from the same family
                var demoFlexCandidates =
                    HiAndBahsDevices.Where(x => x.InternalInstrumentFamily == family && x.ReleasePackageVersion.MajorMinorEquals(releasePackageVersion));
                // Candidates share the source model's family and have a release version that
                // matches by MajorMinorEquals. The portfolio service then decides which of them
                // DemoFlex allows.
                var demoFlexAllowed = this.PortfolioService
                    .FilterDemoFlexPortfolio(demoFlexCandidates.ToVersionedModelsInternal());
                // The model and generic model keys are removed so that DoCreateInstrument fills
                // them in from each candidate. Every other property is passed as input, so values
                // such as brand, platform, style and acoustics from the source are reused wherever
                // DoCreateInstrument reads them.
                var excludedProperties = new string[] {HipcConfigurationManager.InternalInstrumentModelProperty, "HIPC.GenericModel"};
                var instrumentProperties = instrument.Properties.Where(x => !excludedProperties.Contains(x.Key)).ToImmutableDictionary();
                var instruments = new List<HearingDeviceConfiguration>();
                foreach (var versionedModel in demoFlexAllowed)
                {
                    // The source instrument's release version is passed, not the candidate's.
                    // DoCreateInstrument throws when the carried-over properties do not resolve to
                    // exactly one hardware platform of the candidate, and that exception aborts
                    // the whole call.
                    var newInstrument = DoCreateInstrument(
                        versionedModel.InternalInstrumentModel,
                        instrument.ReleasePackageVersion(),
                        instrumentProperties,
                        removableSpeakerYes);
                    // A branding failure throws instead of skipping the candidate, so one
                    // restricted candidate aborts the call. Only a Disabled activation state
                    // excludes a candidate silently.
                    ValidateBrandingRestrictions(newInstrument);
                    var state = PortfolioService.GetActivationState(newInstrument.Properties);
                    if (state != ActivationStateInternal.Disabled)
                    {
                        instruments.Add(newInstrument);
                    }
                }

                return instruments.ToArray();
            }
        }

        /// <inheritdoc />
        public InstrumentsTree GetAvailableInstruments(VersionedModel model)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableInstruments) + "(VersionedModel)"))
            {
                return DoGetAvailableInstruments(model);
            }
        }

        /// <inheritdoc />
        public InstrumentsTree[] GetAvailableInstruments(VersionedModel[] models)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableInstruments) + "(VersionedModel[])"))
            {
                // Output positions match the input array. An entry is null where the model is not
                // an HI/BAHS model, has no generic model, or loses every style to filtering.
                return models.Select(DoGetAvailableInstruments).ToArray();
            }
        }

        /// <inheritdoc />
        public VersionedModel GetLatestModelVersion(VersionedModel model)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetLatestModelVersion) + "(VersionedModel)"))
            {
                return DoGetLatestModelVersion(model);
            }
        }

        /// <inheritdoc />
        public VersionedModel GetLatestModelVersion(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetLatestModelVersion) + "(HearingDeviceConfiguration)"))
            {
                // The model built here carries no family; only the model id and release version
                // take part in the lookup.
                return DoGetLatestModelVersion(new VersionedModel
                {
                    InternalInstrumentModel = instrument.InternalInstrumentModel(),
                    ReleasePackageVersion = instrument.ReleasePackageVersion()
                });
            }
        }

        /// <inheritdoc />
        public VersionedModel GetLatestCofittableModelVersion(VersionedModel model)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetLatestCofittableModelVersion) + "(VersionedModel)"))
            {
                return DoGetLatestCofittableModelVersion(model);
            }
        }

        /// <inheritdoc />
        public VersionedModel GetLatestCofittableModelVersion(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetLatestCofittableModelVersion) + "(HearingDeviceConfiguration)"))
            {
                return DoGetLatestCofittableModelVersion(new VersionedModel
                {
                    InternalInstrumentModel = instrument.InternalInstrumentModel(),
                    ReleasePackageVersion = instrument.ReleasePackageVersion()
                });
            }
        }

        /// <inheritdoc />
        public bool AreCofittable(VersionedModel model1, VersionedModel model2)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(AreCofittable) + "(VersionedModel, VersionedModel)"))
            {
                return AreModelsCofittable(model1, model2);
            }
        }

        /// <inheritdoc />
        public bool AreCofittable(HearingDeviceConfiguration instrument1, HearingDeviceConfiguration instrument2)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(AreCofittable) + "(HearingDeviceConfiguration, HearingDeviceConfiguration)"))
            {
                return AreModelsCofittable(new VersionedModel
                    {
                        InternalInstrumentModel = instrument1.InternalInstrumentModel(),
                        ReleasePackageVersion = instrument1.ReleasePackageVersion()
                    },
                    new VersionedModel
                    {
                        InternalInstrumentModel = instrument2.InternalInstrumentModel(),
                        ReleasePackageVersion = instrument2.ReleasePackageVersion()
                    });
            }
        }

        /// <inheritdoc />
        public bool AreCofittable(HearingDeviceConfiguration instrument, VersionedModel model)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(AreCofittable) + "(HearingDeviceConfiguration, VersionedModel)"))
            {
                return AreModelsCofittable(new VersionedModel
                    {
                        InternalInstrumentModel = instrument.InternalInstrumentModel(),
                        ReleasePackageVersion = instrument.ReleasePackageVersion()
                    },
                    model);
            }
        }

        /// <inheritdoc/>
        public DevelopmentModelDetails GetDevelopmentModelDetails(VersionedModel model)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService), 
                nameof(GetDevelopmentModelDetails) + "(VersionedModel)"))
            {
                // Passed straight to the resolver, without the ValidateModelVersion check that the
                // other model queries apply.
                return this.developmentModelDetailsResolver.GetDevelopmentModelDetails(
                    model.InternalInstrumentModel, model.ReleasePackageVersion);
            }
        }

        private string GetGenericModelId(VersionedModel model)
        {
            return GetGenericModelId(model.InternalInstrumentModel, model.ReleasePackageVersion);
        }

        /// <summary>
        /// Returns the id of the generic model that lists the given internal instrument model with
        /// a release package matching by MajorMinorEquals, or null when none does. SingleOrDefault
        /// throws InvalidOperationException if two generic models both match.
        /// </summary>
        private string GetGenericModelId(string internalInstrumentModel, Version releasePackageVersion)
        {
            var portfolioDocument = documentRetrieval.RetrieveFullPortfolioDocument();
            var matchingGeneric =
                portfolioDocument.Elements(HipcXml.GenericModelXName).SingleOrDefault(x =>
                x.Elements(HipcXml.InternalInstrumentModelXName).Any(iim =>
                iim.Attribute(HipcXml.IdXName).Value == internalInstrumentModel &&
                            iim.Elements(HipcXml.ReleasePackageXName).Any(rp =>
                                releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute(HipcXml.ReleasePackageVersionXName).Value)))));
            return matchingGeneric?.Attribute(HipcXml.IdXName).Value;
        }

        /// <summary>
        /// Returns (false, 0, 0) when the generic model has no checksum element, so callers can
        /// tell "missing" apart from a real zero. When the element exists, both child values must
        /// parse as uint or uint.Parse throws.
        /// </summary>
        private static (bool, uint, uint) GetChecksumValues(XElement genericModel)
        {
            var checksumNode = genericModel.Element(HipcXml.ChecksumsXName);
            if (checksumNode == null)
            {
                return (false, 0, 0);
            }

            var checkSum1 = uint.Parse(checksumNode.Element(HipcXml.ConfigurationPackageChecksumXName).Value);
            var checkSum2 = uint.Parse(checksumNode.Element(HipcXml.ESPlatformChecksumXName).Value);
            return (true, checkSum1, checkSum2);
        }

        /// <summary>
        /// Reading either getter triggers a single InitializeVersionedModels run that fills both
        /// arrays, so after one is read the other is cached too.
        /// </summary>
        private VersionedModel[] CrosDevices
        {
            get
            {
                if (this.crosDevices == null)
                {
                    InitializeVersionedModels();
                }

                return this.crosDevices;
            }
        }

        private VersionedModel[] HiAndBahsDevices
        {
            get
            {
                if (this.hiAndBahsDevices == null)
                {
                    InitializeVersionedModels();
                }

                return this.hiAndBahsDevices;
            }
        }

        /// <summary>
        /// Flattens the portfolio into one VersionedModel per release package of every internal
        /// instrument model, tagging each with its generic model's hearing device type. For
        /// example, a generic model of type HI with model M1 (packages 1.0 and 1.1) and model M2
        /// (1.0) yields three entries, all routed to hiAndBahsDevices. Types other than HI, BAHS
        /// and CrosTransmitter end up in neither list.
        /// </summary>
        private void InitializeVersionedModels()
        {
            var portfolioDocument = documentRetrieval.RetrieveFullPortfolioDocument();
            var versionedModels = (from genericModel in portfolioDocument.Elements(HipcXml.GenericModelXName)
                                   from internalInstrumentModel in genericModel.Elements(HipcXml.InternalInstrumentModelXName)
                                   from releasePackage in internalInstrumentModel.Elements(HipcXml.ReleasePackageXName)
                                   select (model: new VersionedModel
                                   {
                                       InternalInstrumentModel = internalInstrumentModel.Attribute(HipcXml.IdXName).Value,
                                       ReleasePackageVersion = new Version(releasePackage.Attribute(HipcXml.ReleasePackageVersionXName).Value),
                                       InternalInstrumentFamily = internalInstrumentModel.Element(HipcXml.InternalInstrumentFamilyXName).Attribute(HipcXml.IdXName).Value
                                   }, hearingDeviceType: genericModel.Attribute(HipcXml.HearingDeviceTypeXName).Value)).ToArray();

            hiAndBahsDevices = versionedModels
                .Where(x => x.hearingDeviceType == "HI" || x.hearingDeviceType == "BAHS")
                .Select(x => x.model)
                .ToArray();

            crosDevices = versionedModels
                .Where(x => x.hearingDeviceType == "CrosTransmitter")
                .Select(x => x.model)
                .ToArray();
        }

        /// <summary>
        /// Without a portfolio service the cached array itself is returned, so callers share it and
        /// must not modify it. With a service, the models are converted to the internal form,
        /// filtered, and converted back.
        /// </summary>
        private VersionedModel[] DoGetAvailableModels()
        {
            if (this.PortfolioService == null)
            {
                return this.HiAndBahsDevices;
            }

            return this.PortfolioService
                       .FilterPortfolio(this.HiAndBahsDevices.ToVersionedModelsInternal())
                       .ToVersionedModels();
        }

        /// <summary>
        /// Validation first throws for a combination that is in neither list. The HI/BAHS list is
        /// searched before the CROS list, and the CROS result is used only when the first search
        /// returns null.
        /// </summary>
        private VersionedModel DoGetLatestModelVersion(VersionedModel model)
        {
            ValidateModelVersion(model);
            return HiAndBahsDevices.GetLatestVersionedModel(model) ??
                   CrosDevices.GetLatestVersionedModel(model);
        }

        /// <summary>
        /// Picks the highest release of the same model with the same major version among the
        /// available models. For example, input M 2.0 with available M 2.0, M 2.3 and M 3.1 yields
        /// M 2.3, because 3.1 has a different major. A valid CROS model passes validation but is
        /// never among the available models, so the result for it is null; null also results when
        /// the portfolio service filters out every matching version.
        /// </summary>
        private VersionedModel DoGetLatestCofittableModelVersion(VersionedModel model)
        {
            ValidateModelVersion(model);
            return DoGetAvailableModels()
                .Where(x => x.InternalInstrumentModel == model.InternalInstrumentModel &&
                            x.ReleasePackageVersion.Major == model.ReleasePackageVersion.Major)
                .OrderByDescending(x => x.ReleasePackageVersion)
                .FirstOrDefault();
        }

        /// <summary>
        /// Both models must exist in one of the cached lists, or ValidateModelVersion throws
        /// ArgumentException. After that, two models are cofittable when their ids are equal and
        /// their majors match, whatever the minor. For example, M 2.1 and M 2.4 give true, while M
        /// 2.1 and M 3.0 give false.
        /// </summary>
        private bool AreModelsCofittable(VersionedModel model1, VersionedModel model2)
        {
            this.ValidateModelVersion(model1);
            this.ValidateModelVersion(model2);
            return model1 != null && model2 != null &&
                model1.InternalInstrumentModel == model2.InternalInstrumentModel &&
                model1.ReleasePackageVersion.Major == model2.ReleasePackageVersion.Major;
        }

        private void ValidateModelVersion(VersionedModel model)
        {
            ValidateModelVersion(model.InternalInstrumentModel, model.ReleasePackageVersion);
        }

        /// <summary>
        /// Accepts the combination if either cached list contains it according to
        /// ContainsVersionedModel. The exception is logged before it is thrown, so the failure is
        /// recorded even when a caller catches it.
        /// </summary>
        private void ValidateModelVersion(string internalInstrumentModel, Version releasePackageVersion)
        {
            if (!HiAndBahsDevices.ContainsVersionedModel(internalInstrumentModel, releasePackageVersion)
                && !CrosDevices.ContainsVersionedModel(internalInstrumentModel, releasePackageVersion))
            {
                var ex = new ArgumentException($"The combination of the internal instrument model '{internalInstrumentModel}' and release package version '{releasePackageVersion}' in the provided input is not valid.");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
        }

        /// <summary>
        /// Builds the unfiltered instruments tree of one HI/BAHS model: its non-restricted hardware
        /// platforms, grouped under every (style, audiological style) pair they support. Returns
        /// null for models outside the HI/BAHS list or without a generic model. The tree still
        /// carries its restrictions; FilterUsingHardwarePlatformRestrictions applies them later.
        /// </summary>
        private InstrumentsTreeInternal DoGetAllInstruments(VersionedModel model)
        {
            if (!HiAndBahsDevices.ContainsVersionedModel(model))
            {
                return null;
            }

            var genericModelId = GetGenericModelId(model);
            if (genericModelId == null)
            {
                return null;
            }

            // Platforms restricted for this model by branding are removed before any of their
            // variations are read, so their styles never appear in the tree.
            var hardwarePlatforms = from hardwarePlatform in documentRetrieval.RetrieveGenericModelDocument(genericModelId, model.ReleasePackageVersion).Element(HipcXml.HardwarePlatformsXName).Elements(HipcXml.HardwarePlatformXName)
                                    where !this.brandingRestrictions.IsBrandingRestrictedHardwarePlatform(model.InternalInstrumentModel, hardwarePlatform.Attribute(HipcXml.IdXName).Value)
                                    select hardwarePlatform;

            var hardwarePlatformStyleRelation = new List<(string, string, HardwarePlatformRelationsInternal)>();
            
            foreach (var platform in hardwarePlatforms)
            {
                // Each platform contributes its own variation list and restriction list, which
                // CreateStyleSpecificHardwarePlatformRelations expands into one tuple per resolved
                // style.
                this.ProcessHardwarePlatform(model.InternalInstrumentModel, platform, out var variations, out var audiologicalStyles, out var restrictions);
                var relations = this.CreateStyleSpecificHardwarePlatformRelations(
                    audiologicalStyles,
                    restrictions,
                    platform,
                    variations);
                hardwarePlatformStyleRelation.AddRange(relations);
            }

            // ToDictionary throws ArgumentException when two audiological styles in the acoustical
            // model share an id.
            var audiologicalStyleCategories = documentRetrieval
                .RetrieveAcousticalModelDocument(model.InternalInstrumentModel, model.ReleasePackageVersion)
                .Element(HipcXml.StyleRelationsXName)
                .Elements(HipcXml.AudiologicalStyleXName)
                .ToDictionary(x => x.Attribute(HipcXml.IdXName).Value, y => y.Attribute(HipcXml.StyleCategoryXName).Value);

            // Grouping by the (style, audiological style) pair merges platforms. For example, if
            // platforms P1 and P2 both map audiological style A to style S, the result is one
            // StyleRelationsInternal for (S, A) with platforms [P1, P2]. The dictionary indexer
            // throws KeyNotFoundException when a platform uses an audiological style that is
            // absent from the acoustical model.
            var styleRelation = hardwarePlatformStyleRelation.GroupBy(x => (x.Item1, x.Item2)).Select(x =>
                new StyleRelationsInternal
                {
                    Style = x.Key.Item1,
                    AudiologicalStyle = x.Key.Item2,
                    StyleCategory = audiologicalStyleCategories[x.Key.Item2],
                    HardwarePlatforms = x.Select(y => y.Item3).ToArray()
                }).ToArray();

            return new InstrumentsTreeInternal
            {
                InternalInstrumentModel = model.InternalInstrumentModel,
                ReleasePackageVersion = model.ReleasePackageVersion,
                AvailableStyles = styleRelation
            };
        }

        /// <summary>
        /// Runs lazily, so nothing happens until the caller enumerates it, here through AddRange.
        /// For each audiological style, one HardwarePlatformRelationsInternal is built and yielded
        /// once for every style that ResolveStylesFromAudiologicalStyle finds for that style and
        /// platform. An audiological style with no matching style yields nothing.
        /// </summary>
        private IEnumerable<(string, string, HardwarePlatformRelationsInternal)> CreateStyleSpecificHardwarePlatformRelations(
            List<string> audiologicalStyles,
            List<HipcVariantInternal[]> restrictions,
            XElement platform,
            HipcVariationInternal[] variations)
        {
            foreach (var audiologicalStyle in audiologicalStyles)
            {
                var hipcRestrictions = new List<HipcVariantInternal[]>();
                // A restriction is kept only if none of its entries names a different audiological
                // style. For example, for style A the restriction [AudStyle.A, X.1] is kept and
                // [AudStyle.B, X.1] is dropped, while a restriction with no audiological-style
                // entry is kept for every style.
                foreach (var restriction in restrictions.Where(x => !x.Any(y => y.Variation == HipcXml.AudiologicalStyleVariationXName && y.Variant != audiologicalStyle)))
                {
                    // Audiological-style entries are stripped from the kept restrictions because
                    // that variation is not among AvailableVariations. A restriction made only of
                    // such entries ends up empty, and an empty combination makes
                    // FilterUsingHardwarePlatformRestrictions drop the platform for this style.
                    hipcRestrictions.Add(restriction.Where(x => x.Variation != HipcXml.AudiologicalStyleVariationXName).ToArray());
                }

                var hardwarePlatformId = platform.Attribute(HipcXml.IdXName).Value;
                var hardwarePlatform = new HardwarePlatformRelationsInternal
                {
                    HardwarePlatform = hardwarePlatformId,
                    AvailableVariations = variations,
                    Restrictions = hipcRestrictions.Select(x => new HipcRestrictionInternal
                    {
                        IllegalCombination = x.ToArray()
                    }).ToArray()
                };

                // The same relations object is yielded for every style resolved from this
                // audiological style, so the grouped tree shares that instance between styles.
                foreach (var style in this.ResolveStylesFromAudiologicalStyle(audiologicalStyle, hardwarePlatformId))
                {
                    yield return (style, audiologicalStyle, hardwarePlatform);
                }
            }
        }

        /// <summary>
        /// Returns a deferred query, so the style relations document is read again each time the
        /// result is enumerated. A style matches when its audiological style id equals the argument
        /// and that audiological style lists the platform id.
        /// </summary>
        private IEnumerable<string> ResolveStylesFromAudiologicalStyle(string audiologicalStyle, string hardwarePlatform)
        {
            var styles = from style in documentRetrieval.RetrieveStyleRelationsDocument().Elements(HipcXml.StyleXName)
                         where style.Element(HipcXml.AudiologicalStyleXName).Attribute(HipcXml.IdXName).Value == audiologicalStyle &&
                                style.Element(HipcXml.AudiologicalStyleXName).Elements(HipcXml.HardwarePlatformXName).Attributes(HipcXml.IdXName).Any(hwpc => hwpc.Value == hardwarePlatform)
                         select style.Attribute(HipcXml.IdXName).Value;
            return styles;
        }

        /// <summary>
        /// Sorts a platform's child elements into three outputs. Variants of the audiological-style
        /// variation become the style list, other variations become HipcVariationInternal entries,
        /// and restriction elements become variant combinations. Branding-restricted variants are
        /// removed from every variation before sorting, and elements with any other local name are
        /// ignored.
        /// </summary>
        private void ProcessHardwarePlatform(string internalInstrumentModel, XElement platform, out HipcVariationInternal[] variations, out List<string> audiologicalStyles, out List<HipcVariantInternal[]> restrictions)
        {
            audiologicalStyles = new List<string>();
            var processedVariations = new List<HipcVariationInternal>();
            restrictions = new List<HipcVariantInternal[]>();

            foreach (var element in platform.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case HipcXml.VariationXName:
                        var id = element.Attribute(HipcXml.IdXName).Value;
                        var variants = element.Element(HipcXml.VariantsXName).Elements(HipcXml.VariantXName).Select(x => x.Attribute(HipcXml.IdXName).Value).Where(variant => !this.brandingRestrictions.IsBrandingRestrictedVariant(
                            internalInstrumentModel,
                            platform.Attribute(HipcXml.IdXName).Value,
                            variant)).ToArray();

                        if (id == HipcXml.AudiologicalStyleVariationXName)
                        {
                            audiologicalStyles.AddRange(variants);
                        }
                        else
                        {
                            processedVariations.Add(
                                new HipcVariationInternal {
                                    Variation = element.Attribute(HipcXml.IdXName).Value,
                                    AvailableVariants = variants
                                });
                        }
                        break;
                    case HipcXml.RestrictionXName:
                        // The element text is split on commas with no trimming, so each piece must
                        // match a variant id exactly. The variation name is the first part that
                        // SplitAtLastDot returns. For example, "V.a,W.b" becomes two entries, each
                        // keeping its full text as Variant.
                        restrictions.Add(
                            element.Value.Split(',').Select(variant => new HipcVariantInternal
                            {
                                Variation = variant.SplitAtLastDot().First(),
                                Variant = variant
                            }).ToArray());
                        break;
                }
            }

            variations = processedVariations.ToArray();
        }

        /// <summary>
        /// Has three stages, each of which can end in null: the unfiltered tree, the portfolio
        /// service's filter when one is composed, and the restriction filter, which returns null
        /// when no style keeps a platform.
        /// </summary>
        private InstrumentsTree DoGetAvailableInstruments(VersionedModel model)
        {
            var instrumentsTree = this.DoGetAllInstruments(model);
            if (instrumentsTree == null)
            {
                return null;
            }

            instrumentsTree = (PortfolioService != null)
                  ? PortfolioService.FilterInstrumentsTree(instrumentsTree)
                  : instrumentsTree;

            return instrumentsTree == null
                ? null
                : FilterUsingHardwarePlatformRestrictions(instrumentsTree);
        }

        /// <summary>
        /// Drops a platform when one of its restrictions is forced, meaning every variant in the
        /// combination is the only variant its variation offers on that platform. For example, with
        /// variations Battery {B1} and Coil {Yes, No} and restriction [Battery.B1, Coil.Yes], Coil
        /// still offers No, so the platform stays; with Coil {Yes} only, both parts are forced and
        /// the platform is removed. Restrictions of kept platforms are still copied into the
        /// result.
        /// </summary>
        private static InstrumentsTree FilterUsingHardwarePlatformRestrictions(InstrumentsTreeInternal instrumentsTree)
        {
            var filteredStyles = new List<StyleRelations>();

            foreach (var styleRelations in instrumentsTree.AvailableStyles)
            {
                var hardwarePlatforms = new List<HardwarePlatformRelations>();
                foreach (var hardwarePlatform in styleRelations.HardwarePlatforms)
                {
                    var useHardwarePlatform = true;

                    if (hardwarePlatform.Restrictions != null)
                    {
                        var restrictions = hardwarePlatform.Restrictions.Select(x => x.IllegalCombination);
                        foreach (var variants in restrictions)
                        {
                            // Single throws when a restriction names a variation that is missing
                            // from the platform's variation list or listed there twice. An empty
                            // combination counts as forced, because Any over it is false.
                            bool illegal = !variants.Any(variant =>
                                hardwarePlatform.AvailableVariations.Single(v => v.Variation == variant.Variation)
                                    .AvailableVariants.Any(hwpVariant => hwpVariant != variant.Variant));
                            if (illegal)
                            {
                                // Restriction found
                                useHardwarePlatform = false;
                                break;
                            }
                        }
                    }

                    if (!useHardwarePlatform) continue;
                    
                    // No restrictions found, use all variations
                    var hardwarePlatformRelations = new HardwarePlatformRelations
                    {
                        HardwarePlatform = hardwarePlatform.HardwarePlatform,
                        AvailableVariations = hardwarePlatform.AvailableVariations.Select(x => new HipcVariation
                        {
                            Variation = x.Variation,
                            AvailableVariants = x.AvailableVariants
                        }).ToArray(),
                        Restrictions = hardwarePlatform.Restrictions.Select(x => new HipcRestriction {IllegalCombination =
                            x.IllegalCombination.Select(y => new HipcVariant {Variation = y.Variation, Variant = y.Variant}).ToArray()}).ToArray()
                    };
                    hardwarePlatforms.Add(hardwarePlatformRelations);
                }

                if (!hardwarePlatforms.Any()) continue;
                // Add style with one or more variations left
                filteredStyles.Add(new StyleRelations
                {
                    Style = styleRelations.Style,
                    AudiologicalStyle = styleRelations.AudiologicalStyle,
                    StyleCategory = styleRelations.StyleCategory,
                    HardwarePlatforms = hardwarePlatforms.ToArray()
                });
            }

            // No available styles found for instrument
            if (!filteredStyles.Any())
            {
                return null;
            }

            return new InstrumentsTree
            {
                InternalInstrumentModel = instrumentsTree.InternalInstrumentModel,
                ReleasePackageVersion = instrumentsTree.ReleasePackageVersion,
                AvailableStyles = filteredStyles.ToArray()
            };
        }

        /// <inheritdoc/>
        public AcousticsTree GetAvailableAcoustics(HearingDeviceConfiguration instrument)
        {
            // This overload takes the fitting level from the instrument, and GetFittingLevel
            // throws when it is not set, before any document is read.
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableAcoustics) + "(instrument)"))
            {
                ValidateInstrument(instrument);
                return DoGetAvailableAcoustics(instrument, GetFittingLevel(instrument));
            }
        }

        /// <inheritdoc/>
        public AcousticsTree GetAvailableAcoustics(HearingDeviceConfiguration instrument, string fittingLevel)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableAcoustics) + "(instrument, fittingLevel)"))
            {
                ValidateInstrument(instrument);
                return DoGetAvailableAcoustics(instrument, fittingLevel);
            }
        }

        /// <summary>
        /// Gathers every hook relation whose dependency matches the audiological style and fitting
        /// level, merges their earpiece sets with OuterJoin, removes restricted earpieces, and
        /// attaches hooks, vents and tubings to each earpiece. It throws ArgumentException when no
        /// dependency matches or when every earpiece is restricted. The audiological style is
        /// resolved before the fitting level is checked, so a missing style is reported first.
        /// </summary>
        private AcousticsTree DoGetAvailableAcoustics(HearingDeviceConfiguration instrument, string fittingLevel)
        {
            var internalInstrumentModel = instrument.InternalInstrumentModel();
            var releasePackageVersion = instrument.ReleasePackageVersion();
            var audiologicalStyle = this.GetAudiologicalStyle(instrument);

            if (string.IsNullOrEmpty(fittingLevel))
            {
                var ex = new ArgumentException($"No fitting level defined.", nameof(fittingLevel));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            var acoustics = documentRetrieval.RetrieveAcousticalModelDocument(internalInstrumentModel, releasePackageVersion);

            // Each matching dependency selects all earpieces of its parent hook relation. Two
            // matching dependencies inside one relation therefore select the same set twice, and
            // OuterJoin merges those copies into one.
            var earpieceSetsFromDependencies = acoustics.Element(HipcXml.HookRelationsXName).Elements(HipcXml.HookRelationXName).Elements(HipcXml.DependencyXName)
                .Where(dep => (dep.Attribute(HipcXml.AudiologicalStyleIdXName).Value == audiologicalStyle) && 
                    dep.Attribute(HipcXml.FittingLevelIdXName).Value == fittingLevel)
                .Select(dep => dep.Parent.Elements(HipcXml.EarpieceXName)).ToArray();

            // Aggregate without a seed throws on an empty sequence, so this check must stay before
            // it.
            if (!earpieceSetsFromDependencies.Any())
            {
                var ex = new ArgumentException("No acoustics found for the instrument.", nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            // Aggregate folds from left to right: the first two sets are merged, then that result
            // with the third, and so on.
            var earpieceElements = earpieceSetsFromDependencies
                .Aggregate(OuterJoin)
                .Where(e => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(instrument.InternalInstrumentModel(), e.Attribute(HipcXml.IdXName).Value))
                .ToArray();

            if (!earpieceElements.Any())
            {
                var ex = new ArgumentException("No earpieces found for the instrument", nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            // The Select is deferred, so these branding checks and lookups run only when ToArray
            // is called at the end of the method.
            var earpieceRelations = earpieceElements.Select(r =>
            {
                var id = r.Attribute(HipcXml.IdXName).Value;
                // Hooks are read from the merged earpiece element, so hooks from every merged
                // relation are offered.
                var availableHooks = r.Elements(HipcXml.HookXName).Select(h => h.Attribute(HipcXml.IdXName).Value)
                    .Where(h => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(instrument.InternalInstrumentModel(), h)).ToArray();

                if (!availableHooks.Any())
                {
                    // Earpieces and Styles don't have hook relations so we need to add the None hook manually
                    availableHooks = new[] { HipcModelConstants.NoneHook };
                }

                // Vents and tubings are looked up by earpiece id in their own sections,
                // independent of style and fitting level.
                return new EarpieceRelation
                {
                    Earpiece = id,
                    AvailableHooks = availableHooks,
                    AvailableVents = RetrieveVentsFromAcousticalModel(acoustics, id, instrument.InternalInstrumentModel()),
                    AvailableTubings = RetrieveTubingsFromAcousticalModel(acoustics, id, instrument.InternalInstrumentModel())
                };
            });

            return new AcousticsTree { AvailableEarpieces = earpieceRelations.ToArray()};
        }

        /// <summary>
        /// Merges two earpiece sets by Id attribute: ids from the left come first, then ids found
        /// only on the right. An id present on one side keeps that element unchanged. For an id on
        /// both sides, a copy of the right element receives those left children whose ids the right
        /// lacks; for example, left E1{H1,H2} with right E1{H2,H3} and E2 gives E1{H2,H3,H1} and
        /// E2. SingleOrDefault throws if one side holds the same id twice.
        /// </summary>
        private static IEnumerable<XElement> OuterJoin(IEnumerable<XElement> leftList, IEnumerable<XElement> rightList)
        {
            // Both sides are materialized once because every id is searched in both arrays.
            var leftListArray = leftList.ToArray();
            var rightListArray = rightList.ToArray();
            return leftListArray.Select(e => e.Attribute(HipcXml.IdXName).Value).
                Union(rightListArray.Select(e => e.Attribute(HipcXml.IdXName).Value)).ToArray().Select(id =>
                    {
                        var leftElement = leftListArray.SingleOrDefault(e => e.Attribute(HipcXml.IdXName).Value == id);
                        var rightElement = rightListArray.SingleOrDefault(e => e.Attribute(HipcXml.IdXName).Value == id);
                        if (leftElement == null)
                        {
                            return rightElement;
                        }

                        if (rightElement == null)
                        {
                            return leftElement;
                        }

                        var newElements = leftElement.Elements().Where(l =>
                            rightElement.Elements().Any(r => r.Attribute(HipcXml.IdXName).Value == l.Attribute(HipcXml.IdXName).Value) == false);

                        // Copying the right element leaves the retrieved document unchanged. The
                        // added left children are copies as well, because LINQ to XML clones an
                        // element that already has a parent when it is added.
                        var newElement = new XElement(rightElement);
                        newElement.Add(newElements);
                        return newElement;
                    });
        }

        /// <summary>
        /// Prefers the audiological style stored on the instrument; otherwise it derives the style
        /// from the instrument's style in the style relations document. SingleOrDefault throws when
        /// two styles share an id, and an unknown style ends in an ArgumentException.
        /// </summary>
        private string GetAudiologicalStyle(HearingDeviceConfiguration instrument)
        {
            if (!string.IsNullOrEmpty(instrument.AudiologicalStyle()))
            {
                return instrument.AudiologicalStyle();
            }

            var audiologicalStyle = this.documentRetrieval
                .RetrieveStyleRelationsDocument()
                .Elements(HipcXml.StyleXName)
                .SingleOrDefault(s => s.Attribute(HipcXml.IdXName).Value == instrument.Style())?
                .Element(HipcXml.AudiologicalStyleXName)
                .Attribute(HipcXml.IdXName).Value;

            if (string.IsNullOrEmpty(audiologicalStyle))
            {
                var ex = new ArgumentException("The audiological style could not be resolved for the instrument", nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            return audiologicalStyle;
        }

        /// <inheritdoc/>
        public bool IsAcousticsConfigurationValidForInstrument(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(IsAcousticsConfigurationValidForInstrument) + "(instrument)"))
            {
                ValidateInstrument(instrument);
                // Only the null, model and release checks throw directly here. Other problems are
                // reported as false, although DoGetAvailableAcoustics can still throw from inside
                // the check.
                return DoGetIsAcousticsConfigurationValid(instrument);
            }
        }

        /// <inheritdoc/>
        public string[] GetAvailableFittingLevels(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableFittingLevels)))
            {
                ValidateInstrument(instrument);
                return DoGetAvailableFittingLevels(instrument);
            }
        }

        /// <summary>
        /// Reads the fitting-level variation of the hardware platform the instrument resolves to.
        /// Single throws when that platform lists the variation zero times or more than once.
        /// Branding-restricted variants are removed, so the result can be empty.
        /// </summary>
        private string[] DoGetAvailableFittingLevels(HearingDeviceConfiguration instrument)
        {
            var hardwarePlatform = this.hardwarePlatformResolver.ResolveHardwarePlatformSection(instrument);
            var fittingLevels = hardwarePlatform
                .Elements(HipcXml.VariationXName)
                .Single(v => v.Attribute(HipcXml.IdXName).Value == HipcModelConstants.FittingLevelVariation)
                .Element(HipcXml.VariantsXName)
                .Elements(HipcXml.VariantXName)
                .Select(x => x.Attribute(HipcXml.IdXName).Value)
                .Where(x => !this.brandingRestrictions.IsBrandingRestrictedVariant(instrument.InternalInstrumentModel(), hardwarePlatform.Attribute(HipcXml.IdXName).Value, x))
                .ToArray();
            return fittingLevels;
        }
        
        /// <inheritdoc/>
        public HearingDeviceConfiguration ApplyFittingLevelToInstrument(HearingDeviceConfiguration instrument, string fittingLevel)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(ApplyFittingLevelToInstrument)))
            {
                // The checks run in order: a value must be present, the speaker must be removable,
                // and the level must be among the platform's fitting levels. Each failure is
                // logged and then thrown.
                if (string.IsNullOrEmpty(fittingLevel))
                {
                    var ex = new ArgumentNullException(nameof(fittingLevel));
                    this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                    throw ex;
                }

                if (instrument.RemovableSpeaker() != HipcModelConstants.RemovableSpeakerYes)
                {
                    var ex = new ArgumentException($"Applying fitting level to an instrument without removable speaker is not allowed", nameof(instrument));
                    this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                    throw ex;
                }
                
                // Allowed levels come from the platform the instrument currently resolves to,
                // after branding restrictions are applied.
                var allowedFittingLevels = DoGetAvailableFittingLevels(instrument);
                if (!(allowedFittingLevels.Contains(fittingLevel)))
                {
                    var ex = new ArgumentException($"The supplied fitting level is not supported by the instrument", "fittingLevel");
                    this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                    throw ex;
                }

                // WithProperties receives the pair that CreateStringKeyValue builds from the value
                // alone, so the key is derived from the fitting-level string.
                return instrument.WithProperties(fittingLevel.CreateStringKeyValue());
            }
        }

        /// <inheritdoc/>
        public string[] GetAvailableEarpieces(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableEarpieces) + "(instrument)"))
            {
                ValidateInstrument(instrument);
                // This overload requires the instrument to carry a fitting level; GetFittingLevel
                // throws otherwise.
                var fittingLevel = GetFittingLevel(instrument);
                return DoGetAvailableEarpieces(instrument, fittingLevel);
            }
        }

        /// <inheritdoc/>
        public string[] GetAvailableEarpieces(HearingDeviceConfiguration instrument, string fittingLevel)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableEarpieces) + "(instrument, fittingLevel)"))
            {
                ValidateInstrument(instrument);
                
                if (string.IsNullOrEmpty(fittingLevel))
                {
                    var ex = new ArgumentException("Fitting level must be supplied", nameof(fittingLevel));
                    this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                    throw ex;
                }

                return DoGetAvailableEarpieces(instrument, fittingLevel);
            }
        }

        /// <summary>
        /// Unlike DoGetAvailableAcoustics, this expects at most one matching dependency, and
        /// SingleOrDefault throws when several hook relations match the style and fitting level. No
        /// match at all throws ArgumentException, while a match whose earpieces are all restricted
        /// returns an empty array.
        /// </summary>
        private string[] DoGetAvailableEarpieces(HearingDeviceConfiguration instrument, string fittingLevel)
        {
            var audiologicalStyle = this.GetAudiologicalStyle(instrument);
            
            var hookRelation = documentRetrieval
                .RetrieveAcousticalModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion())
                .Element(HipcXml.HookRelationsXName)
                .Elements(HipcXml.HookRelationXName)
                .Elements(HipcXml.DependencyXName)
                .SingleOrDefault(dep => dep.Attribute(HipcXml.AudiologicalStyleIdXName).Value == audiologicalStyle &&
                                        dep.Attribute(HipcXml.FittingLevelIdXName).Value == fittingLevel);

            string[] earpieceIds = hookRelation?.Parent
                .Elements(HipcXml.EarpieceXName)
                .Attributes(HipcXml.IdXName)
                .Select(id => id.Value)
                .Where(x => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(instrument.InternalInstrumentModel(), x))
                .ToArray();
            
            if (earpieceIds == null)
            {
                var ex = new ArgumentException($"No earpieces where found for the combination of style and fitting level for the provided instrument", nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            return earpieceIds;
        }

        /// <inheritdoc/>
        public string[] GetAvailableHooks(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableHooks) + "(instrument)"))
            {
                ValidateInstrument(instrument);
                // The earpiece is validated against the instrument's own fitting level, so the
                // instrument must have both an earpiece and a fitting level set.
                ValidateEarpiece(instrument, instrument.Earpiece());
                return DoGetAvailableHooks(instrument, instrument.Earpiece());
            }
        }

        /// <inheritdoc/>
        public string[] GetAvailableHooks(HearingDeviceConfiguration instrument, string earpiece)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableHooks) + "(instrument, earpiece)"))
            {
                ValidateInstrument(instrument);
                ValidateEarpiece(instrument, earpiece);
                return DoGetAvailableHooks(instrument, earpiece);
            }
        }

        /// <summary>
        /// Looks up the earpiece inside the single hook relation for the instrument's style and
        /// fitting level, skipping restricted earpieces. Its hooks are filtered by branding, and
        /// the none hook is used when no hook remains.
        /// </summary>
        private string[] DoGetAvailableHooks(HearingDeviceConfiguration instrument, string earpiece)
        {
            var audiologicalStyle = this.GetAudiologicalStyle(instrument);
            var fittingLevel = this.GetFittingLevel(instrument);
            var hookRelation = documentRetrieval
                .RetrieveAcousticalModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion())
                .Element(HipcXml.HookRelationsXName)
                .Elements(HipcXml.HookRelationXName)
                .Elements(HipcXml.DependencyXName)
                .SingleOrDefault(dep => dep.Attribute(HipcXml.AudiologicalStyleIdXName).Value == audiologicalStyle &&
                                        dep.Attribute(HipcXml.FittingLevelIdXName).Value == fittingLevel);

            XElement earpieceElement = hookRelation?.Parent
                .Elements(HipcXml.EarpieceXName)
                .Where(x => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(instrument.InternalInstrumentModel(), x.Attribute(HipcXml.IdXName).Value))
                .SingleOrDefault(e => e.Attribute(HipcXml.IdXName).Value == earpiece);
            if (earpieceElement == null)
            {
                var ex = new ArgumentException($"No hooks could be retrieved since the earpiece '{earpiece}' doesn't exist for the combination Style: {instrument.Style()}, FittingLevel: {fittingLevel}");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            var hooks = earpieceElement.Elements(HipcXml.HookXName).Select(h=>
                h.Attribute(HipcXml.IdXName).Value).Where(x => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(instrument.InternalInstrumentModel(), x)).ToArray();
            
            if (!hooks.Any())
            {
                // Earpieces and Styles don't have hook relations so we need to add the None hook manually
                hooks = new[] {HipcModelConstants.NoneHook};
            }

            return hooks.ToArray();
        }

        /// <inheritdoc/>
        public string[] GetAvailableVents(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableVents) + "(instrument)"))
            {
                ValidateInstrument(instrument);
                ValidateEarpiece(instrument, instrument.Earpiece());
                var acoustics = documentRetrieval.RetrieveAcousticalModelDocument(instrument.InternalInstrumentModel(),
                    instrument.ReleasePackageVersion());
                return RetrieveVentsFromAcousticalModel(acoustics, instrument.Earpiece(), instrument.InternalInstrumentModel());
            }
        }

        /// <inheritdoc/>
        public string[] GetAvailableVents(HearingDeviceConfiguration instrument, string earpiece)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableVents) + "(instrument, earpiece)"))
            {
                ValidateInstrument(instrument);
                ValidateEarpiece(instrument, earpiece);
                var acoustics = documentRetrieval.RetrieveAcousticalModelDocument(instrument.InternalInstrumentModel(),
                    instrument.ReleasePackageVersion());
                return RetrieveVentsFromAcousticalModel(acoustics, earpiece, instrument.InternalInstrumentModel());
            }
        }

        /// <summary>
        /// An earpiece missing from the vent relations gets only the none vent, but an earpiece
        /// listed with all its vents restricted gets an empty array, because ?? replaces only a
        /// null result. For example, no earpiece element gives [NoneVent], while an element whose
        /// single vent is restricted gives an empty array.
        /// </summary>
        private string[] RetrieveVentsFromAcousticalModel(XElement acoustics, string earpiece, string internalInstrumentModel)
        {
            var earpieceElement = acoustics.Element(HipcXml.VentRelationsXName)
                .Elements(HipcXml.EarpieceXName)
                .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == earpiece);
            var availableVents =
                earpieceElement?.Elements(HipcXml.VentXName).Select(x => x.Attribute(HipcXml.IdXName)
                    .Value).Where(x => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(internalInstrumentModel, x)).ToArray() ??
                new []{HipcModelConstants.NoneVent};

            return availableVents;
        }

        /// <inheritdoc/>
        public string[] GetAvailableTubings(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableTubings) + "(instrument)"))
            {
                ValidateInstrument(instrument);
                ValidateEarpiece(instrument, instrument.Earpiece());
                var acoustics = documentRetrieval.RetrieveAcousticalModelDocument(instrument.InternalInstrumentModel(),
                    instrument.ReleasePackageVersion());
                return RetrieveTubingsFromAcousticalModel(acoustics, instrument.Earpiece(), instrument.InternalInstrumentModel());
            }
        }

        /// <inheritdoc/>
        public string[] GetAvailableTubings(HearingDeviceConfiguration instrument, string earpiece)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableTubings) + "(instrument, earpiece)"))
            {
                ValidateInstrument(instrument);
                ValidateEarpiece(instrument, earpiece);
                var acoustics = documentRetrieval.RetrieveAcousticalModelDocument(instrument.InternalInstrumentModel(),
                    instrument.ReleasePackageVersion());
                return RetrieveTubingsFromAcousticalModel(acoustics, earpiece, instrument.InternalInstrumentModel());
            }
        }

        /// <summary>
        /// Applies the same rules as RetrieveVentsFromAcousticalModel to the tubing relations
        /// section, with the none tube as the fallback.
        /// </summary>
        private string[] RetrieveTubingsFromAcousticalModel(XElement acoustics, string earpiece, string internalInstrumentModel)
        {
            var earpieceElement = acoustics.Element(HipcXml.TubingRelationsXName)
                .Elements(HipcXml.EarpieceXName)
                .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == earpiece);
            var availableTubings =
                earpieceElement?.Elements(HipcXml.TubingXName).Select(x => x.Attribute(HipcXml.IdXName)
                    .Value).Where(x => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(internalInstrumentModel, x)).ToArray() ??
                new []{HipcModelConstants.NoneTube};

            return availableTubings;
        }

        /// <summary>
        /// Makes two checks: the earpiece string must start with the earpiece property name
        /// (ordinal comparison), and it must be among the earpieces allowed for the instrument's
        /// style and fitting level. Only the second failure is logged.
        /// </summary>
        private void ValidateEarpiece(HearingDeviceConfiguration instrument, string earpiece)
        {
            // Arguments must start with HIPC.Earpiece
            if (string.IsNullOrEmpty(earpiece) || !earpiece.StartsWith(HipcModelConstants.EarpieceValueProperty, StringComparison.Ordinal))
            {
                throw new ArgumentException($"The earpiece must be of the form {HipcModelConstants.EarpieceValueProperty}.<earpiece name>", earpiece);
            }

            var fittingLevel = this.GetFittingLevel(instrument);
            var allowedEarpieces = this.DoGetAvailableEarpieces(instrument, fittingLevel);
            if (!allowedEarpieces.Contains(earpiece))
            {
                var ex = new ArgumentException($"The earpiece is not allowed for the combination of fitting level and style for the instrument.", nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
        }

        /// <inheritdoc />
        public HearingDeviceConfiguration ApplyAcousticsToInstrument(
            HearingDeviceConfiguration instrument, 
            string earpiece, 
            string hook,
            string vent, 
            string tubing, 
            string attachmentMethod)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(ApplyAcousticsToInstrument)))
            {
                return DoApplyAcousticsToInstrument(instrument, earpiece, hook, vent, tubing,  attachmentMethod);
            }
        }

        /// <summary>
        /// Either removes all acoustics or sets all five parts; there is no partial update.
        /// </summary>
        private HearingDeviceConfiguration DoApplyAcousticsToInstrument(
            HearingDeviceConfiguration instrument, 
            string earpiece, 
            string hook,
            string vent, 
            string tubing, 
            string attachmentMethod)
        {

            ValidateInstrument(instrument);
            
            // All five arguments null means clear: the result is a new configuration with every
            // acoustic property removed, and no further checks run.
            if (earpiece == null && hook == null && vent == null && tubing == null && attachmentMethod == null)
            {
                return HearingDeviceConfiguration.Create(instrument.Properties.Where(x => !HipcModelConstants.AllAcousticsHipcProperties.Contains(x.Key)));
            }
            
            var internalInstrumentModel = instrument.InternalInstrumentModel();
            // Once any part is supplied, all five must be. A null or blank part makes
            // ValidateAcousticProperty throw ArgumentNullException.
            ValidateAcousticProperty(internalInstrumentModel, earpiece, HipcModelConstants.EarpieceValueProperty);
            ValidateAcousticProperty(internalInstrumentModel, hook, HipcModelConstants.HookValueProperty);
            ValidateAcousticProperty(internalInstrumentModel, vent, HipcModelConstants.VentValueProperty);
            ValidateAcousticProperty(internalInstrumentModel, tubing, HipcModelConstants.TubingValueProperty);
            ValidateAcousticProperty(internalInstrumentModel, attachmentMethod, HipcModelConstants.AttachmentMethodValueProperty);

            var acousticProperties = new (string propName, object propValue)[]
            {
                // apply the new acoustic values
                (HipcModelConstants.EarpieceValueProperty, earpiece),
                (HipcModelConstants.HookValueProperty, hook),
                (HipcModelConstants.VentValueProperty, vent),
                (HipcModelConstants.TubingValueProperty, tubing),
                (HipcModelConstants.AttachmentMethodValueProperty, attachmentMethod)
            };
            // The new values replace the old ones through WithProperties, and the combination is
            // checked against the catalogue only afterwards.
            var newInstrument = instrument.WithProperties(acousticProperties);

            // Membership and the attachment-method rule are checked on the assembled instrument
            // because both depend on its fitting level and style.
            ValidateAcoustics(newInstrument);

            return newInstrument;
        }

        /// <summary>
        /// Checks one part: it must be non-blank, start with its own property name (ordinal
        /// comparison), and not be branding-restricted for the model. For example, a hook value
        /// passed in the earpiece slot fails the prefix check.
        /// </summary>
        private void ValidateAcousticProperty(string internalInstrumentModel, string acousticProperty, string hipcName)
        {
            if (string.IsNullOrWhiteSpace(acousticProperty))
            {
                var ex = new ArgumentNullException(hipcName);
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (!acousticProperty.StartsWith(hipcName, StringComparison.Ordinal))
            {
                var ex = new ArgumentException($"The StringProperty for {hipcName} does not contain the correct name. Expected name is '{hipcName}', the actual name is '{acousticProperty}', ");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (this.brandingRestrictions.IsBrandingRestrictedAcoustic(internalInstrumentModel, acousticProperty))
            {
                var ex = new ArgumentException($"The value of {hipcName} is null or empty");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
        }

        /// <summary>
        /// Accepts an instrument that has no acoustic properties, or one that has all five, each
        /// found for the instrument's fitting level and style: the earpiece in the acoustics tree,
        /// the hook, vent and tubing under that earpiece, and the attachment method in the
        /// available list. An attachment method other than the none value additionally requires the
        /// none earpiece, hook, vent and tube.
        /// </summary>
        private void ValidateAcoustics(HearingDeviceConfiguration instrument)
        {
            var earpiece = instrument.Earpiece();
            var hook = instrument.Hook();
            var vent = instrument.Vent();
            var tubing = instrument.Tubing();
            var attachmentMethod =  instrument.AttachmentMethod();

            var acousticPropertiesValues = new[] {earpiece, hook, vent, tubing, attachmentMethod};

            // If none of the acoustic properties are there, then there's nothing to validate
            if (HipcModelConstants.AllAcousticsHipcProperties.All(x => !instrument.TryGetPropertyValue<string>(x, out _)))
            {
                return;
            }

            // The user must provide either all acoustic values incl. the attachmentMethod OR none of them
            if (acousticPropertiesValues.Any(string.IsNullOrEmpty))
            {
                var ex = new ArgumentException($"The provided acoustic properties only partially specifies the acoustics ("
                                               + string.Join(", ", acousticPropertiesValues.Where(x => !string.IsNullOrEmpty(x))) +
                                               $"). Earpiece, hook, vent, tubing and attachmentMethod are required for a " +
                                               $"complete acoustics selection.");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            // Uses the instrument's fitting level. DoGetAvailableAcoustics throws if it is
            // missing, so acoustics cannot be validated on an instrument without one.
            var availableAcoustics = this.DoGetAvailableAcoustics(instrument, instrument.FittingLevel());

            var selectedEarpieceConfiguration = availableAcoustics.AvailableEarpieces.SingleOrDefault(x => x.Earpiece == earpiece);
            if (selectedEarpieceConfiguration == null)
            {
                var ex = new ArgumentException($"The provided earpiece '{earpiece}' was not found for the instrument for the provided " +
                                               "combination of fitting level, style");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (!selectedEarpieceConfiguration.AvailableHooks.Contains(hook))
            {
                var ex = new ArgumentException($"The provided hook '{hook}' was not found for the instrument for the provided " +
                                               $"earpiece '{earpiece}'");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (!selectedEarpieceConfiguration.AvailableVents.Contains(vent))
            {
                var ex = new ArgumentException($"The provided vent '{vent}' was not found for the instrument for the provided " +
                                               $"earpiece '{earpiece}'");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (!selectedEarpieceConfiguration.AvailableTubings.Contains(tubing))
            {
                var ex = new ArgumentException($"The provided tubing '{tubing}' was not found for the instrument for the provided " +
                                               $"earpiece '{earpiece}'");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            // Calls the public GetAvailableAttachmentMethods, which validates the instrument again
            // and records its own performance sensor.
            if (!this.GetAvailableAttachmentMethods(instrument).Contains(attachmentMethod))
            {
                var ex = new ArgumentException($"The provided attachmentMethod '{attachmentMethod}' was not found for the instrument");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            // An attachment method other than None cannot be combined with acoustics
            if (attachmentMethod == HipcModelConstants.NoneAttachmentMethod)
            {
                return;
            }

            // For example, attachment method X with all four none values passes, while X with any
            // real earpiece throws.
            if (earpiece != HipcModelConstants.NoneEarpiece ||
                hook != HipcModelConstants.NoneHook ||
                vent != HipcModelConstants.NoneVent ||
                tubing != HipcModelConstants.NoneTube)
            {
                var ex = new ArgumentException($"The attachmentMethod '{attachmentMethod}' cannot be used in combination with " +
                                               $"acoustics: '{earpiece}', '{hook}', '{vent}', '{tubing}'. " +
                                               $"Use HIPC.*.None, or set AttachmentMethod to HIPC.AttachmentMethod.None");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
        }

        /// <summary>
        /// Mirrors the membership checks of ValidateAcoustics, but reports the first failure as
        /// false with a debug log instead of throwing, and it also rejects any branding-restricted
        /// part. An instrument with no acoustics returns false here, whereas ValidateAcoustics
        /// accepts it.
        /// </summary>
        private bool DoGetIsAcousticsConfigurationValid(HearingDeviceConfiguration instrument)
        {
            var earpiece = instrument.Earpiece();
            var hook = instrument.Hook();
            var vent = instrument.Vent();
            var tubing = instrument.Tubing();
            var attachmentMethod = instrument.AttachmentMethod();
            
            if (string.IsNullOrEmpty(earpiece))
            {
                this.Logger?.LogDebug(() => "Acoustics are invalid: The ear piece is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(hook))
            {
                this.Logger?.LogDebug(() => "Acoustics are invalid: The hook is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(vent))
            {
                this.Logger?.LogDebug(() => "Acoustics are invalid: The vent is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(tubing))
            {
                this.Logger?.LogDebug(() => "Acoustics are invalid: The tubing is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(attachmentMethod))
            {
                this.Logger?.LogDebug(() => "Acoustics are invalid: The attachment method is null or empty");
                return false;
            }

            // No restriction applied to an acoustic properties
            if (new[]{earpiece, hook, vent, tubing, attachmentMethod}.Any(
                    a => this.brandingRestrictions.IsBrandingRestrictedAcoustic(instrument.InternalInstrumentModel(), a)))
            {
                return false;
            }

            // Exceptions from DoGetAvailableAcoustics, such as a missing fitting level or no
            // matching acoustics, propagate instead of turning into false.
            var availableAcoustics = this.DoGetAvailableAcoustics(instrument, instrument.FittingLevel());

            var selectedEarpieceConfiguration = availableAcoustics.AvailableEarpieces.SingleOrDefault(x => x.Earpiece == earpiece);
            if (selectedEarpieceConfiguration == null)
            {
                this.Logger?.LogDebug(() => $"Acoustics are invalid. Reason: the ear piece '{earpiece}' is invalid");
                return false;
            }

            if (!selectedEarpieceConfiguration.AvailableHooks.Contains(hook))
            {
                this.Logger?.LogDebug(() => $"Acoustics are invalid. Reason: the hook '{hook}' is invalid");
                return false;
            }

            if (!selectedEarpieceConfiguration.AvailableVents.Contains(vent))
            {
                this.Logger?.LogDebug(() => $"Acoustics are invalid. Reason: the vent '{vent}' is invalid");
                return false;
            }

            if (!selectedEarpieceConfiguration.AvailableTubings.Contains(tubing))
            {
                this.Logger?.LogDebug(() => $"Acoustics are invalid. Reason: the tubing '{tubing}' is invalid");
                return false;
            }

            if (!GetAvailableAttachmentMethods(instrument).Contains(attachmentMethod))
            {
                this.Logger?.LogDebug(() => $"Acoustics are invalid. Reason: the attachment method '{attachmentMethod}' is invalid.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared guard for the acoustics, earpiece and hook queries that read the fitting level
        /// from the instrument rather than from an argument.
        /// </summary>
        private string GetFittingLevel(HearingDeviceConfiguration instrument)
        {
            var fittingLevel = instrument.FittingLevel();
            if (string.IsNullOrEmpty(fittingLevel))
            {
                var ex = new ArgumentException("No fitting level defined for the instrument.", nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            return fittingLevel;
        }

        /// <inheritdoc/>
        public string[] GetAvailableAttachmentMethods(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetAvailableAttachmentMethods) + "(instrument)"))
            {
                ValidateInstrument(instrument);
                var acoustics = this.documentRetrieval.RetrieveAcousticalModelDocument(instrument.InternalInstrumentModel(), instrument.ReleasePackageVersion());
                var audiologicalStyle = GetAudiologicalStyle(instrument);
                // Falls back to the none attachment method when the acoustical model has no
                // attachment section or no entry for the style. An entry whose methods are all
                // restricted yields an empty array instead, and SingleOrDefault throws when the
                // style appears twice.
                var availableAttachmentMethods = acoustics
                    .Element(HipcXml.StyleAttachmentMethodRelationsXName)?
                    .Elements(HipcXml.AudiologicalStyleXName)
                    .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == audiologicalStyle)?
                    .Elements(HipcXml.AttachmentMethodXName)
                    .Select(am => am.Attribute(HipcXml.IdXName).Value)
                    .Where(x => !this.brandingRestrictions.IsBrandingRestrictedAcoustic(instrument.InternalInstrumentModel(), x))
                    .ToArray() ?? 
                                                  new []{HipcModelConstants.NoneAttachmentMethod};

                return availableAttachmentMethods;
            }
        }

        /// <inheritdoc />
        public HearingDeviceConfiguration CreateBrandedInstrument(VersionedModel model, IReadOnlyDictionary<string, object> properties)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(CreateBrandedInstrument) + "(VersionedModel, IReadOnlyDictionary<string,object>))"))
            {
                // The order is: the model and release pair, then creation, then acoustics, then
                // branding. Creation itself throws when the properties do not identify exactly one
                // hardware platform.
                ValidateModelVersion(model);
                var instrument = DoCreateInstrument(model.InternalInstrumentModel, model.ReleasePackageVersion, properties, false);
                ValidateAcoustics(instrument);
                ValidateBrandingRestrictions(instrument);
                return instrument;
            }
        }

        /// <inheritdoc />
        public HearingDeviceConfiguration CreateBrandedInstrument(string internalInstrumentModel, Version releasePackageVersion, IReadOnlyDictionary<string, object> properties)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(CreateBrandedInstrument) + "(string, Version, IReadOnlyDictionary<string,object>))"))
            {
                ValidateModelVersion(internalInstrumentModel, releasePackageVersion);
                var instrument = DoCreateInstrument(internalInstrumentModel, releasePackageVersion, properties, false);
                ValidateAcoustics(instrument);
                ValidateBrandingRestrictions(instrument);
                return instrument;
            }
        }

        /// <summary>
        /// Builds a full configuration from partial properties by resolving exactly one hardware
        /// platform. It then adds the model, release, brand, generic model, development checksums
        /// when they apply, platform, each variation's variant, style, style category, and finally
        /// any supplied acoustics. Supplied string values for brand, generic model and platform
        /// take precedence over the catalogue, and allowUndefinedFittingLevel lets a platform with
        /// several fitting levels pass without choosing one.
        /// </summary>
        private HearingDeviceConfiguration DoCreateInstrument(
            string internalInstrumentModel, 
            Version releasePackageVersion, 
            IReadOnlyDictionary<string, object> properties,
            bool allowUndefinedFittingLevel = false)
        {
            // Matching uses all supplied properties, and AssertOnlyOneHardwarePlatformMatch throws
            // when zero platforms fit or more than one does.
            var platformVariationMapping = this.hardwarePlatformResolver.ResolveMatchingHardwarePlatformVariationMappings(
                internalInstrumentModel,
                releasePackageVersion,
                properties).ToArray();
            this.hardwarePlatformResolver.AssertOnlyOneHardwarePlatformMatch(platformVariationMapping);

            // We don't need to be lazy, since we have already checked that only one hardware platform match.
            var foundPlatformVariationMapping = platformVariationMapping.Single();
            
            var propertyDictionary = new Dictionary<string, object>
            {
                {HipcConfigurationManager.InternalInstrumentModelProperty, internalInstrumentModel},
                {HipcModelConstants.ReleasePackageVersion, releasePackageVersion}
            };

            // Since releasepackage match found, instrumentmodel must match
            var instrumentModelNode = documentRetrieval.RetrieveFullPortfolioDocument()
                .Elements(HipcXml.GenericModelXName)
                .Elements(HipcXml.InternalInstrumentModelXName)
                .SingleOrDefault(pm => pm.Attribute(HipcXml.IdXName).Value == internalInstrumentModel
                                       && pm.Elements(HipcXml.ReleasePackageXName).Any(rp => releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute(HipcXml.ReleasePackageVersionXName).Value))));

            // The brand comes from the matched model node and the generic model from its parent
            // element, unless the caller supplied either of them.
            propertyDictionary.Add(ResolveStringProperty(properties, "HIPC.InternalInstrumentBrand", instrumentModelNode.Element(HipcXml.InternalInstrumentBrandXName).Attribute(HipcXml.IdXName).Value));
            var genericModelProperty = ResolveStringProperty(properties, "HIPC.GenericModel", instrumentModelNode.Parent.Attribute(HipcXml.IdXName).Value);
            propertyDictionary.Add(genericModelProperty);

            // Checksums are attached only for development models, and only when the generic model
            // document carries them. The generic model value read here may be the caller's
            // override.
            if (this.developmentModels.DevelopmentModelChecksEnabled && this.developmentModels.IsDevelopmentModel(genericModelProperty.Value as string, releasePackageVersion))
            {
                var genericModelId = GetGenericModelId(internalInstrumentModel, releasePackageVersion);
                if (genericModelId == null)
                {
                    return null;
                }

                var (hasChecksum, checksum1, checksum2) = GetChecksumValues(documentRetrieval.RetrieveGenericModelDocument(genericModelId, releasePackageVersion));
                if (hasChecksum)
                {
                    propertyDictionary.Add("ConfigurationPackageChecksum", checksum1);
                    propertyDictionary.Add("ESPlatformChecksum", checksum2);
                }
            }

            // The platform key is the id of the single matched platform, though a supplied
            // platform property still wins through ResolveStringProperty.
            string hardwarePlatform = foundPlatformVariationMapping.Key;
            propertyDictionary.Add(ResolveStringProperty(properties, HipcModelConstants.HardwarePlatformValueProperty, hardwarePlatform));

            var incompleteVariations = new Dictionary<string, string[]>();
            // Each variation is settled in one of three ways. An explicit variant from the request
            // is copied; a variation whose platform offers only one variant gets that variant; a
            // variation with several options and no request, such as V with a and b, is collected
            // as incomplete.
            foreach (var x in foundPlatformVariationMapping.Value)
            {
                if (x.InstrumentVariant != null)
                {
                    propertyDictionary.Add(x.InstrumentVariant.Value);
                }
                else if (x.HardwarePlatformVariants.Length > 1)
                {
                    // If the variation is the FittingLevel, then it's not a problem to skip it
                    // if the hardware platform has multiple variants. The fitting level might still be
                    // defined by assigning the speaker unit.
                    // If we didn't make an exception here it would be impossible to create an instrument 
                    // who's fitting level is determined based on the speaker unit.
                    if (!allowUndefinedFittingLevel || x.Variation != HipcModelConstants.FittingLevelVariation)
                    {
                        incompleteVariations.Add(x.Variation, x.HardwarePlatformVariants);
                    }
                }
                else
                {
                    propertyDictionary.Add(x.Variation, x.HardwarePlatformVariants.Single());
                }
            }

            // All unresolved variations are reported together. For example, V with a and b and W
            // with c and d give 'V (a, b)', 'W (c, d)' in the message.
            if (incompleteVariations.Any())
            {
                var variationNames = string.Join(", ", incompleteVariations.Select(x => $"'{x.Key} ({string.Join(", ", x.Value)})'"));
                var ex = new ArgumentException(
                    "The provided arguments could be mapped to a hardware platform, but the platform specifies properties with" +
                    " multiple options which can't be resolved. Additional properties are required to identify the instrument. " +
                    "The properties that have multiple options are: " + variationNames);
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            // Resolve style and style category from the audiological style
            var audiologicalStyle = propertyDictionary["HIPC.AudiologicalStyle"] as string;
            var style = this.ResolveStyle(properties, audiologicalStyle, hardwarePlatform);
            propertyDictionary.Add(style);
            propertyDictionary.Add(this.ResolveStyleCategory(properties, audiologicalStyle, internalInstrumentModel, releasePackageVersion));

            // Add acoustic properties last.
            var acousticsIfAny = properties.Where(x =>
                HipcModelConstants.AllAcousticsHipcProperties.Contains(x.Key));

            // Acoustic properties are copied without checks, and callers run ValidateAcoustics on
            // the created instrument afterwards.
            propertyDictionary.AddRange(acousticsIfAny);

            return new HearingDeviceConfiguration().WithProperties(propertyDictionary);
        }

        /// <summary>
        /// Rejects an instrument whose hardware platform is restricted for its model, then any
        /// string-valued property that is a restricted variant on that platform. Non-string values,
        /// such as the release version and checksums, are not checked.
        /// </summary>
        private void ValidateBrandingRestrictions(HearingDeviceConfiguration instrument)
        {
            var internalInstrumentModel = instrument.InternalInstrumentModel();
            var hwp = instrument.HardwarePlatform();

            if (this.brandingRestrictions.IsBrandingRestrictedHardwarePlatform(instrument.InternalInstrumentModel(), instrument.HardwarePlatform()))
            {
                var ex = new ArgumentException($"Hardware platform '{instrument.HardwarePlatform()}' is BrandingRestricted for internalInstrumentModel '{instrument.InternalInstrumentModel()}'");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            var restrictedProperties = instrument.Properties
                .Where(x => x.Value is string s && this.brandingRestrictions.IsBrandingRestrictedVariant(internalInstrumentModel, hwp, s));
            if (restrictedProperties.Any())
            {
                var ex = new ArgumentException($"Properties '{string.Join(",", restrictedProperties.Select(x => x.Value))}' are BrandingRestricted for internalInstrumentModel '{instrument.InternalInstrumentModel()}' Hardware platform '{instrument.HardwarePlatform()}'");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
        }

        /// <summary>
        /// The category is taken from the acoustical model's entry for the audiological style; a
        /// caller-supplied category is only compared with it and must match exactly. A missing
        /// entry throws InvalidOperationException.
        /// </summary>
        private KeyValuePair<string, object> ResolveStyleCategory(
            IReadOnlyDictionary<string, object> properties,
            string audiologicalStyle,
            string internalInstrumentModel, 
            Version releasePackageVersion)
        {
            var styleCategory = this.documentRetrieval.RetrieveAcousticalModelDocument(internalInstrumentModel, releasePackageVersion)
                .Element(HipcXml.StyleRelationsXName)
                .Elements(HipcXml.AudiologicalStyleXName)
                .SingleOrDefault(a => a.Attribute(HipcXml.IdXName).Value == audiologicalStyle);
            if (styleCategory == null)
            {
                var ex = new InvalidOperationException("The audiological style could not be resolved in the acoustical model");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            var category = styleCategory.Attribute(HipcXml.StyleCategoryXName).Value;
            if (properties.TryGetValue<string>(HipcModelConstants.StyleCategory, out string styleCategoryProperty) &&
                styleCategoryProperty != category)
            {
                var ex = new InvalidOperationException($"The provided style category '{styleCategoryProperty}' property does not " +
                    $"match the audiological style '{audiologicalStyle}'. '{category}' was expected.");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
            
            return new KeyValuePair<string, object>(HipcModelConstants.StyleCategory, category);
        }

        /// <summary>
        /// Candidates are the styles whose audiological style matches and that list the platform. A
        /// supplied style must be among them; without one, exactly one candidate must exist. For
        /// example, candidates {S1, S2} with no supplied style throw, a supplied S2 returns S2, and
        /// a single candidate S1 returns S1. The candidate query is deferred and rereads the
        /// document each time it is used.
        /// </summary>
        private KeyValuePair<string, object> ResolveStyle(IReadOnlyDictionary<string, object> properties, string audiologicalStyle, string hardwarePlatform)
        {
            var styles = this.documentRetrieval.RetrieveStyleRelationsDocument()
                .Elements(HipcXml.StyleXName)
                .Where(s => s.Element(HipcXml.AudiologicalStyleXName).Attribute(HipcXml.IdXName).Value == audiologicalStyle &&
                            s.Element(HipcXml.AudiologicalStyleXName).Elements(HipcXml.HardwarePlatformXName).Any(h => h.Attribute(HipcXml.IdXName).Value == hardwarePlatform))
                .Select(s => s.Attribute(HipcXml.IdXName).Value);

            var suppliedStyle = properties.TryGetValue("HIPC.Style", out string suppliedStyleValue);
            if (suppliedStyle && !styles.Contains(suppliedStyleValue))
            {
                throw new ArgumentException($"Instrument supplied style '{suppliedStyleValue}' is not part of available styles: '{string.Join(",", styles)}'.");
            }

            if (!suppliedStyle && styles.Count() != 1)
            {
                throw new ArgumentException($"Style cannot be resolved from audiological style '{audiologicalStyle}'." +
                                            $"Instrument audiologicalStyle can be mapped to multiple styles: '{string.Join(",", styles)}'.");
            }

            return (suppliedStyleValue ?? styles.Single()).CreateStringKeyValue();
        }

        /// <summary>
        /// Applies the same match as ResolveStyle but returns the Uid of the only matching style as
        /// a uint. Zero or several matches throw.
        /// </summary>
        private uint ResolveStyleUid(string audiologicalStyle, string hardwarePlatform)
        {
            var uids = this.documentRetrieval.RetrieveStyleRelationsDocument()
                .Elements(HipcXml.StyleXName)
                .Where(s => s.Element(HipcXml.AudiologicalStyleXName).Attribute(HipcXml.IdXName).Value == audiologicalStyle &&
                            s.Element(HipcXml.AudiologicalStyleXName).Elements(HipcXml.HardwarePlatformXName).Any(h => h.Attribute(HipcXml.IdXName).Value == hardwarePlatform))
                .Select(s => s.Attribute(HipcXml.UidXName).Value);
 
            if (uids.Count() != 1)
            {
                throw new ArgumentException($"Style cannot be resolved from audiological style '{audiologicalStyle}'." +
                                            $"Instrument audiologicalStyle can be mapped to multiple styles: '{string.Join(",", uids)}'.");
            }

            return uint.Parse(uids.Single());
        }

        /// <summary>
        /// Returns the caller's string stored under name when present, otherwise the default value.
        /// In both cases the key comes from CreateStringKeyValue on the chosen value.
        /// </summary>
        private static KeyValuePair<string, object> ResolveStringProperty(
            IReadOnlyDictionary<string, object> properties,
            string name,
            string value)
        {
            return (properties.TryGetValue(name, out string s) ? s : value).CreateStringKeyValue();
        }

        /// <inheritdoc />
        public DetectionResult CreateBrandedInstrumentFromHiidConfiguration(HiidConfiguration hiidConfiguration)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(CreateBrandedInstrumentFromHiidConfiguration) + "(hiidConfiguration)"))
            {
                // This overload never accepts CROS devices.
                return DoCreateBrandedInstrumentFromHiidConfiguration(hiidConfiguration, false);
            }
        }

        /// <inheritdoc />
        public DetectionResult CreateBrandedInstrumentFromHiidConfiguration(HiidConfiguration hiidConfiguration, bool allowCrosDevices)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(CreateBrandedInstrumentFromHiidConfiguration) + "(hiidConfiguration, allowCrosDevices)"))
            {
                return DoCreateBrandedInstrumentFromHiidConfiguration(hiidConfiguration, allowCrosDevices);
            }
        }

        /// <inheritdoc />
        public DetectionResult DoCreateBrandedInstrumentFromHiidConfiguration(HiidConfiguration hiidConfiguration, bool allowCrosDevices)
        {
            // Converts HIID properties into HIPC properties step by step. Any step that cannot
            // identify the device returns the result with IsValidInstrumentConfiguration false
            // instead of throwing; only a missing version or an empty property set throws.
            // IsKnownBrand and IsKnownInternalInstrumentModel are reported as found even when a
            // later step fails.
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(CreateBrandedInstrumentFromHiidConfiguration)))
            {
                this.Logger?.LogInformation("Trying to create branded instrument from hiidConfiguration");

                var result = new DetectionResult { IsValidInstrumentConfiguration = false, IsValidAcousticsConfiguration = false, IsKnownBrand = false, IsKnownInternalInstrumentModel = false };

                if (hiidConfiguration.HiidVersion == null)
                {
                    throw new ArgumentException(
                        "The hiidConfiguration argument does not contain a HiidVersion",
                        nameof(hiidConfiguration));
                }

                if (hiidConfiguration.Properties == null || !hiidConfiguration.Properties.Any())
                {
                    throw new ArgumentException(
                        "The hiidConfiguration argument does not contain any HIID properties",
                        nameof(hiidConfiguration));
                }

                // The interface chosen is the newest known one with the same major version and a
                // minor not above the requested one.
                var hiidInterface = this.GetCompatibleHiidInterface(hiidConfiguration.HiidVersion);
                if (hiidInterface == null)
                {
                    this.Logger?.LogWarning($"No compatible HIID interface was found for the HiidVersion {hiidConfiguration.HiidVersion}");
                    return result;
                }

                var properties = hiidConfiguration.Properties;
                var convertedProperties = new Dictionary<string, object>();

                // Is it a known brand...
                result.IsKnownBrand = this.hiidToHipcConversion.IsKnownBrand(properties);

                // Is it a known instrument....
                (bool hasModel, bool isKnownInternalInstrumentModel) = this.hiidToHipcConversion.ConvertInternalInstrumentModelRelatedProperties(properties, ref convertedProperties, allowCrosDevices);
                result.IsKnownInternalInstrumentModel = isKnownInternalInstrumentModel;
                if (!hasModel)
                {
                    // Not createable, was not recognized
                    return result;
                }

                // GetValue reads the model and release written by the model conversion step, so
                // that step must run before this line.
                var internalInstrumentModel = convertedProperties.GetValue<string>(HipcConfigurationManager.InternalInstrumentModelProperty);
                var releasePackageVersion = convertedProperties.GetValue<Version>(HipcModelConstants.ReleasePackageVersion);

                // This generic model document drives the checksum, generic model and hardware
                // platform steps below.
                var genericModel = this.documentRetrieval.RetrieveGenericModelDocument(this.GetGenericModelId(internalInstrumentModel, releasePackageVersion), releasePackageVersion);
                // For development models, the checksums reported by the device must equal those of
                // the generic model; otherwise the configuration is rejected.
                if (this.developmentModels.DevelopmentModelChecksEnabled &&
                    this.developmentModels.IsDevelopmentModel(genericModel.Attribute(HipcXml.IdXName).Value, releasePackageVersion) &&
                    !this.ConvertDevelopmentModelChecksums(properties, ref convertedProperties, genericModel))
                {
                    // Checksums don't match the release package = invalid configuration
                    return result;
                }
                
                if (!this.hiidToHipcConversion.ConvertGenericModelProperties(properties, ref convertedProperties, genericModel))
                {
                    // Different generic model not supported, create as undefined
                    return result;
                }

                // The enumeration mappings come from the interface chosen above and are shared by
                // the standard and fitting-level conversions.
                var enumToValueMapping = this.hiidToHipcConversion.CreateHiidEnumerationPropertyMappings(hiidInterface);
                // The same list of HIID property names is passed to both the standard conversion
                // and the hardware platform conversion.
                var conditionalProperties = new []
                {
                    "HIID.EIMAcousticalModelKey.FittingLevelAcoustics",
                    "HIID.EIMProductModelKey.Style"
                };

                this.hiidToHipcConversion.ConvertStandardProperties(properties, enumToValueMapping, ref convertedProperties, conditionalProperties);
                if (!this.hiidToHipcConversion.ConvertFittingLevelProperties(properties, enumToValueMapping, ref convertedProperties))
                {
                    // can't identify fitting level, create as undefined
                    return result;
                }

                if (!this.hiidToHipcConversion.ConvertHardwarePlatformProperties(genericModel, properties, ref convertedProperties, conditionalProperties))
                {
                    // No valid hardware platform found, create as undefined
                    return result;
                }

                var acousticalModel = this.documentRetrieval.RetrieveAcousticalModelDocument(internalInstrumentModel, releasePackageVersion);
                if (!this.hiidToHipcConversion.ConvertStyleProperties(properties, hiidInterface, ref convertedProperties, acousticalModel))
                {
                    // Different style not supported, create as undefined
                    return result;
                }

                // Optional properties are added last, based on the requested HIID version rather
                // than on the interface version chosen.
                this.hiidToHipcConversion.ConvertOptionalHiidProperties(convertedProperties, hiidConfiguration.HiidVersion);

                var hipcConfiguration = new HearingDeviceConfiguration().WithProperties(convertedProperties);
                // A configuration restricted by branding counts as not valid rather than as an
                // error.
                if (this.brandingRestrictions.IsBrandingRestrictedInstrument(hipcConfiguration))
                {
                    return result;
                }

                result.IsValidInstrumentConfiguration = true;
                // Acoustics validity is computed separately, so an instrument can be valid while
                // its acoustics are not.
                result.IsValidAcousticsConfiguration = this.DoGetIsAcousticsConfigurationValid(hipcConfiguration);
                result.DetectedConfiguration = hipcConfiguration;
                this.Logger?.LogInformation("Succesfully created branded instrument from HIID configuration");
                return result;
            }
        }

        /// <summary>
        /// When the generic model has checksums, both HIID checksum properties must exist as uint
        /// values and equal them; on success they are added to the converted properties under their
        /// HIPC names. A generic model without checksums passes and adds nothing.
        /// </summary>
        private bool ConvertDevelopmentModelChecksums(
            IReadOnlyDictionary<string, object> hiidProperties, 
            ref Dictionary<string, object> convertedProperties, 
            XElement genericModel)
        {
            var checksums = genericModel.Element(HipcXml.ChecksumsXName);
            if (checksums != null)
            {
                var checksum1 = uint.Parse(checksums.Element(HipcXml.ConfigurationPackageChecksumXName).Value);
                var checksum2 = uint.Parse(checksums.Element(HipcXml.ESPlatformChecksumXName).Value);

                if (!hiidProperties.TryGetValue("HIID.PlatformVersionInfo.ConfigurationPackageChecksum", out uint hiidCheck1) || checksum1 != hiidCheck1)
                {
                    this.Logger?.LogWarning(
                        $"The 'HIID.PlatformVersionInfo.ConfigurationPackageChecksum' value '{hiidCheck1}' is invalid. Expected value in release package is '{checksum1}'. " +
                        $"This is probably caused by preconditioning the instrument with an image from a different build of the release package.");
                    return false;
                }

                if (!hiidProperties.TryGetValue("HIID.PlatformVersionInfo.ESPlatformChecksum", out uint hiidCheck2) || checksum2 != hiidCheck2)
                {
                    this.Logger?.LogWarning(
                        $"The 'HIID.PlatformVersionInfo.ESPlatformChecksum' value '{hiidCheck2}' is invalid. Expected value in release package is '{checksum2}'. " +
                        $"This is probably caused by preconditioning the instrument with an image from a different build of the release package.");
                    return false;
                }

                convertedProperties.Add("ConfigurationPackageChecksum", checksum1);
                convertedProperties.Add("ESPlatformChecksum", checksum2);
            }
            return true;
        }

        /// <inheritdoc />
        public HearingDeviceConfiguration CreateBrandedInstrumentFromLegacyHipckey(
            LegacyHipckey loadedInstrument,
            LegacyAcoustics loadedAcoustics)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(CreateBrandedInstrumentFromLegacyHipckey)))
            {
                ValidateLegacyHipcKey(loadedInstrument);
                if (string.IsNullOrEmpty(loadedAcoustics?.Earpiece))
                {
                    throw new ArgumentException("Earpiece must have a value", nameof(loadedAcoustics));
                }

                // Exactly one of fitting level and speaker unit must be given: comparing the two
                // IsNullOrEmpty results rejects the case where both are empty and the case where
                // both are set.
                if (string.IsNullOrEmpty(loadedInstrument.FittingLevel) == string.IsNullOrEmpty(loadedAcoustics.SpeakerUnit))
                {
                    throw new ArgumentException("Either FittingLevel or SpeakerUnit must have a value - but not both of them");
                }

                var instrument = DoCreateBrandedInstrumentFromLegacyHipckey(loadedInstrument, loadedAcoustics);
                var earpiece = loadedAcoustics.Earpiece;
                // Missing parts get defaults: the vent is resolved from the catalogue, hook and
                // tube become none, and the attachment method is none in every case. A vent that
                // cannot be resolved becomes an empty string, which DoApplyAcousticsToInstrument
                // rejects with ArgumentNullException.
                var vent = string.IsNullOrEmpty(loadedAcoustics.Vent) ? ResolveDefaultVentForLegacyInstrument(instrument, loadedAcoustics.Earpiece) : loadedAcoustics.Vent;
                var hook = string.IsNullOrEmpty(loadedAcoustics.Hook) ? HipcModelConstants.NoneHook : loadedAcoustics.Hook;
                var tubing = string.IsNullOrEmpty(loadedAcoustics.Tubing) ? HipcModelConstants.NoneTube : loadedAcoustics.Tubing;
                var attachmentMethod =  HipcModelConstants.NoneAttachmentMethod;

                // Applying the acoustics also runs ValidateAcoustics on the final instrument.
                var newInstrument = DoApplyAcousticsToInstrument(instrument, earpiece, hook, vent, tubing, attachmentMethod);

                return newInstrument;
            }
        }

        /// <summary>
        /// Returns a vent only when exactly one is available. For example, an earpiece without vent
        /// relations yields the none vent, while two allowed vents, or none allowed, yield an empty
        /// string.
        /// </summary>
        private string ResolveDefaultVentForLegacyInstrument(HearingDeviceConfiguration instrument, string earpiece)
        {
            var acoustics = this.documentRetrieval.RetrieveAcousticalModelDocument(
                instrument.InternalInstrumentModel(),
                instrument.ReleasePackageVersion());
            var availableVents = this.RetrieveVentsFromAcousticalModel(acoustics, earpiece, instrument.InternalInstrumentModel());
            if (availableVents.Length != 1)
            {
                return string.Empty;
            }

            return availableVents.Single();
        }

        /// <inheritdoc/>
        public HearingDeviceConfiguration CreateBrandedInstrumentFromLegacyHipckeyWithoutAcoustics(LegacyHipckey loadedInstrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(CreateBrandedInstrumentFromLegacyHipckeyWithoutAcoustics)))
            {
                ValidateLegacyHipcKey(loadedInstrument);
                // With null acoustics, the fitting level comes from the key or, if the key has
                // none, from the single matched platform.
                return DoCreateBrandedInstrumentFromLegacyHipckey(loadedInstrument, null);
            }
        }

        /// <summary>
        /// Translates a legacy key into HIPC properties (style, battery size, mapped capabilities,
        /// defaults for variations no longer present, fitting level) and then creates the
        /// instrument with DoCreateInstrument.
        /// </summary>
        private HearingDeviceConfiguration DoCreateBrandedInstrumentFromLegacyHipckey(
            LegacyHipckey loadedInstrument,
            LegacyAcoustics loadedAcoustics)
        {
            var properties = new Dictionary<string, object>();

            // For example, ProductModel 'HIPC.ProductModel.X' becomes
            // 'HIPC.InternalInstrumentModel.X'; validation guarantees exactly three dot-separated
            // parts.
            var productModel = $"HIPC.InternalInstrumentModel.{loadedInstrument.ProductModel.Split('.').Last()}";

            // Without a release package version, which validation allows only when a product model
            // version is given, the fixed version 1.10.97 is used. Otherwise the legacy value must
            // appear in the translation table; an unknown value yields the default tuple, whose
            // null version triggers the exception below.
            var releasePackageVersion = loadedInstrument.ReleasePackageVersion == null ? 
                new Version(1, 10, 97) : 
                LegacyMappings.ReleasePackageVersionTranslation
                    .FirstOrDefault(mapping => mapping.legacy.Equals(loadedInstrument.ReleasePackageVersion)).version;

            if (releasePackageVersion == null)
            {
                throw new ArgumentException($"The release package version ({loadedInstrument.ReleasePackageVersion}) is not in the list of supported legacy release package versions", nameof(loadedInstrument));
            }

            // Check that model exist
            ValidateModelVersion(productModel, releasePackageVersion);

            // Telecoil only feeds the style conversion here; the capabilities themselves are
            // mapped separately below.
            var hasTelecoil = loadedInstrument.HardwareCapabilities?.Contains("HIPC.HardwareCapability.Telecoil") == true;
            if (TryConvertLegacyStyle(
                loadedInstrument.Style, 
                hasTelecoil ? "HIPC.Telecoil.Yes" : "HIPC.Telecoil.No",
                out var newStyle))
            {
                properties.Add(newStyle.CreateStringKeyValue());
            }
            else
            {
                throw new ArgumentException("The instrument contains an unrecognized style", nameof(loadedInstrument));
            }

            properties.Add(loadedInstrument.BatterySize.CreateStringKeyValue());

            if (loadedInstrument.HardwareCapabilities != null)
            {
                foreach (var capability in loadedInstrument.HardwareCapabilities)
                {
                    // SingleOrDefault gives the default tuple for an unknown capability, and its
                    // null variant leads to the exception. Two mapping entries for the same
                    // capability throw InvalidOperationException.
                    var mappedCapability = LegacyMappings.HardwareCapabilitiesToHipcVariants.SingleOrDefault(x => x.legacyCapability == capability).hipcVariant;
                    if (string.IsNullOrEmpty(mappedCapability))
                    {
                        throw new ArgumentException($"The hardware capability '{capability}' is not allowed", nameof(loadedInstrument));
                    }

                    properties.Add(mappedCapability.CreateStringKeyValue());
                }
            }
            
            // Add default variant for variation removed in later versions of the portfolio file
            foreach (var legacyDefault in LegacyMappings.HipcVariationDefaults.Where(v => !properties.Any(p => p.Key == v.hipcVariation)))
            {
                // A default is added only when no property key equals that variation name.
                properties.Add(legacyDefault.defaultVariant.CreateStringKeyValue());
            }
            
            // Sort out fitting level
            if (!string.IsNullOrEmpty(loadedInstrument.FittingLevel))
            {
                properties.Add(loadedInstrument.FittingLevel.CreateStringKeyValue());
            }
            else if (loadedAcoustics != null) // Validated above that only one of the properties has a value
            {
                properties.Add(loadedAcoustics.SpeakerUnit.CreateStringKeyValue());
            }
            else
            {
                // With neither a fitting level nor acoustics, the fitting level is inferred: the
                // properties gathered so far must match exactly one platform, and that platform's
                // first fitting-level variant is taken.
                var platformVariationMapping = this.hardwarePlatformResolver.ResolveMatchingHardwarePlatformVariationMappings(
                    productModel,
                    releasePackageVersion,
                    properties).ToArray();
                this.hardwarePlatformResolver.AssertOnlyOneHardwarePlatformMatch(platformVariationMapping);

                // This should find a single hardware platform with the same name as this particular fitting level.
                var fittingLevel = platformVariationMapping.Single()
                    .Value.Single(mapping => mapping.Variation == "HIPC.FittingLevel").HardwarePlatformVariants.First();
                properties.Add(fittingLevel.CreateStringKeyValue());
            }
            
            // A fitting level is now present, so allowUndefinedFittingLevel is false.
            var instrument = DoCreateInstrument(productModel, releasePackageVersion, properties, false);
            ValidateAcoustics(instrument);
            ValidateBrandingRestrictions(instrument);

            return instrument;
        }

        /// <summary>
        /// A mapping entry matches on the legacy style and either has no telecoil requirement or
        /// requires the given value. For example, (L, null, S1) matches any telecoil value, while
        /// (L, Yes, S2) matches only Yes. SingleOrDefault throws when several entries match, and no
        /// match yields the default tuple and false.
        /// </summary>
        private bool TryConvertLegacyStyle(string legacyStyle, string telecoilValue, out string result)
        {
            result = LegacyMappings.LegacyStyleToStyle.SingleOrDefault(
                x => x.legacyStyle == legacyStyle &&
                     (x.requiredTelecoil == null || x.requiredTelecoil == telecoilValue)).style;

            return !string.IsNullOrEmpty(result);
        }

        /// <summary>
        /// Requires product model, style and battery size; a product model that starts with
        /// 'HIPC.ProductModel.' and has exactly three dot-separated parts; and exactly one of
        /// ProductModelVersion and ReleasePackageVersion. For example, 'HIPC.ProductModel.X.Y'
        /// fails because it has four parts.
        /// </summary>
        private static void ValidateLegacyHipcKey(LegacyHipckey loadedInstrument)
        {
            if (loadedInstrument == null)
            {
                throw new ArgumentNullException(nameof(loadedInstrument));
            }

            if (string.IsNullOrEmpty(loadedInstrument.ProductModel) ||
                string.IsNullOrEmpty(loadedInstrument.Style) ||
                string.IsNullOrEmpty(loadedInstrument.BatterySize))
            {
                throw new ArgumentException("Only ProductModelVersion, ReleasePackageVersion and FittingLevel can be omitted", nameof(loadedInstrument));
            }

            if (!loadedInstrument.ProductModel.StartsWith("HIPC.ProductModel.", StringComparison.Ordinal) ||
                loadedInstrument.ProductModel.Split('.').Length != 3)
            {
                throw new ArgumentException("Invalid ProductModel, the value must be of the form 'HIPC.ProductModel.*'", nameof(loadedInstrument));
            }

            if (loadedInstrument.ProductModelVersion == null && loadedInstrument.ReleasePackageVersion == null)
            {
                throw new ArgumentException("Either ProductModelVersion or ReleasePackageVersion must have a value", nameof(loadedInstrument));
            }

            if (loadedInstrument.ProductModelVersion != null && loadedInstrument.ReleasePackageVersion != null)
            {
                throw new ArgumentException("Only one of the version properties is allowed to have a value. " +
                    "ProductModelVersion for HipcKeys from 16.1 and ReleasePackageVersion for HipcKeys from 16.2 or 17.1", nameof(loadedInstrument));
            }
        }

        /// <inheritdoc />
        public HearingDeviceConfiguration CreateBrandedInstrumentFromLegacyHipcConfiguration(IReadOnlyDictionary<string, object> loadedInstrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(CreateBrandedInstrumentFromLegacyHipcConfiguration)))
            {
                if (loadedInstrument == null)
                {
                    throw new ArgumentNullException(nameof(loadedInstrument));
                }

                if (!loadedInstrument.TryGetValue<string>(HipcConfigurationManager.InternalInstrumentModelProperty, out var productModel))
                {
                    throw new ArgumentException("The instrument must have an InternalInstrumentModel", nameof(loadedInstrument));
                }

                if (!loadedInstrument.TryGetValue<Version>(HipcModelConstants.ReleasePackageVersion, out var releasePackageVersion))
                {
                    throw new ArgumentException("The instrument must have a ReleasePackageVersion", nameof(loadedInstrument));
                }

                if (!loadedInstrument.TryGetValue<string>(HipcModelConstants.StyleValueProperty, out var oldStyle))
                {
                    throw new ArgumentException("The instrument must have a Style", nameof(loadedInstrument));
                }

                // Telecoil is optional. When the lookup leaves it null, only mapping entries
                // without a telecoil requirement can match.
                loadedInstrument.TryGetValue<string>(HipcModelConstants.TelecoilValueProperty, out var oldTelecoilValue);
                if (!TryConvertLegacyStyle(oldStyle, oldTelecoilValue, out var newStyle))
                {
                    throw new ArgumentException("The instrument contains an unrecognized style", nameof(loadedInstrument));
                }

                // The input is copied so that replacing the style does not touch the caller's
                // dictionary; all other legacy properties go to DoCreateInstrument as input.
                var newProperties = loadedInstrument.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                newProperties[HipcModelConstants.StyleValueProperty] = newStyle;
                
                var instrument = DoCreateInstrument(productModel, releasePackageVersion, newProperties, false);
                ValidateAcoustics(instrument);
                ValidateBrandingRestrictions(instrument);

                return instrument;
            }
        }
        
        /// <inheritdoc/>
        public HiidConfiguration ConvertHearingDeviceConfigurationToHiid(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(ConvertHearingDeviceConfigurationToHiid) + "(instrument)"))
            {
                // Without an explicit version, the highest HIID interface version known to
                // document retrieval is used.
                var latestHiidInterfaceVersion = documentRetrieval.RetrieveHiidInterfaceVersions.Max();
                return this.hipcToHiidConversion.ConvertHipcConfigurationToHiid(instrument, latestHiidInterfaceVersion);
            }
        }

        /// <inheritdoc/>
        public HiidConfiguration ConvertHearingDeviceConfigurationToHiid(HearingDeviceConfiguration instrument, Version hiidVersion)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(ConvertHearingDeviceConfigurationToHiid) + "(instrument, hiidVersion)"))
            {
                return this.hipcToHiidConversion.ConvertHipcConfigurationToHiid(instrument, hiidVersion);
            }
        }

        /// <inheritdoc/>
        public bool TryConvertHipcEntityToHiidProperty(string hipcEntity, out KeyValuePair<string, object> hiidProperty)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(TryConvertHipcEntityToHiidProperty) + "(hipcEntity)"))
            {
                // Every TryConvertHipcEntityToHiidProperty overload validates the entity format
                // and then delegates. Overloads without a version target the highest interface
                // version, and those without a path pass null.
                ValidateHipcArgument(hipcEntity, nameof(hipcEntity), HipcConfigurationManager.HipcEntityNameFormat);

                return this.hipcToHiidConversion.TryConvertHipcEntityToHiidProperty(
                    hipcEntity,
                    null,
                    this.documentRetrieval.RetrieveHiidInterfaceVersions.Max(),
                    out hiidProperty);
            }
        }

        /// <inheritdoc/>
        public bool TryConvertHipcEntityToHiidProperty(string hipcEntity, string targetHiidPropertyPath, out KeyValuePair<string, object> hiidProperty)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(TryConvertHipcEntityToHiidProperty) + "(hipcEntity, targetHiidPropertyPath)"))
            {
                ValidateHipcArgument(hipcEntity, nameof(hipcEntity), HipcConfigurationManager.HipcEntityNameFormat);

                return this.hipcToHiidConversion.TryConvertHipcEntityToHiidProperty(
                    hipcEntity,
                    targetHiidPropertyPath,
                    this.documentRetrieval.RetrieveHiidInterfaceVersions.Max(),
                    out hiidProperty);
            }
        }

        /// <inheritdoc/>
        public bool TryConvertHipcEntityToHiidProperty(string hipcEntity, Version hiidVersion, out KeyValuePair<string, object> hiidProperty)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(TryConvertHipcEntityToHiidProperty) + "(hipcEntity, hiidVersion)"))
            {
                ValidateHipcArgument(hipcEntity, nameof(hipcEntity), HipcConfigurationManager.HipcEntityNameFormat);

                return this.hipcToHiidConversion.TryConvertHipcEntityToHiidProperty(
                    hipcEntity,
                    null,
                    hiidVersion,
                    out hiidProperty);
            }
        }

        /// <inheritdoc/>
        public bool TryConvertHipcEntityToHiidProperty(string hipcEntity, string targetHiidPropertyPath, Version hiidVersion, out KeyValuePair<string, object> hiidProperty)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(TryConvertHipcEntityToHiidProperty) + "(hipcEntity, targetHiidPropertyPath, hiidVersion)"))
            {
                ValidateHipcArgument(hipcEntity, nameof(hipcEntity), HipcConfigurationManager.HipcEntityNameFormat);

                return this.hipcToHiidConversion.TryConvertHipcEntityToHiidProperty(hipcEntity, targetHiidPropertyPath, hiidVersion, out hiidProperty);
            }
        }

        /// <inheritdoc/>
        public string ConvertHiidPropertyToHipcEntity(string hiidPropertyName, object hiidPropertyValue)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(ConvertHiidPropertyToHipcEntity) + "(hiidProperty)"))
            {
                // Uses the interface of the highest known HIID version, like the other overloads
                // that take no version.
                var hiidInterface = documentRetrieval.RetrieveHiidInterface(documentRetrieval.RetrieveHiidInterfaceVersions.Max());
                return this.hiidToHipcConversion.ConvertHiidPropertyToHipcEntity(hiidPropertyName, hiidPropertyValue, hiidInterface);
            }
        }

        /// <inheritdoc/>
        public string ConvertHiidPropertyToHipcEntity(string hiidPropertyName, object hiidPropertyValue, Version hiidVersion)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(ConvertHiidPropertyToHipcEntity) + "(hiidProperty, hiidVersion)"))
            {
                var hiidInterface = this.documentRetrieval.RetrieveHiidInterface(hiidVersion);
                return this.hiidToHipcConversion.ConvertHiidPropertyToHipcEntity(hiidPropertyName, hiidPropertyValue, hiidInterface);
            }
        }

        /// <summary>
        /// Makes only shallow checks: the instrument is non-null and has a model id and a release
        /// version. It does not check that the pair exists in the portfolio.
        /// </summary>
        private void ValidateInstrument(HearingDeviceConfiguration instrument)
        {
            if (instrument == null)
            {
                var ex = new ArgumentNullException(nameof(instrument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (string.IsNullOrEmpty(instrument.InternalInstrumentModel()))
            {
                var ex = new ArgumentException($"Invalid '{nameof(instrument)}': The 'InternalInstrumentModel' on the provided instrument is null");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (instrument.ReleasePackageVersion() == null)
            {
                var ex = new ArgumentException($"Invalid '{nameof(instrument)}': The 'ReleasePackageVersion' on the provided instrument is null");
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
        }

        /// <inheritdoc/>
        public T GetHipcPropertyValue<T>(HearingDeviceConfiguration instrument, string hipcEntity, string propertyName)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetHipcPropertyValue)))
            {
                // A false result from the shared lookup becomes an ArgumentException here, while
                // conversion failures surface as InvalidOperationException in both the Get and Try
                // variants.
                if (this.DoGetHipcPropertyValue<T>(instrument, hipcEntity, propertyName, out T result))
                {
                    return result;
                }

                throw new ArgumentException($"The property {propertyName} was not found or it's value is null or empty for the hipc entity '{hipcEntity}'");
            }
        }

        /// <inheritdoc/>
        public bool TryGetHipcPropertyValue<T>(HearingDeviceConfiguration instrument, string hipcEntity, string propertyName, out T result)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(TryGetHipcPropertyValue) + "(instrument, hipcEntity, propertyName, out result)"))
            {
                return this.DoGetHipcPropertyValue(instrument, hipcEntity, propertyName, out result);
            }
        }

        /// <summary>
        /// Reads one attribute from the instrument's properties document: the element whose Id
        /// equals hipcEntity, and on it the attribute named by the property part of propertyName.
        /// Both arguments must have the three-part HIPC form and the same entity-type part. An
        /// empty or missing value returns false, and a value that fails to convert throws
        /// InvalidOperationException.
        /// </summary>
        private bool DoGetHipcPropertyValue<T>(HearingDeviceConfiguration instrument, string hipcEntity, string propertyName, out T result)
        {
            // Assigned first so that every false return leaves default(T) in result.
            result = default;
            this.ValidateInstrument(instrument);
            this.ValidateHipcArgument(hipcEntity, "hipcEntity", HipcConfigurationManager.HipcEntityNameFormat);

            string[] hipcEntityParts = hipcEntity.Parts();
            string entityTypeIdFromHipcEntity = hipcEntityParts[(int)HipcEntityParts.EntityTypeId];

            this.ValidateHipcArgument(propertyName, "propertyName", HipcConfigurationManager.HipcPropertyNameFormat);

            string[] propertyNameParts = propertyName.Parts();
            string entityTypeIdFromPropertyName = propertyNameParts[(int)HipcEntityParts.EntityTypeId];
            string propertyFromPropertyName = propertyNameParts[(int)HipcEntityParts.EntityId];

            if (entityTypeIdFromPropertyName != entityTypeIdFromHipcEntity)
            {
                var ex = new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture,
                    "The HIPC entity types referenced by hipcEntity and propertyName should be identical. Actual entity type referenced by hipcEntity: 'HIPC.{0}'. Actual entity type referenced by propertyName: 'HIPC.{1}'.",
                    entityTypeIdFromHipcEntity,
                    entityTypeIdFromPropertyName));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            // SingleOrDefault throws when two elements share the Id. The attribute holds only the
            // value part, without the property name.
            string stringValue = this.documentRetrieval.RetrievePropertiesDocument(instrument)
                .Element("Properties")
                .Elements()
                .SingleOrDefault(e => e.Attribute("Id").Value == hipcEntity)?.Attribute(XName.Get(propertyFromPropertyName))
                ?.Value;

            if (string.IsNullOrEmpty(stringValue))
            {
                return false;
            }

            // If T is string, the full property name is reconstructed,
            // as the XML value does not include the property name.
            if (typeof(T) == typeof(string))
            {
                // For example, propertyName 'HIPC.T.P' with stored value 'V' returns 'HIPC.T.P.V'
                // when T is string; other types convert the raw stored value.
                stringValue = string.Join(".", propertyName, stringValue);
            }

            try
            {
                // The invariant culture keeps parsing independent of machine settings. For
                // example, '12' converts to int 12, while 'abc' throws FormatException, which is
                // wrapped below.
                result = (T)Convert.ChangeType(stringValue, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex)
            {
                // Only cast, format and overflow errors are wrapped; any other exception is
                // rethrown unchanged with its original stack trace.
                if (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    var invalidOperationException = new InvalidOperationException($"Failed to convert the property value '{stringValue}' to the indicated type: '{typeof(T)}'.", ex);
                    this.Logger?.LogError(invalidOperationException.GetDetailedException(), Array.Empty<object>());
                    throw invalidOperationException;
                }

                throw;
            }
        }

        /// <inheritdoc/>
        public bool TryGetHipcPropertyValue<T>(HearingDeviceConfiguration instrument, string[] hipcEntities, string propertyName, out T result)
        {
            using (loggerFactory?.CreatePerformanceSensor(
                nameof(HipcModelService),
                nameof(TryGetHipcPropertyValue) + "(instrument, hipcEntities, propertyName, out result)"))
            {
                // Looks in RelationalProperties for the single Relation whose attributes match the
                // entities exactly, then reads the child element named propertyName. Unlike the
                // single-entity overload, no property-name prefix is added to string results.
                result = default;
                this.ValidateInstrument(instrument);
                foreach (var hipcEntity in hipcEntities)
                {
                    this.ValidateHipcArgument(hipcEntity, "hipcEntity", HipcConfigurationManager.HipcEntityNameFormat);
                }

                // A missing RelationalProperties section or relation gives false, and two matching
                // relations throw.
                string stringValue = this.documentRetrieval.RetrievePropertiesDocument(instrument)
                    .Element("RelationalProperties")?.Elements("Relation")
                    .SingleOrDefault(relation => CompareRelationalDependencies(relation, hipcEntities))?
                    .Element(propertyName)?.Value;

                if (string.IsNullOrEmpty(stringValue))
                {
                    return false;
                }

                try
                {
                    result = (T)Convert.ChangeType(stringValue, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception ex)
                {
                    if (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                    {
                        var invalidOperationException = new InvalidOperationException($"Failed to convert the property value '{stringValue}' to the indicated type: '{typeof(T)}'.", ex);
                        this.Logger?.LogError(invalidOperationException.GetDetailedException(), Array.Empty<object>());
                        throw invalidOperationException;
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Requires a non-empty value that Parts splits into exactly three non-empty parts, with
        /// 'HIPC' as the prefix part. Each failure is logged before it is thrown.
        /// </summary>
        internal void ValidateHipcArgument(string hipcArgument, string argumentName, string expectedFormat)
        {
            if (string.IsNullOrEmpty(hipcArgument))
            {
                var ex = new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The provided {0} cannot be null or empty. The format of the provided {0} should be '{1}'.", argumentName, expectedFormat));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            var hipcEntityParts = hipcArgument.Parts();

            if (hipcEntityParts.Length != 3 || hipcEntityParts.Any(string.IsNullOrEmpty))
            {
                var ex = new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0}: '{1}'. The format of the provided {0} should be '{2}'.", argumentName, hipcArgument, expectedFormat));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }

            if (hipcEntityParts[(int)HipcEntityParts.Prefix] != "HIPC")
            {
                var ex = new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid {0}: '{1}'. Only 'HIPC' is allowed as prefix of the provided {0}.", argumentName, hipcArgument));
                this.Logger?.LogError(ex.GetDetailedException(), Array.Empty<object>());
                throw ex;
            }
        }

        /// <summary>
        /// A relation matches when it has exactly as many attributes as there are entities and, for
        /// each entity, the attribute named by Parts(1) of that entity holds the full entity
        /// string. The count check stops a relation with extra attributes from matching a subset of
        /// them.
        /// </summary>
        private static bool CompareRelationalDependencies(XElement relationalDependency, string[] hipcEntities)
        {
            if (relationalDependency.Attributes().Count() != hipcEntities.Length)
            {
                return false;
            }

            return hipcEntities.All(hipcEntity => relationalDependency.Attribute(hipcEntity.Parts(1))?.Value == hipcEntity);
        }

        /// <inheritdoc/>
        public HipcVersionInformation GetVersionInformation(HearingDeviceConfiguration instrument)
        {
            // Returns null when the model or a matching release package is missing, or when the
            // generic model or hardware platform cannot be resolved. Otherwise both version
            // attributes are parsed as int with the invariant culture, and the optional generation
            // element is parsed as a Version.
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetVersionInformation) + "(instrument)"))
            {
                ValidateInstrument(instrument);

                // The model is looked up by id alone, so SingleOrDefault throws if the same model
                // id appears under two generic models.
                var instrumentModelNode = documentRetrieval.RetrieveFullPortfolioDocument()
                    .Elements(HipcXml.GenericModelXName)
                    .Elements(HipcXml.InternalInstrumentModelXName)
                    .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == instrument.InternalInstrumentModel());

                var releasePackage = instrumentModelNode?.Elements(HipcXml.ReleasePackageXName)
                    .SingleOrDefault(rp => instrument.ReleasePackageVersion().MajorMinorEquals(new Version(rp.Attribute(HipcXml.ReleasePackageVersionXName).Value)));

                if (instrumentModelNode == null || releasePackage == null)
                {
                    return null;
                }

                // The generic model comes from the instrument's own property, not from the
                // portfolio node found above.
                var genericModel = documentRetrieval.RetrieveGenericModelDocument(instrument.GenericModel(), instrument.ReleasePackageVersion());
                if (genericModel != null)
                {
                    var hardwarePlatform = this.hardwarePlatformResolver.ResolveHardwarePlatformSection(instrument);

                    if (hardwarePlatform != null)
                    {
                        var generation = genericModel.Element(HipcXml.ConfigurationMetadataXName).Element(HipcXml.GenerationXName)?.Value;
                        return new HipcVersionInformation
                        {
                            GenericModelVersion = int.Parse(genericModel.Attribute(HipcXml.VersionXName).Value, CultureInfo.InvariantCulture),
                            HardwarePlatformConfigurationVersion = int.Parse(hardwarePlatform.Attribute(HipcXml.VersionXName).Value, CultureInfo.InvariantCulture),
                            Generation = string.IsNullOrEmpty(generation) ? null : new Version(generation)
                        };
                    }
                }

                return null;
            }
        }

        /// <inheritdoc/>
        public HipcVersionInformation GetVersionInformation(VersionedModel model, string hardwarePlatformId)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetVersionInformation) + "(model,hardwarePlatform)"))
            {
                var instrumentModelNode = documentRetrieval.RetrieveFullPortfolioDocument()
                    .Elements(HipcXml.GenericModelXName)
                    .Elements(HipcXml.InternalInstrumentModelXName)
                    .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == model.InternalInstrumentModel);

                var releasePackage = instrumentModelNode?.Elements(HipcXml.ReleasePackageXName)
                    .SingleOrDefault(rp => model.ReleasePackageVersion.MajorMinorEquals(new Version(rp.Attribute(HipcXml.ReleasePackageVersionXName).Value)));

                if (instrumentModelNode == null || releasePackage == null)
                {
                    return null;
                }

                // Here the generic model id is looked up in the portfolio instead of being read
                // from an instrument.
                var genericModelId = this.GetGenericModelId(model);
                var genericModel = this.documentRetrieval.RetrieveGenericModelDocument(genericModelId, model.ReleasePackageVersion);
                if (genericModel != null)
                {
                    // The platform version is -1 when no platform id is given or the generic model
                    // has no platform with that id; the generic model version and generation are
                    // still reported.
                    var hardwarePlatformVersion = string.IsNullOrEmpty(hardwarePlatformId)
                        ? null
                        : genericModel.Element(HipcXml.HardwarePlatformsXName).Elements(HipcXml.HardwarePlatformXName)
                            .SingleOrDefault(hwp => hwp.Attribute(HipcXml.IdXName).Value == hardwarePlatformId)?.Attribute(HipcXml.VersionXName).Value;
                    var generation = genericModel.Element(HipcXml.ConfigurationMetadataXName).Element(HipcXml.GenerationXName)?.Value;

                    return new HipcVersionInformation
                    {
                        GenericModelVersion = int.Parse(genericModel.Attribute(HipcXml.VersionXName).Value, CultureInfo.InvariantCulture),
                        HardwarePlatformConfigurationVersion = string.IsNullOrEmpty(hardwarePlatformVersion) ? -1 : int.Parse(hardwarePlatformVersion, CultureInfo.InvariantCulture),
                        Generation = string.IsNullOrEmpty(generation) ? null : new Version(generation)
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Picks the highest known interface version with the same major and a minor not above the
        /// requested one. Max over an empty sequence of Version returns null, which the check below
        /// handles. For example, a request for 3.4 with known versions 2.9, 3.1, 3.3 and 3.5 picks
        /// 3.3.
        /// </summary>
        private XElement GetCompatibleHiidInterface(Version version)
        {
            if (version == null)
            {
                this.Logger?.LogWarning("Version is null.");
                return null;
            }

            var compatibleVersion = this.documentRetrieval.RetrieveHiidInterfaceVersions
                .Where(x => x.Major == version.Major && x.Minor <= version.Minor).Max();

            if (compatibleVersion == null)
            {
                return null;
            }

            return this.documentRetrieval.RetrieveHiidInterface(compatibleVersion);
        }

        /// <summary>
        /// True only when style, audiological style and style category are all set, the category
        /// equals the acoustical model's category for that audiological style, and the style
        /// relations document links the style to that audiological style.
        /// </summary>
        private bool ValidateStyleProperties(HearingDeviceConfiguration instrument)
        {
            var internalInstrumentModel = instrument.InternalInstrumentModel();
            var releasePackageVersion = instrument.ReleasePackageVersion();
            var style = instrument.Style();
            var audiologicalStyle = instrument.AudiologicalStyle();
            var styleCategory = instrument.StyleCategory();
            
            if (string.IsNullOrEmpty(style) || 
                string.IsNullOrEmpty(audiologicalStyle) || 
                string.IsNullOrEmpty(styleCategory))
            {
                return false;
            }


            var audiologicalStyleCategory = 
                this.documentRetrieval
                    .RetrieveAcousticalModelDocument(internalInstrumentModel, releasePackageVersion)
                    .Element(HipcXml.StyleRelationsXName)
                    .Elements(HipcXml.AudiologicalStyleXName)
                    .SingleOrDefault(ast => ast.Attribute(HipcXml.IdXName).Value == audiologicalStyle);

            if (audiologicalStyleCategory == null || 
                audiologicalStyleCategory.Attribute(HipcXml.StyleCategoryXName).Value != styleCategory)
            {
                return false;
            }

            return this.documentRetrieval.RetrieveStyleRelationsDocument()
                .Elements(HipcXml.StyleXName)
                .Any(s => s.Attribute(HipcXml.IdXName).Value == style && 
                          s.Element(HipcXml.AudiologicalStyleXName)
                              .Attribute(HipcXml.IdXName).Value == audiologicalStyle);
        }

        /// <inheritdoc />
        public bool IsInstrumentSupportedByPlatformConfiguration(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(IsInstrumentSupportedByPlatformConfiguration)))
            {
                // Unlike GetVersionInformation, this requires the model to sit under the
                // instrument's own generic model, with a release package matching by
                // MajorMinorEquals.
                var genericModel = documentRetrieval.RetrieveFullPortfolioDocument()
                    .Elements(HipcXml.GenericModelXName)
                    .SingleOrDefault(gm => gm.Attribute(HipcXml.IdXName).Value == instrument.GenericModel());

                var instrumentModelNode = genericModel?.Elements(HipcXml.InternalInstrumentModelXName)
                    .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == instrument.InternalInstrumentModel() &&
                                    x.Elements(HipcXml.ReleasePackageXName).Any(rp => instrument.ReleasePackageVersion().MajorMinorEquals(new Version(rp.Attribute(HipcXml.ReleasePackageVersionXName).Value))));

                if (instrumentModelNode == null)
                {
                    return false;
                }

                if (!ValidateStyleProperties(instrument))
                {
                    return false;
                }

                var platformVariationMapping = this.hardwarePlatformResolver.ResolveMatchingHardwarePlatformVariationMappings(
                    instrument.InternalInstrumentModel(),
                    instrument.ReleasePackageVersion(),
                    instrument.Properties).ToArray();

                // Counting the matches, instead of calling AssertOnlyOneHardwarePlatformMatch,
                // turns zero or several matching platforms into false rather than an exception.
                return platformVariationMapping.Count() == 1;
            }
        }

        /// <inheritdoc />
        public bool IsModelSupportedByPlatformConfiguration(uint iimc, Version releasePackageVersion)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(IsModelSupportedByPlatformConfiguration)))
            {
                // Matches models by numeric Uid and by a release package per MajorMinorEquals.
                // uint.Parse runs on every model node visited, so a non-numeric Uid throws
                // FormatException, and SingleOrDefault throws if two nodes match.
                var instrumentModel = documentRetrieval.RetrieveFullPortfolioDocument()
                    .Elements(HipcXml.GenericModelXName)
                    .Elements(HipcXml.InternalInstrumentModelXName)
                    .SingleOrDefault(x => uint.Parse(x.Attribute(HipcXml.UidXName).Value) == iimc &&
                                          x.Elements(HipcXml.ReleasePackageXName).Any(rp => releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute(HipcXml.ReleasePackageVersionXName).Value))));
                return instrumentModel != null;
            }
        }

        /// <inheritdoc/>
        public ActivationResult TryActivateInstruments(string activationCode)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(TryActivateInstruments)))
            {
                // A missing portfolio service throws NotSupportedException through the ?? throw
                // expression. The activation code is checked against all HI/BAHS models.
                var entitlementActivationResult =
                    this.PortfolioService?.TryActivateInstruments(activationCode, HiAndBahsDevices.ToVersionedModelsInternal()) ?? 
                    throw new NotSupportedException($"{nameof(PortfolioService)} has to be provided to activate an instrument");

                // Regeneration follows any change so that later portfolio queries reflect the
                // activation.
                if (entitlementActivationResult.PortfolioModified)
                {
                    RegeneratePortfolio();
                }

                // ActivationKind is converted by numeric value, so both Kind enumerations must
                // keep matching values.
                return new ActivationResult
                {
                    ActivationKind = (ActivationResult.Kind)entitlementActivationResult.ActivationKind,
                    PortfolioModified = entitlementActivationResult.PortfolioModified,
                    PortfolioSaved = entitlementActivationResult.PortfolioSaved,
                    ValidCode = entitlementActivationResult.ValidCode
                };
            }
        }

        /// <inheritdoc/>
        public ActivationState GetActivationState(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(GetActivationState)))
            {
                this.ValidateInstrument(instrument);

                // Without a portfolio service the state is Unknown rather than an exception. The
                // cast also relies on the two enumerations having matching numeric values.
                var activationState = this.PortfolioService?.GetActivationState(instrument.Properties);

                return activationState.HasValue ? (ActivationState)activationState : ActivationState.Unknown;
            }
        }

        /// <inheritdoc/>
        public bool TryDelayedActivate(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(TryDelayedActivate)))
            {
                this.ValidateInstrument(instrument);

                // Unlike GetActivationState, a missing service throws here, because delayed
                // activation changes the portfolio.
                var delayedActivatePortfolioModified = 
                    (this.PortfolioService 
                     ?? throw new NotSupportedException($"{nameof(PortfolioService)} has to be provided to delay activate an instrument"))
                    .TryDelayedActivate(instrument.Properties);
                
                if (delayedActivatePortfolioModified)
                {
                    RegeneratePortfolio();
                }

                return delayedActivatePortfolioModified;
            }
        }

        /// <inheritdoc/>
        public EpdsConfiguration ConvertHearingDeviceConfigurationToEpds(HearingDeviceConfiguration instrument)
        {
            using (loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), nameof(ConvertHearingDeviceConfigurationToEpds) + "(instrument)"))
            {
                // Translates an instrument into a map of uid pairs: fixed keys from EpdsUids for
                // generic model, model, brand, platform and style, followed by acoustic parts and
                // platform variations keyed by their own uids. Returns null when the model or the
                // generic model cannot be found.
                ValidateInstrument(instrument);

                var instrumentModel = this.documentRetrieval.RetrieveFullPortfolioDocument()
                    .Elements(HipcXml.GenericModelXName)
                    .Elements(HipcXml.InternalInstrumentModelXName)
                    .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == instrument.InternalInstrumentModel());
                if (instrumentModel == null)
                {
                    return null;
                }

                var genericModel = this.documentRetrieval.RetrieveGenericModelDocument(instrument.GenericModel(), instrument.ReleasePackageVersion());
                if (genericModel == null)
                {
                    return null;
                }

                var hardwarePlatform = this.hardwarePlatformResolver.ResolveHardwarePlatformSection(instrument);

                // The style uid is resolved from the audiological style and the platform.
                // Dictionary.Add throws ArgumentException on a repeated key, so a later acoustic
                // or variation uid equal to one of these fixed keys fails the call.
                var epdsUids = new Dictionary<uint, uint>
                {
                    { HipcModelConstants.EpdsUids["HIPC.GenericModel"], uint.Parse(genericModel.Attribute(HipcXml.UidXName).Value) },
                    { HipcModelConstants.EpdsUids["HIPC.InternalInstrumentModel"], uint.Parse(instrumentModel.Attribute(HipcXml.UidXName).Value) },
                    { HipcModelConstants.EpdsUids["HIPC.InternalInstrumentBrand"], uint.Parse(instrumentModel.Element(HipcXml.InternalInstrumentBrandXName).Attribute(HipcXml.UidXName).Value) },
                    { HipcModelConstants.EpdsUids["HIPC.HardwarePlatform"], uint.Parse(hardwarePlatform.Attribute(HipcXml.UidXName).Value) },
                    { HipcModelConstants.EpdsUids["HIPC.Style"], this.ResolveStyleUid(instrument.AudiologicalStyle(), hardwarePlatform.Attribute(HipcXml.IdXName).Value) }
                };

                // Get the acoustic properties and their uid's.
                var propertiesAndUids = this.documentRetrieval.RetrievePropertiesAndUids(instrument);

                // A part is added only when the instrument has it and the uid table contains both
                // the property name and the value. The pair added is the uid looked up by the
                // property name as key and the uid looked up by the value as value.
                void AddAcousticProperty(string propertyName)
                {
                    if (instrument.TryGetPropertyValue<string>(propertyName, out var id) &&
                        propertiesAndUids.TryGetValue(propertyName, out var propertyUid) &&
                        propertiesAndUids.TryGetValue(id, out var valueUid))
                    {
                        epdsUids.Add(propertyUid, valueUid);
                    }
                }

                AddAcousticProperty(HipcModelConstants.EarpieceValueProperty);
                AddAcousticProperty(HipcModelConstants.HookValueProperty);
                AddAcousticProperty(HipcModelConstants.VentValueProperty);
                AddAcousticProperty(HipcModelConstants.TubingValueProperty);
                AddAcousticProperty(HipcModelConstants.AttachmentMethodValueProperty);

                // Only instrument properties whose key names a variation of the resolved platform
                // contribute; other keys, such as model or acoustics, are skipped.
                var variationNodes = hardwarePlatform.Elements(HipcXml.VariationXName);

                // Get the other variation properties and their uid's.
                foreach (var instrumentProperty in instrument.Properties)
                {
                    // The instrument value is compared to variant ids by its ToString form, and a
                    // value not listed for the platform throws ArgumentException.
                    var variationNode = variationNodes.SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == instrumentProperty.Key);
                    if (variationNode != null)
                    {
                        var variantNode = variationNode.Elements(HipcXml.VariantsXName).Elements(HipcXml.VariantXName)
                            .SingleOrDefault(x => x.Attribute(HipcXml.IdXName).Value == instrumentProperty.Value.ToString());

                        if (variantNode == null)
                        {
                            throw new ArgumentException($"The variant '{instrumentProperty.Value}' is not found in the HWPC for '{instrumentProperty.Key}'", nameof(instrument));
                        }

                        epdsUids.Add(uint.Parse(variationNode.Attribute(HipcXml.UidXName).Value), uint.Parse(variantNode.Attribute(HipcXml.UidXName).Value));
                    }
                }

                // The read-only wrapper shares the dictionary built here rather than copying it.
                return new EpdsConfiguration
                {
                    Properties = new ReadOnlyDictionary<uint, uint>(epdsUids)
                };
            }
        }
    }
}
