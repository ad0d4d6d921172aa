/*
 * Answers instrument-selection queries for a fitting session: which product families exist, which
 * concrete instrument configurations a family offers, which features remain open under a filter
 * and which instrument is the default, how left and right instruments relate, and what fitting
 * ranges apply. Candidate configurations come from one of two sources. The first is the
 * portfolio's instruments tree for a product model, expanded over hardware platforms and every
 * combination of optional variations, with restricted combinations removed. The second, used when
 * the family is not in the portfolio, is the instruments already selected in the session or
 * detected on its medium connection. Session data is read fresh on every call through the session
 * and connection storages, and the only session write is in SetSerialNumber. The main query
 * methods wrap their work in a performance sensor obtained from the logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Registered as a singleton, so one instance serves every fitting session; fields hold only
    /// the injected dependencies, and all per-session state is looked up by fittingSessionId on
    /// each call.
    /// </summary>
    [Export("Implementation", typeof(IInstrumentSelectionSupport), IsSingleton = true)]
    public class InstrumentSelectionSupport : IInstrumentSelectionSupport, ILoggable
    {
        /// <summary>
        /// Names stripped from the filter's capabilities by the relaxed retry in
        /// GetFilteredFeatureOverview; a filter entry is removed when it contains any of these
        /// strings as a substring, so longer identifiers that embed them are dropped too.
        /// </summary>
        private static readonly string[] SecondaryCapabilities
            = new[]
                {
                    "PushButtonDouble",
                    "PushButtonSingle",
                    "Telecoil"
                };

        /// <summary>
        /// Main portfolio source: product models, instrument trees, fitting levels, activation
        /// states, HIPC property values and branded configurations all come from this model.
        /// </summary>
        private readonly IQueryHipcModel hipcModel;
        /// <summary>
        /// Used only by GetFittingRangePoints, to read the bandwidth variant that becomes the
        /// selection gate for the constants lookup.
        /// </summary>
        private readonly IQueryVariabilityModel variabilityModel;
        /// <summary>
        /// Used only by GetFittingRangePoints, to read the lower and upper fitting-range curves for
        /// a configuration.
        /// </summary>
        private readonly IQueryConstantsModel constantsModel;
        /// <summary>
        /// Notified only through OnAvailableInstrumentsChanged, after an activation code has
        /// modified and saved the portfolio.
        /// </summary>
        private readonly IFittingEngineEventBroker callback;
        private readonly ISessionStorage sessionStorage;
        /// <summary>
        /// Supplies the instruments detected on a session's connection, the fallback source when a
        /// family is not in the portfolio and the session has no usable selection.
        /// </summary>
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        /// <summary>
        /// Turns a numeric fitting level value into the Power or SuperPower check used by
        /// HasPowerFittingLevel and HasSuperPowerFittingLevel.
        /// </summary>
        private readonly IPowerCategoryProvider powerCategoryProvider;
        /// <summary>
        /// Supplies fitting level values, activation-state checks and latest release versions, both
        /// for the thin public wrappers and for the default-instrument path.
        /// </summary>
        private readonly IInstrumentSelectionEngine instrumentSelectionEngine;
        /// <summary>
        /// Consulted only in FindMatchingInstrument, to choose which of two default fitting levels
        /// applies.
        /// </summary>
        private readonly ICustomStyleSelectionEngine customStyleSelectionEngine;
        private readonly IDevelopmentModelSelectionEngine developmentModelSelectionEngine;

        /// <summary>
        /// Comes from an optional import and can therefore be null, which is why most log calls
        /// below use the null-conditional operator.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Stores every dependency as given; only GetFamilies tests hipcModel for null, so the rest
        /// of the class expects every model reference to be supplied.
        /// </summary>
        [ImportingConstructor]
        public InstrumentSelectionSupport(
            IInstrumentSelectionEngine instrumentSelectionEngine,
            ICustomStyleSelectionEngine customStyleSelectionEngine,
            IDevelopmentModelSelectionEngine developmentModelSelectionEngine,
            IQueryHipcModel hipcModel,
            IQueryVariabilityModel variabilityModel,
            IQueryConstantsModel constantsModel,
            IFittingEngineEventBroker callback,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            IPowerCategoryProvider powerCategoryProvider,
            [Instance(IsOptional = true)] ILogging<InstrumentSelectionSupport> logger)
        {
            this.instrumentSelectionEngine = instrumentSelectionEngine;
            this.customStyleSelectionEngine = customStyleSelectionEngine;
            this.developmentModelSelectionEngine = developmentModelSelectionEngine;
            this.hipcModel = hipcModel;
            this.variabilityModel = variabilityModel;
            this.constantsModel = constantsModel;
            this.callback = callback;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.powerCategoryProvider = powerCategoryProvider;
            Logging = logger;
        }

        /// <summary>
        /// Builds one ProductFamily per distinct internal instrument model in the portfolio, named
        /// after the model, with that model as its single sub-family and the instrument family as
        /// Group. Entries lacking either name are logged and skipped, and a null hipcModel gives an
        /// empty array instead of an exception.
        /// </summary>
        public ProductFamily[] GetFamilies()
        {
            using (CreatePerformanceSensor(nameof(GetFamilies)))
            {
                var productFamilies = new List<ProductFamily>();
                if (hipcModel != null)
                {
                    // GetProductModels keeps the first portfolio entry for each model name, so
                    // several release versions of one model produce a single family.
                    var productModels = GetProductModels();

                    foreach (var model in productModels)
                    {
                        // Both names are required because the model name becomes the family key
                        // and the family name becomes the Group; a null entry also lands in the
                        // else branch, which is why the log arguments use ?..
                        if (model != null &&
                            !string.IsNullOrEmpty(model.InternalInstrumentModel) &&
                            !string.IsNullOrEmpty(model.InternalInstrumentFamily))
                        {
                            string productFamily = model.InternalInstrumentFamily;
                            string productModel = model.InternalInstrumentModel;

                            FamilyKey family = new FamilyKey
                            {
                                Name = productModel,
                            };

                            productFamilies.Add(new ProductFamily
                            {
                                Name = productModel,
                                SubFamilies = new[] { family },
                                Group = productFamily,
                            });
                        }
                        else
                        {
                            LogError(
                                "{0}: ProductModel and/or ProductFamily at '{1}', '{2}' are null or empty",
                                nameof(GetFamilies),
                                model?.InternalInstrumentModel,
                                model?.InternalInstrumentFamily);
                        }
                    }
                }
                else
                {
                    LogError("{0}: hipcModel reference is null", nameof(GetFamilies));
                }

                return productFamilies.ToArray();
            }
        }

        /// <summary>
        /// Finds the configuration with the highest numeric fitting level for a family and style.
        /// When the family's latest portfolio model offers the style, the candidates are one
        /// default configuration per fitting level built from the instruments tree. Otherwise they
        /// come from the session, and only when the session already holds an instrument with that
        /// style and product model. When neither source yields candidates, an
        /// InvalidOperationException is thrown.
        /// </summary>
        public InstrumentKey GetInstrumentWithMaxFittingLevel(string fittingSessionId, FamilyKey family, string style)
        {
            using (CreatePerformanceSensor(nameof(GetInstrumentWithMaxFittingLevel)))
            {
                if (family == null)
                {
                    throw new ArgumentNullException(nameof(family), "Family cannot be null!");
                }

                if (string.IsNullOrEmpty(family.Name))
                {
                    throw new ArgumentException("Family name cannot be empty", nameof(family));
                }

                if (string.IsNullOrEmpty(style))
                {
                    throw new ArgumentException("Style cannot be empty", nameof(style));
                }

                // Null when no portfolio entry carries this model name, which sends the lookup to
                // the session branch below.
                var productModelKey = GetLatestProductModelKey(family.Name);

                IEnumerable<HipcConfiguration> hipcConfigurations = null;

                if (productModelKey != null)
                {
                    // SingleOrDefault throws if the tree lists the style more than once; null
                    // means the model does not offer the style.
                    var styleRelations = hipcModel
                        .GetAvailableInstruments(productModelKey).AvailableStyles
                        .SingleOrDefault(x => x.Style == style);

                    if (styleRelations != null)
                    {
                        // Each fitting level the style supports gets one configuration, taken from
                        // the most preferred hardware platform that offers that level.
                        hipcConfigurations = CreateDefaultInstrumentForEachFittingLevel(productModelKey, styleRelations);
                    }
                    else
                    {
                        this.Log().Debug("Chosen style is not available. Instead, find max fitting level for selected instruments.");
                        // hipcConfigurations is still null here and is returned unchanged when the
                        // session has no matching instrument, which leads to the exception below.
                        hipcConfigurations = GetHipcConfiguration(fittingSessionId, family, style, hipcConfigurations);
                    }
                }
                else
                {
                    this.Log().Debug("Chosen family is not selectable. Instead, find max fitting level for selected instruments.");
                    hipcConfigurations = GetHipcConfiguration(fittingSessionId, family, style, hipcConfigurations);
                }

                if (hipcConfigurations == null)
                {
                    throw new InvalidOperationException($"It was not possible to find available instrument in portfolio which matches family={family.Name} and style={style}");
                }

                // A strict greater-than starting from zero means the first candidate at the
                // highest level wins ties: values 60, 75, 75 select the second candidate. A
                // candidate whose level is not above zero is never chosen.
                double fittingLevel = 0;
                HipcConfiguration instrument = null;
                foreach (var hipcConfiguration in hipcConfigurations)
                {
                    // Reads the numeric value behind each candidate's fitting level name through
                    // hipcModel.
                    var currentFittingLevel = hipcModel.GetHipcPropertyValue<double>(hipcConfiguration.ToHearingDeviceConfiguration(), hipcConfiguration.FittingLevel(), "HIPC.FittingLevel.Level");
                    if (currentFittingLevel > fittingLevel)
                    {
                        fittingLevel = currentFittingLevel;
                        instrument = hipcConfiguration;
                    }
                }

                // The family of the result is rebuilt from the chosen configuration's product
                // model instead of being copied from the argument.
                return new InstrumentKey
                {
                    InstrumentId = instrument,
                    Family = new FamilyKey { Name = instrument.ProductModel() },
                };
            }
        }

        /// <summary>
        /// The matching instrument only decides whether the session is used at all. When one is
        /// found, every selected instrument is returned, with removable-speaker ones expanded to
        /// all fitting levels. When none is found, the incoming collection is returned unchanged.
        /// </summary>
        private IEnumerable<HipcConfiguration> GetHipcConfiguration(string fittingSessionId, FamilyKey family,
													   string style, IEnumerable<HipcConfiguration> hipcConfigurations)
        {
            SessionData session = sessionStorage.GetSessionForRead(fittingSessionId);
            // An instrument matches when both its style and its product model equal the requested
            // ones; a null selection yields null through the ?. chain.
            HipcConfiguration selectedInstrument = session.InstrumentSelection?
                                                          .AsEnumerable()
                                                          .FirstOrDefault(i => i.InstrumentKey.Style() == style
																			  && i.InstrumentKey.ProductModel() == family.Name)?.InstrumentKey;

            if (selectedInstrument != null)
            {
                hipcConfigurations = GetHipcConfigurationsFromSession(session);
            }

            return hipcConfigurations;
        }

        /// <summary>
        /// ToArray forces the lazy GetSelectableInstrumentsImpl iterator to run inside the sensor's
        /// using block.
        /// </summary>
        public InstrumentKey[] GetSelectableInstruments(string fittingSessionId, FamilyKey family)
        {
            using (CreatePerformanceSensor(nameof(GetSelectableInstruments)))
            {
                return GetSelectableInstrumentsImpl(new[] { family }, fittingSessionId).ToArray();
            }
        }

        /// <summary>
        /// Runs the filtered search once with the filter as given and, if the overview is empty,
        /// once more with a relaxed capability list. The result always carries the filter's family
        /// key and, when a default instrument was found, its left and right summary. A null filter
        /// returns null.
        /// </summary>
        public FilterResult GetFilteredFeatureOverview(string fittingSessionId, InstrumentFilter filter)
        {
            using (CreatePerformanceSensor(nameof(GetFilteredFeatureOverview)))
            {
                if (filter == null)
                {
                    return null;
                }

                FilterResult filterResult = new FilterResult
                {
                    FilteredOverview = new FamilyOverview
                    {
                        BatterySizes = filter.BatterySizes,
                        FamilyKey = filter.FamilyKey,
                        FittingLevels = filter.FittingLevels,
                    },
                };

                // An unparsable or missing version leaves releasePackageVersion null, which makes
                // the product-model lookup fall back to the latest release.
                Version.TryParse(filter.Version, out Version releasePackageVersion);
                var overview = GetFilteredFeatureOverviewImpl(filter, out var defaultInstrument, fittingSessionId, releasePackageVersion);
                // Retry condition: the strict search produced nothing to show, so capability
                // requirements that can be satisfied by accessories are loosened.
                if (!Utils.Any(overview))
                {
                    // Get more results, but with broadest search arguments
                    InstrumentFilter emptyFilter = filter.Clone();

                    // Remove all forced auxiliaries
                    SortedSet<string> hardwareCapabilities = new SortedSet<string>(filter.HardwareCapabilities ?? Array.Empty<string>());
                    // Example with placeholder names: a filter of {X.Telecoil.Y, B} loses its
                    // first entry here. GetWantedHardwareCapabilities then re-adds every filter
                    // entry the current session instruments lack, so the Telecoil entry returns
                    // only if those instruments do not already have it.
                    hardwareCapabilities.RemoveWhere(e => SecondaryCapabilities.Any(e.Contains));

                    List<string> wantedHardwareCapabilities = GetWantedHardwareCapabilities(filter, fittingSessionId);
                    hardwareCapabilities.UnionWith(wantedHardwareCapabilities);

                    // The sorted set gives the relaxed list no duplicates and a fixed order before
                    // it replaces the capabilities on the cloned filter.
                    emptyFilter.HardwareCapabilities = hardwareCapabilities.ToArray();
                    overview = GetFilteredFeatureOverviewImpl(emptyFilter, out defaultInstrument, fittingSessionId, releasePackageVersion);
                }

                // Ensure no family info is lost:
                overview.FamilyKey = filter.FamilyKey;
                // Replaces the overview built above from the filter's own values, so the battery
                // sizes and fitting levels copied there are not what gets returned.
                filterResult.FilteredOverview = overview;
                if (defaultInstrument != null)
                {
                    // The default instrument is expanded to both ears, mirrored to the opposite
                    // side when it is sided.
                    filterResult.DefaultInstruments = GetSideableInstrumentSummary(defaultInstrument);
                }

                return filterResult;
            }
        }

        /// <summary>
        /// Returns a summary for each ear. A null key gives an empty Sideable. A uni-side
        /// instrument puts an independent clone on each side. A sided instrument puts a clone on
        /// its own side and a clone with HIPC.EarSidePhysical switched on the other side. Any other
        /// side value throws.
        /// </summary>
        public Sideable<InstrumentSummary> GetSideableInstrumentSummary(InstrumentKey instrumentKey)
        {
            using (CreatePerformanceSensor(nameof(GetSideableInstrumentSummary)))
            {
                if (instrumentKey == null)
                {
                    return new Sideable<InstrumentSummary>();
                }

                string side = instrumentKey.InstrumentId.EarSidePhysical();
                InstrumentSummary leftInstrument = new InstrumentSummary();
                InstrumentSummary rightInstrument = new InstrumentSummary();

                switch (side)
                {
                    case "HIPC.EarSidePhysical.UniSide":
                        {
                            leftInstrument.Instrument = instrumentKey.Clone();
                            rightInstrument.Instrument = instrumentKey.Clone();
                            break;
                        }

                    case "HIPC.EarSidePhysical.Left":
                        {
                            leftInstrument.Instrument = instrumentKey.Clone();
                            rightInstrument.Instrument = CloneInstrumentKeyAndUpdateSide(instrumentKey, "HIPC.EarSidePhysical.Right");

                            break;
                        }

                    case "HIPC.EarSidePhysical.Right":
                        {
                            rightInstrument.Instrument = instrumentKey.Clone();
                            leftInstrument.Instrument = CloneInstrumentKeyAndUpdateSide(instrumentKey, "HIPC.EarSidePhysical.Left");
                            break;
                        }

                    default:
                        {
                            throw new InvalidOperationException($"Unexpected value {nameof(side)} = {side}");
                        }
                }

                return new Sideable<InstrumentSummary> { Left = leftInstrument, Right = rightInstrument };
            }
        }

        /// <summary>
        /// Works on a clone so the caller's key keeps its original ear side.
        /// </summary>
        private InstrumentKey CloneInstrumentKeyAndUpdateSide(InstrumentKey instrumentKey, string newEarSidePhysical)
        {
            var newInstrumentKey = instrumentKey.Clone();
            StringProperty property = new StringProperty("HIPC.EarSidePhysical", newEarSidePhysical);
            newInstrumentKey.InstrumentId.SetProperty(property);

            return newInstrumentKey;
        }

        /// <summary>
        /// Returns null for a null family. If the family name is in the portfolio, the overview
        /// comes from the latest model's instruments tree. Otherwise it comes from the session's
        /// selected or detected instruments, and the family argument plays no further part.
        /// </summary>
        public FamilyOverview GetFamilyOverview(string fittingSessionId, FamilyKey family)
        {
            using (CreatePerformanceSensor(nameof(GetFamilyOverview)))
            {
                if (family == null)
                {
                    return null;
                }

                var productModelKey = GetLatestProductModelKey(family.Name);

                return productModelKey != null
                    ? GetFamilyOverviewFromInstrumentsTree(fittingSessionId, productModelKey, family)
                    : GetFamilyOverviewFromFittingSession(fittingSessionId);
            }
        }

        /// <summary>
        /// Styles, battery sizes, fitting levels and both capability groups are read directly from
        /// the tree. Attachment methods need a concrete configuration, so one selectable instrument
        /// is requested; when none is found, null is passed through to the attachment lookup.
        /// </summary>
        private FamilyOverview GetFamilyOverviewFromInstrumentsTree(string fittingSessionId, VersionedModel productModelKey, FamilyKey family)
        {
            InstrumentsTree instrumentsTree = hipcModel.GetAvailableInstruments(productModelKey);

            // SingleOrDefault throws if more than one key arrives; onlyOne makes the tree walk
            // stop after the first configuration it builds.
            var instrumentKey = GetSelectableInstrumentsImpl(new[] { family }, fittingSessionId, null, true)
                    .SingleOrDefault();

            return new FamilyOverview
            {
                Styles = instrumentsTree.GetStyles(),
                BatterySizes = instrumentsTree.GetBatterySizes(string.Empty),
                FittingLevels = instrumentsTree.GetFittingLevels(string.Empty),
                FamilyKey = new[] { family },
                FixedCapabilities = instrumentsTree.GetFixedCapabilities(string.Empty).GetCapabilitiesForFeatureSelection(),
                SelectableCapabilities = instrumentsTree.GetSelectableCapabilities(string.Empty)
                    .GetCapabilitiesForFeatureSelection(),
                AttachmentMethods = hipcModel.GetAvailableAttachmentMethods(instrumentKey?.InstrumentId.ToHearingDeviceConfiguration()),
            };
        }

        /// <summary>
        /// Prefers the session's instrument selection and falls back to instruments detected on the
        /// medium connection. A missing connection only logs a warning, because a selection alone
        /// is enough. Returns null when neither source has instruments.
        /// </summary>
        private FamilyOverview GetFamilyOverviewFromFittingSession(string fittingSessionId)
        {
            var session = sessionStorage.GetSessionForRead(fittingSessionId);
            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connectionSession))
            {
                this.Log()?.Warn($"No MediumConnection for fitting session '{fittingSessionId}'");
            }

            // connectionSession stays null when no connection was found, so detectedInstruments is
            // null in that case.
            var detectedInstruments = connectionSession?.DetectedInstruments;
            if (session.InstrumentSelection != null && session.InstrumentSelection.AsEnumerable().Any())
            {
                var instruments = session.InstrumentSelection.AsEnumerable()
                    .Select(selectionData => selectionData.InstrumentKey.Copy()).ToList();

                return CreateFamilyOverview(instruments);
            }

            if (detectedInstruments != null && detectedInstruments.Any())
            {
                // OfType keeps only complete-instrument entries; other detected entries are
                // skipped.
                var instruments = detectedInstruments.OfType<PhoenixCompleteInstrument>()
                    .Select(detectedInstrument => detectedInstrument.HipcConfiguration).ToList();

                return CreateFamilyOverview(instruments);
            }

            this.Log()
                ?.Error(
                    "No instrumentSelection in session data and no detectedInstruments in mediumSession: no HipcConfiguration available");

            return null;
        }

        /// <summary>
        /// A capability is fixed when every instrument has it and selectable otherwise. Example: A
        /// has {X, Y} and B has {X}, so X is fixed and Y is selectable. Styles, levels, battery
        /// sizes, families and attachment methods are simple distinct unions over the instruments.
        /// </summary>
        private static FamilyOverview CreateFamilyOverview(IReadOnlyCollection<HipcConfiguration> instruments)
        {
            List<string> fixedCapabilities = new List<string>();
            List<string> selectableCapabilities = new List<string>();
            // Lazy sequence: a capability shared by n instruments is visited n times, so
            // duplicates reach both lists and are removed by Distinct when the overview is built.
            var capabilities = instruments.SelectMany(instrument => instrument.GetCapabilitiesForFeatureSelection());

            foreach (var hardwareCapability in capabilities)
            {
                // The All test re-reads each instrument's capability list for every visited
                // capability, so the cost grows with instruments times capabilities.
                bool isCommonHardwareCapability = instruments.All(x =>
                    x.GetCapabilitiesForFeatureSelection().Contains(hardwareCapability)
                );

                if (isCommonHardwareCapability)
                {
                    fixedCapabilities.Add(hardwareCapability);
                }
                else
                {
                    selectableCapabilities.Add(hardwareCapability);
                }
            }

            return new FamilyOverview
            {
                Styles = instruments.Select(x => x.Style()).Distinct().ToArray(),
                FittingLevels = instruments.Select(x => x.FittingLevel()).Distinct().ToArray(),
                BatterySizes = instruments.Select(x => x.BatterySize()).Distinct().ToArray(),
                FamilyKey = instruments.Select(x => new FamilyKey { Name = x.ProductModel() }).Distinct().ToArray(),
                FixedCapabilities = fixedCapabilities.Distinct().ToArray(),
                SelectableCapabilities = selectableCapabilities.Distinct().ToArray(),
                AttachmentMethods = instruments.Select(instrument => instrument.AttachmentMethod()).Distinct().ToArray(),
            };
        }

        /// <summary>
        /// Null on either side counts as cofittable. Different product models report
        /// DifferentMinorVersion without asking the model. Otherwise hipcModel decides, and a
        /// negative answer reports DifferentMajorVersion. An ArgumentException from the conversion
        /// or the check is logged and also reports DifferentMajorVersion.
        /// </summary>
        public CofittableStatus AreCofittable(InstrumentKey instrument1, InstrumentKey instrument2)
        {
            try
            {
                if (instrument1 == null || instrument2 == null)
                {
                    return CofittableStatus.Cofittable;
                }

                if (instrument1.InstrumentId.ProductModel() != instrument2.InstrumentId.ProductModel())
                {
                    return CofittableStatus.DifferentMinorVersion;
                }

                if (!hipcModel.AreCofittable(instrument1.InstrumentId.ToHearingDeviceConfiguration(), instrument2.InstrumentId.ToHearingDeviceConfiguration()))
                {
                    return CofittableStatus.DifferentMajorVersion;
                }

                return CofittableStatus.Cofittable;
            }
            catch (ArgumentException)
            {
                this.Log()?.Warn("{0:} Unsupported HIs. Assuming CofittableStatus.DifferentMajorVersion", nameof(AreCofittable));
                return CofittableStatus.DifferentMajorVersion;
            }
        }

        /// <summary>
        /// Tells whether an instrument is older than what the session or portfolio offers.
        /// Instruments that IsDetectable rejects return false. Without a selection on that side, or
        /// when the selection has another product model, the instrument is compared with the latest
        /// portfolio release. Otherwise it is compared with the stored selection.
        /// </summary>
        public bool InstrumentWillBeUpdated(string fittingSessionId, InstrumentKey instrument, StrictSide side)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException(nameof(instrument));
            }

            // IsDetectable may attempt a delayed activation as a side effect, so this call can
            // change the portfolio's activation state.
            if (!IsDetectable(instrument.InstrumentId))
            {
                return false;
            }

            var latestInstrumentVersion =
                hipcModel.GetLatestModelVersion(instrument.InstrumentId.ToHearingDeviceConfiguration()).ReleasePackageVersion;

            // Value(side) is null when that side has no stored selection, which triggers the first
            // comparison branch below.
            InstrumentSelectionData selectionData = sessionStorage
                                                    .GetSessionForRead(fittingSessionId).InstrumentSelection
                                                    .Value(side);
            // Keeps only major and minor. With a latest release of 2.3.1 this gives 2.3, so an
            // instrument at 2.2.5 counts as updated. One at 2.3.0 does not, because a two-part
            // Version ranks below a three-part one with the same major and minor.
            Version version = new Version(latestInstrumentVersion.Major, latestInstrumentVersion.Minor);

            // not aware previous instrument with specific ear side
            if (selectionData == null)
            {
                return version > instrument.InstrumentId.ReleasePackageVersion();
            }

            HipcConfiguration selectionInstrument = selectionData.InstrumentKey;
            if (instrument.InstrumentId.ProductModel() != selectionInstrument.ProductModel())
            {
                return version > instrument.InstrumentId.ReleasePackageVersion();
            }

            // With a selection of the same product model, only the stored selection's version
            // matters: newer than the instrument gives true, equal or older gives false. The
            // latest portfolio release is not used here.
            int compare = selectionInstrument.ReleasePackageVersion().CompareTo(instrument.InstrumentId.ReleasePackageVersion());

            if (compare == 0)
            {
                return false;
            }

            return compare > 0;
        }

        /// <summary>
        /// Builds fitting-range trees for an instrument. For every available fitting level and
        /// earpiece, the lower and upper limit curves are read. Earpieces with equal ranges are
        /// merged within a level, and levels with matching earpiece groups are merged afterwards. A
        /// null instrument gives an empty array.
        /// </summary>
        public FittingRangeData[] GetFittingRanges(HipcConfiguration instrument)
        {
            using (CreatePerformanceSensor(nameof(GetFittingRanges)))
            {
                if (instrument == null)
                {
                    return Array.Empty<FittingRangeData>();
                }

                // Works on a copy because fitting level and earpiece are overwritten on it in the
                // loops below.
                HipcConfiguration inputInstrument = instrument.Copy();

                // Each row holds the lower and upper constant keys for one range type; row 0 feeds
                // the Normal result, row 1 the BC result and row 2 the NH result.
                string[][] fittingRangeConstants =
                {
                    new[] { "CACP.FittingRangeLowerLimit", "CACP.FittingRangeUpperLimit" },
                    new[] { "CACP.FittingRangeLowerLimit", "CACP.FittingRangeUpperLimitBC" },
                    new[] { "CCP.NormalHearingFittingRangeLowerLimit", "CCP.NormalHearingFittingRangeUpperLimit" },
                };

                // One range type for most devices and three for BAHS devices, so rows 1 and 2 are
                // read only for BAHS.
                int typesOfFittingRanges = 1;
                typesOfFittingRanges += inputInstrument.HearingDeviceType() == "HIPC.HearingDeviceType.BAHS" ? 2 : 0;

                // Two property objects reused across iterations; only their Value changes before
                // each SetProperty.
                StringProperty instrumentFittingLevel = new StringProperty("HIPC.FittingLevel", null);
                StringProperty instrumentEarpiece = new StringProperty("HIPC.Earpiece", null);
                // One list per range type, each receiving one FittingLevelNode per fitting level.
                var fittingLevelNodesSetups = Enumerable.Range(1, typesOfFittingRanges).Select(p => new List<FittingLevelNode>()).ToArray();
                foreach (var fittingLevel in hipcModel.GetAvailableFittingLevels(inputInstrument.ToHearingDeviceConfiguration()))
                {
                    instrumentFittingLevel.Value = fittingLevel;
                    inputInstrument.SetProperty(instrumentFittingLevel);

                    // Recreated for each fitting level, so the earpiece lists never mix levels.
                    var earpieceNodesSetups = Enumerable.Range(1, typesOfFittingRanges).Select(p => new List<EarpieceNode>()).ToArray();
                    // Earpieces are requested for the fitting level just set on the copy, so the
                    // list can differ per level.
                    foreach (var earpiece in hipcModel.GetAvailableEarpieces(inputInstrument.ToHearingDeviceConfiguration(), fittingLevel))
                    {
                        instrumentEarpiece.Value = earpiece;
                        inputInstrument.SetProperty(instrumentEarpiece);

                        for (int i = 0; i < typesOfFittingRanges; i++)
                        {
                            // The same configuration and earpiece are read with each type's
                            // constant pair, giving one earpiece node per range type.
                            earpieceNodesSetups[i]
                                .Add(GetFittingRanges(inputInstrument, earpiece, fittingRangeConstants[i]));
                        }
                    }

                    // Once all earpieces of a level are read, earpieces with identical ranges are
                    // merged and one level node per type is recorded.
                    for (int i = 0; i < typesOfFittingRanges; i++)
                    {
                        var fittingLevelNodesSetup = fittingLevelNodesSetups[i];

                        FittingLevelNode fittingLevelNode = new FittingLevelNode
                        {
                            Values = new[] { fittingLevel },
                            Earpieces = MergeEarpieceNodes(earpieceNodesSetups[i].ToArray()),
                        };

                        fittingLevelNodesSetup.Add(fittingLevelNode);
                    }
                }

                // Example: levels L1 and L2, each with earpieces E1 and E2 sharing one range,
                // become one earpiece node {E1, E2} per level; the two level nodes then match and
                // merge into Values {L1, L2}.
                var fittingRangeData = new FittingRangeData
                {
                    FittingLevels = MergeFittingLevelNodes(fittingLevelNodesSetups[0].ToArray()),
                    Type = FittingRangeType.Normal,
                };

                // BC and NH share the condition typesOfFittingRanges > 1, so either both are built
                // or neither; the Where below drops the nulls, giving one or three entries.
                var fittingRangeDataBC = typesOfFittingRanges > 1
                    ? new FittingRangeData
                    {
                        FittingLevels = MergeFittingLevelNodes(fittingLevelNodesSetups[1].ToArray()),
                        Type = FittingRangeType.BC,
                    }
                    : null;

                var fittingRangeDataNH = typesOfFittingRanges > 1
                    ? new FittingRangeData
                    {
                        FittingLevels = MergeFittingLevelNodes(fittingLevelNodesSetups[2].ToArray()),
                        Type = FittingRangeType.NH,
                    }
                    : null;

                return new FittingRangeData[] { fittingRangeData, fittingRangeDataBC, fittingRangeDataNH }.Where(p => p != null).ToArray();
            }
        }

        /// <summary>
        /// Maps the model's activation result onto the public enum. An empty code is Invalid
        /// without calling the model, as are an invalid code and an already activated or
        /// deactivated state. Any unlisted kind becomes Error.
        /// </summary>
        public ActivateInstrumentsResult ActivateDeactivateInstruments(string activationCode)
        {
            if (string.IsNullOrEmpty(activationCode))
            {
                return ActivateInstrumentsResult.Invalid;
            }

            ActivationResult activationResult = hipcModel.TryActivateInstruments(activationCode);

            if (!activationResult.ValidCode)
            {
                return ActivateInstrumentsResult.Invalid;
            }

            ActivateInstrumentsResult result;
            switch (activationResult.ActivationKind)
            {
                case ActivationResult.Kind.Activated:
                    {
                        result = ActivateInstrumentsResult.Activated;
                        break;
                    }

                case ActivationResult.Kind.Deactivated:
                    {
                        result = ActivateInstrumentsResult.Deactivated;
                        break;
                    }

                case ActivationResult.Kind.AlreadyActivatedOrDeactivated:
                    {
                        result = ActivateInstrumentsResult.Invalid;
                        break;
                    }

                default:
                    {
                        result = ActivateInstrumentsResult.Error;
                        break;
                    }
            }

            // Listeners are notified only when the portfolio was both modified and saved, whatever
            // result the switch produced.
            if (activationResult.PortfolioModified && activationResult.PortfolioSaved)
            {
                OnAvailableInstrumentsChanged();
            }

            return result;
        }

        /// <summary>
        /// Returns the capabilities exposed for feature selection, the same list used to build
        /// fixed and selectable capabilities elsewhere in this class.
        /// </summary>
        public string[] GetInstrumentCapabilities(HipcConfiguration hipcConfiguration)
        {
            return hipcConfiguration.GetCapabilitiesForFeatureSelection();
        }

        public DevelopmentModelConflictDetails GetInstrumentConflictDetails(HipcConfiguration instrument)
        {
            return developmentModelSelectionEngine.GetInstrumentConflictDetails(instrument);
        }

        /// <summary>
        /// Reads the flag from the full conflict details; a null details object from the engine
        /// would throw here.
        /// </summary>
        public bool IsDevelopmentModel(HipcConfiguration hipcConfiguration)
        {
            return GetInstrumentConflictDetails(hipcConfiguration).IsDevelopmentModel;
        }

        public double GetFittingLevelValue(HipcConfiguration instrumentKey, string fittingLevel = null)
        {
            return instrumentSelectionEngine.GetFittingLevelValue(instrumentKey, fittingLevel);
        }

        /// <summary>
        /// With no level argument, the engine resolves the instrument's own fitting level to its
        /// numeric value, which the provider then classifies; HasSuperPowerFittingLevel does the
        /// same for SuperPower.
        /// </summary>
        public bool HasPowerFittingLevel(HipcConfiguration instrument)
        {
            var level = GetFittingLevelValue(instrument);
            return powerCategoryProvider.IsPowerCategory(level, PowerCategory.Power);
        }

        public bool HasSuperPowerFittingLevel(HipcConfiguration instrument)
        {
            var level = GetFittingLevelValue(instrument);
            return powerCategoryProvider.IsPowerCategory(level, PowerCategory.SuperPower);
        }

        /// <summary>
        /// A null instrument gives an empty array instead of reaching the model.
        /// </summary>
        public string[] GetAvailableFittingLevels(HipcConfiguration instrument)
        {
            if (instrument == null)
            {
                return Array.Empty<string>();
            }

            return hipcModel.GetAvailableFittingLevels(instrument.ToHearingDeviceConfiguration());
        }

        /// <summary>
        /// Stores a serial number for one side, creating the selection and the side entry when they
        /// are missing, so a serial can be set before any instrument is chosen. The method returns
        /// silently when no write transaction is available.
        /// </summary>
        public void SetSerialNumber(string fittingSessionId, string serialNumber, StrictSide side)
        {
            if (!sessionStorage.TryGetSessionForWrite(fittingSessionId, out var transaction))
            {
                return;
            }

            // All changes are made inside the using block, so they happen before the transaction
            // is disposed.
            using (transaction)
            {
                var session = transaction.Session;

                var currentInstrumentSelection = session.InstrumentSelection ?? (session.InstrumentSelection = new Sideable<InstrumentSelectionData>());

                if (currentInstrumentSelection.Value(side) == null)
                {
                    currentInstrumentSelection.Assign(side, new InstrumentSelectionData());
                }

                currentInstrumentSelection.Value(side).SerialNumber = serialNumber;
            }
        }

        /// <summary>
        /// True when the engine reports ActivationState.Undetectable for the instrument.
        /// </summary>
        public bool IsDetectableOnly(HipcConfiguration instrument)
        {
            return instrumentSelectionEngine.HasActivationState(instrument, ActivationState.Undetectable);
        }

        public Version GetLatestReleasePackageVersion(HipcConfiguration instrument)
        {
            return instrumentSelectionEngine.GetLatestReleasePackageVersion(instrument);
        }

        /// <summary>
        /// Compares the instrument families of two model names. Both unknown to the portfolio
        /// counts as the same group, exactly one unknown counts as different, and otherwise the
        /// InternalInstrumentFamily values must match.
        /// </summary>
        public bool AreInstrumentsInTheSameFamilyGroup(string internalInstrumentModel1, string internalInstrumentModel2)
        {
            var productModels = GetProductModels();

            var productModelKey1 = productModels.FirstOrDefault(x => x.InternalInstrumentModel.Equals(internalInstrumentModel1));
            var productModelKey2 = productModels.FirstOrDefault(x => x.InternalInstrumentModel.Equals(internalInstrumentModel2));

            if (productModelKey1 == null && productModelKey2 == null)
            {
                return true;
            }
            else if (productModelKey1 == null || productModelKey2 == null)
            {
                return false;
            }

            return productModelKey1.InternalInstrumentFamily == productModelKey2.InternalInstrumentFamily;
        }

        /// <summary>
        /// Decides price-point compatibility for a left and right pair. Equal family names return
        /// Same, and different family groups return DifferentFamilyGroup. Two regular instruments
        /// in one group return Different. When demo-flex instruments are involved, the checks below
        /// must all pass for Compatible.
        /// </summary>
        public PricePointsCompatibilityStatus CheckPricePointsCompatibility(InstrumentKey leftInstrument, InstrumentKey rightInstrument)
        {
            if (leftInstrument.Family.Name == rightInstrument.Family.Name)
            {
                return PricePointsCompatibilityStatus.Same;
            }
            else if (!AreInstrumentsInTheSameFamilyGroup(leftInstrument.Family.Name, rightInstrument.Family.Name))
            {
                return PricePointsCompatibilityStatus.DifferentFamilyGroup;
            }
            else if (!leftInstrument.IsDemoFlexInstrument && !rightInstrument.IsDemoFlexInstrument)
            {
                return PricePointsCompatibilityStatus.Different;
            }
            else
            {
                // Exactly one of the two is demo flex: the regular instrument's product model must
                // be among the demo instrument's possible price points that the portfolio offers
                // as demo-flex models.
                if (leftInstrument.IsDemoFlexInstrument != rightInstrument.IsDemoFlexInstrument)
                {
                    var demoFlexInstrument = leftInstrument.IsDemoFlexInstrument ? leftInstrument : rightInstrument;
                    var nonDemoInstrument = leftInstrument.IsDemoFlexInstrument ? rightInstrument : leftInstrument;
                    var pricePoints = demoFlexInstrument.DemoFlexPossibleInternalModels;
                    // Example: the demo instrument lists price points {5, 7} and the portfolio
                    // offers demo-flex models only for 7. The regular instrument is then
                    // compatible only if its model is the one converted from 7.
                    var portfolioPricePoints = GetPortfolioPricePoints(pricePoints, demoFlexInstrument.InstrumentId.ToHearingDeviceConfiguration());
                    var nonDemoProductModel = nonDemoInstrument.InstrumentId.ProductModel();

                    if (!portfolioPricePoints.Any(model => model == nonDemoProductModel))
                    {
                        return PricePointsCompatibilityStatus.Different;
                    }
                }
                else if (leftInstrument.IsDemoFlexInstrument && rightInstrument.IsDemoFlexInstrument)
                {
                    // The both instruments are demo flex.
                    var intersectionOfPricePoints = leftInstrument.DemoFlexPossibleInternalModels
                        .Intersect(rightInstrument.DemoFlexPossibleInternalModels).ToList();

                    // Both are demo flex: they need at least one shared price point before the
                    // portfolio checks below.
                    if (!intersectionOfPricePoints.Any())
                    {
                        // No common price point is found.
                        return PricePointsCompatibilityStatus.Different;
                    }

                    // Both family names must be in the portfolio, belong to the same instrument
                    // family and name different models.
                    var productModels = GetProductModels();
                    var leftModel = productModels.FirstOrDefault(x => x.InternalInstrumentModel.Equals(leftInstrument.Family.Name));
                    var rightModel = productModels.FirstOrDefault(x => x.InternalInstrumentModel.Equals(rightInstrument.Family.Name));

                    if (leftModel == null || rightModel == null) // one of the instruments not in portfolio
                    {
                        return PricePointsCompatibilityStatus.Different;
                    }
                    else if (leftModel.InternalInstrumentFamily != rightModel.InternalInstrumentFamily)
                    {
                        return PricePointsCompatibilityStatus.Different;
                    }
                    else if (leftModel.InternalInstrumentModel == rightModel.InternalInstrumentModel)
                    {
                        return PricePointsCompatibilityStatus.Different;
                    }
                    else
                    {
                        // Each shared price point is converted to a model name; Compatible
                        // requires that at least one of them is in the portfolio.
                        var families = intersectionOfPricePoints.Select(pp => hipcModel.ConvertHiidPropertyToHipcEntity("HIID.EIMProductModelKey.InternalInstrumentModel", pp));
                        if (!productModels.Select(x => x.InternalInstrumentModel).Intersect(families).Any())
                        {
                            return PricePointsCompatibilityStatus.Different;
                        }
                    }
                }
            }

            return PricePointsCompatibilityStatus.Compatible;
        }

        /// <summary>
        /// Converts the demo instrument's price points to model names, keeping only those the
        /// portfolio offers as demo-flex instruments; a null configuration gives an empty array.
        /// </summary>
        private string[] GetPortfolioPricePoints(uint[] pricePoints, HearingDeviceConfiguration hearingDeviceConfiguration)
        {
            if (hearingDeviceConfiguration == null)
            {
                return Array.Empty<string>();
            }

            return GetPricePointModelIds(pricePoints, hearingDeviceConfiguration).Select(id =>
                    hipcModel.ConvertHiidPropertyToHipcEntity("HIID.EIMProductModelKey.InternalInstrumentModel", id))
                .ToArray();
        }

        /// <summary>
        /// Lazy sequence: each demo-flex configuration is converted to its HIID form, its numeric
        /// model id is read, and ids not in pricePoints are dropped.
        /// </summary>
        private IEnumerable<uint> GetPricePointModelIds(uint[] pricePoints, HearingDeviceConfiguration hearingDeviceConfiguration)
        {
            var demoPricePointIds = hipcModel
                .GetAvailableDemoFlexInstruments(hearingDeviceConfiguration)
                .Select(x => hipcModel.ConvertHearingDeviceConfigurationToHiid(x))
                .Select(x => System.Convert.ToUInt32(x.Properties["HIID.EIMProductModelKey.InternalInstrumentModel"]))
                .Where(x => pricePoints.ToList().Contains(x));

            return demoPricePointIds;
        }

        private void OnAvailableInstrumentsChanged()
        {
            callback?.AvailableInstrumentsChanged();
        }

        /// <summary>
        /// Gathers candidates for the filter's families, builds the feature set from them and picks
        /// a default instrument. The default is replaced by its branded configuration when it is
        /// active. If the feature set lost every capability the default has, the search is repeated
        /// with a filter rebuilt from the default instrument. Fixed capabilities missing on some
        /// candidate are then moved to selectable.
        /// </summary>
        private FamilyOverview GetFilteredFeatureOverviewImpl(InstrumentFilter filter, out InstrumentKey defaultInstrument, string fittingSessionId = "", Version releasePackageVersion = null)
        {
            // A family-only filter is used to gather candidates, so the full filter does not prune
            // them before FillFeatureSet sees every option.
            InstrumentFilter familyFilterForDuplicates = new InstrumentFilter
            {
                FamilyKey = filter.FamilyKey,
            };

            // The full filter is still passed along, so its styles restrict which branches of the
            // instruments tree are walked.
            List<InstrumentKey> selectableHis = GetFilteredInstrumentsImpl(familyFilterForDuplicates, fittingSessionId, filter, releasePackageVersion).ToList();
            FeatureSet featureSet = FillFeatureSet(selectableHis, filter);
            // Candidates matching the filter on everything except hardware capabilities; the
            // default instrument is chosen from these.
            List<InstrumentKey> filteredInstruments = GetSelectableFiltredInstruments(selectableHis, filter);
            defaultInstrument = GetDefaultInstrument(filteredInstruments, filter);

            // Undetectable or disabled defaults keep their configuration. Because the same key
            // object sits in selectableHis and filteredInstruments, both lists see the branded
            // configuration.
            if (defaultInstrument != null
                && !instrumentSelectionEngine.HasActivationState(defaultInstrument.InstrumentId,
                                                                 ActivationState.Undetectable)
                && !instrumentSelectionEngine.HasActivationState(defaultInstrument.InstrumentId,
                                                                 ActivationState.Disabled))
            {
                UpdateHipcConfiguration(defaultInstrument);
            }

            // FeatureSetIsEmpty returns true only with a non-null default, so GetInstrumentFilter
            // always receives an instrument here. The rebuilt filter matches the default's exact
            // family, battery, capabilities, level and style, and keeps the original sides.
            if (FeatureSetIsEmpty(featureSet, filter, defaultInstrument))
            {
                filter = GetInstrumentFilter(defaultInstrument, filter.Sides);

                featureSet = FillFeatureSet(selectableHis, filter);
                filteredInstruments = GetSelectableFiltredInstruments(selectableHis, filter);
            }

            FeatureSet sortedFeatureSet = SortCapabilitiesInFeatureSet(filteredInstruments, featureSet);

            return ToOverview(sortedFeatureSet);
        }

        /// <summary>
        /// Keeps the instruments that match the filter once its hardware capabilities are cleared;
        /// a null list or filter gives an empty list.
        /// </summary>
        private List<InstrumentKey> GetSelectableFiltredInstruments(
            IEnumerable<InstrumentKey> filteredInstruments, InstrumentFilter filter)
        {
            List<InstrumentKey> selectableFilteredInstruments = new List<InstrumentKey>();

            if (filteredInstruments == null || filter == null)
            {
                return selectableFilteredInstruments;
            }

            InstrumentFilter familyFilterWithoutCapabilities = filter.Clone();
            familyFilterWithoutCapabilities.HardwareCapabilities = null;

            foreach (InstrumentKey instrumentKey in filteredInstruments)
            {
                if (instrumentKey.IsInstrumentKeyMatching(familyFilterWithoutCapabilities))
                {
                    selectableFilteredInstruments.Add(instrumentKey);
                }
            }

            return selectableFilteredInstruments;
        }

        /// <summary>
        /// Feeds every candidate into the feature set with the full filter plus two clones that
        /// have styles or fitting levels cleared; what each variant contributes is decided in
        /// FeatureSet.Populate. A null list or filter gives an empty set.
        /// </summary>
        public FeatureSet FillFeatureSet(IEnumerable<InstrumentKey> filteredInstruments, InstrumentFilter filter)
        {
            FeatureSet featureSet = new FeatureSet();

            if (filteredInstruments == null || filter == null)
            {
                return featureSet;
            }

            InstrumentFilter filterWithoutStyles = filter.Clone();
            filterWithoutStyles.Styles = null;
            InstrumentFilter filterWithoutFittingLevels = filter.Clone();
            filterWithoutFittingLevels.FittingLevels = null;

            foreach (InstrumentKey tmpNode in filteredInstruments)
            {
                featureSet.Populate(tmpNode, filter, filterWithoutStyles, filterWithoutFittingLevels);
            }

            return featureSet;
        }

        /// <summary>
        /// Mutates and returns the given feature set. A fixed capability missing from any
        /// instrument moves to selectable: with fixed {X, Y} and instruments {X, Y} and {X}, Y
        /// becomes selectable. A null instrument list returns the set unchanged.
        /// </summary>
        public FeatureSet SortCapabilitiesInFeatureSet(IEnumerable<InstrumentKey> selectableHis, FeatureSet featureSet)
        {
            if (selectableHis == null)
            {
                return featureSet;
            }

            var variableCapabilities = featureSet;

            foreach (InstrumentKey instrumentKey in selectableHis)
            {
                var capabilities = instrumentKey.InstrumentId.GetCapabilitiesForFeatureSelection();

                // ToArray takes a snapshot, so the collection can be modified while it is looped
                // over.
                foreach (var capability in variableCapabilities.FixedCapabilities.ToArray())
                {
                    if (!capabilities.Contains(capability))
                    {
                        variableCapabilities.FixedCapabilities.Remove(capability);
                        variableCapabilities.SelectableCapabilities.Add(capability);
                    }
                }
            }

            return variableCapabilities;
        }

        /// <summary>
        /// Returns the filter's capabilities that the session's current instruments on the
        /// considered sides do not have yet. With no session selection or no filter capabilities,
        /// the filter's own list is returned, or an empty list when it is null. No sides in the
        /// filter means both sides.
        /// </summary>
        private List<string> GetWantedHardwareCapabilities(InstrumentFilter familyFilter, string fittingSessionId)
        {
            List<string> additionalCapabilities = new List<string>();
            StrictSide[] sides = (familyFilter.Sides == null || !familyFilter.Sides.Any())
                                 ? new[] { StrictSide.Left, StrictSide.Right }
                                 : familyFilter.Sides;
            SessionData session = sessionStorage.GetSessionForRead(fittingSessionId);
            if (session?.InstrumentSelection == null || familyFilter.HardwareCapabilities == null ||
                familyFilter.HardwareCapabilities.Length == 0)
            {
                return familyFilter.HardwareCapabilities?.ToList() ?? additionalCapabilities;
            }

            var currentCapabilities = new SortedSet<string>();
            // Only sides present in the stored selection and in the considered side set add their
            // capabilities.
            foreach (var side in session?.InstrumentSelection.StrictSides())
            {
                if (sides.Contains(side))
                {
                    InstrumentSelectionData instrumentSelectionData =
                        session.InstrumentSelection.Value(side);
                    currentCapabilities.UnionWith(instrumentSelectionData.InstrumentKey.GetCapabilitiesForFeatureSelection());
                }
            }

            additionalCapabilities.AddRange(
                familyFilter.HardwareCapabilities.Where(hardwareCapability => !currentCapabilities.Contains(hardwareCapability)));
            return additionalCapabilities;
        }

        /// <summary>
        /// True only when the filter names styles, the default instrument has capabilities, and the
        /// feature set has neither fixed nor selectable ones; a null default always gives false.
        /// </summary>
        private bool FeatureSetIsEmpty(FeatureSet featureSet, InstrumentFilter filter, InstrumentKey defaultInstrument)
        {
            if (filter.Styles == null)
            {
                return false;
            }
            else if (defaultInstrument != null
                && defaultInstrument.InstrumentId.GetCapabilitiesForFeatureSelection().Any()
                && !featureSet.SelectableCapabilities.Any()
                && !featureSet.FixedCapabilities.Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a filter that matches exactly the given instrument's family, battery size,
        /// capabilities, fitting level and style, keeping the caller's sides.
        /// </summary>
        private InstrumentFilter GetInstrumentFilter(InstrumentKey instrument, StrictSide[] sides)
        {
            if (instrument == null)
            {
                return null;
            }

            InstrumentFilter filter = new InstrumentFilter();
            filter.FamilyKey = new[] { instrument.Family };
            filter.BatterySizes = new[] { instrument.InstrumentId.BatterySize() };
            filter.HardwareCapabilities = instrument.InstrumentId.GetCapabilitiesForFeatureSelection();
            filter.FittingLevels = new[] { instrument.InstrumentId.FittingLevel() };
            filter.Styles = new[] { instrument.InstrumentId.Style() };
            filter.Sides = sides;

            return filter;
        }

        /// <summary>
        /// With a tree, configurations come from the tree. Without a tree and without a session id,
        /// the list is empty. Otherwise the session and its medium connection decide, and a missing
        /// connection logs an error and returns an empty list.
        /// </summary>
        private List<HipcConfiguration> GetHipcConfigurations(
            InstrumentsTree tree,
            string fittingSessionId,
            InstrumentFilter filter,
            bool onlyOne,
            bool duplicateFittingLevel = true)
        {
            if (tree != null)
            {
                return GetHipcConfigurationsFromTree(tree, fittingSessionId, filter, onlyOne, duplicateFittingLevel);
            }
            else if (string.IsNullOrEmpty(fittingSessionId))
            {
                return new List<HipcConfiguration>();
            }

            var hipcConfigurations = new List<HipcConfiguration>();

            var session = sessionStorage.GetSessionForRead(fittingSessionId);

            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connectionSession))
            {
                this.Log()?.Error(
                    $"No MediumConnection for fitting session '{fittingSessionId}'");
                return hipcConfigurations;
            }

            var detectedInstruments = connectionSession.DetectedInstruments;

            // Detected instruments win whenever there are any; the stored selection is used only
            // when it exists and nothing was detected. With neither a selection nor detected
            // instruments, an error is logged.
            if (session.InstrumentSelection == null || (detectedInstruments != null && detectedInstruments.Any()))
            {
                if (detectedInstruments == null)
                {
                    this.Log()
                        ?.Error(
                            "No instrumentSelection in session data and no detectedInstruments in mediumSession: no HipcConfiguration available");
                    return hipcConfigurations;
                }

                hipcConfigurations = GetHipcConfigurationsFromDetected(detectedInstruments, duplicateFittingLevel);
            }
            else
            {
                // HipcConfiguration already set in session
                hipcConfigurations = GetHipcConfigurationsFromSession(session, duplicateFittingLevel);
            }

            return hipcConfigurations;
        }

        /// <summary>
        /// Walks the tree's styles, narrowed by the filter's styles, and collects configurations
        /// per style. It then adds session instruments of the same product model that are no longer
        /// active, so a selection that can no longer be chosen still appears.
        /// </summary>
        private List<HipcConfiguration> GetHipcConfigurationsFromTree(InstrumentsTree tree, string fittingSessionId, InstrumentFilter filter, bool onlyOne, bool duplicateFittingLevel)
        {
            List<HipcConfiguration> hipcConfigurations = new List<HipcConfiguration>();

            // A null filter becomes an empty one, so IsInFilter below can read its styles.
            filter = filter ?? new InstrumentFilter();
            StyleRelations[] styles = tree.AvailableStyles;

            if (filter.Styles != null)
            {
                styles = styles.Where(x => filter.Styles.Contains(x.Style)).ToArray();
            }

            foreach (StyleRelations style in styles)
            {
                hipcConfigurations.AddRange(GetHipcConfigurationsForStyle(tree, style, onlyOne));

                // With onlyOne the method returns after the first style, even when that style
                // produced nothing, and the session additions are skipped.
                if (onlyOne)
                {
                    return hipcConfigurations;
                }
            }

            var session = sessionStorage.GetSessionForRead(fittingSessionId);
            // Session instruments are added only when they have the tree's product model, are not
            // Active and pass the style filter.
            if (session?.InstrumentSelection != null)
            {
                IEnumerable<HipcConfiguration> instrumentsNotInTree = GetHipcConfigurationsFromSession(session, duplicateFittingLevel)
                    .Where(hipcConfiguration =>
                        IsSameProductModel(hipcConfiguration, tree)
                        && !IsSelectable(hipcConfiguration)
                        && IsInFilter(hipcConfiguration, filter));

                hipcConfigurations.AddRange(instrumentsNotInTree);
            }

            return hipcConfigurations;
        }

        private bool IsSameProductModel(HipcConfiguration hipcConfiguration, InstrumentsTree tree)
        {
            return hipcConfiguration.ProductModel() == tree.InternalInstrumentModel;
        }

        private bool IsSelectable(HipcConfiguration hipcConfiguration)
        {
            return hipcModel.GetActivationState(hipcConfiguration.ToHearingDeviceConfiguration()) == ActivationState.Active;
        }

        private bool IsInFilter(HipcConfiguration hipcConfiguration, InstrumentFilter filter)
        {
            // Only styles are checked; the other filter fields have no effect on session
            // instruments here.
            return filter.Styles == null || filter.Styles.Contains(hipcConfiguration.Style());
        }

        /// <summary>
        /// Takes each complete detected instrument's configuration; with duplicateFittingLevel set,
        /// a removable-speaker instrument is replaced by one configuration per available fitting
        /// level.
        /// </summary>
        private List<HipcConfiguration> GetHipcConfigurationsFromDetected(
            InstrumentBase[] detectedInstruments,
            bool duplicateFittingLevel = true)
        {
            List<HipcConfiguration> hipcConfigurations = new List<HipcConfiguration>();

            foreach (var instrument in detectedInstruments.OfType<PhoenixCompleteInstrument>())
            {
                HipcConfiguration hipcConfiguration = instrument.HipcConfiguration;

                this.Log()?.Debug(
                    $"No instrumentSelection in session data. Got the hipcKey from mediumSession: {hipcConfiguration}");

                if (duplicateFittingLevel && hipcConfiguration.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes")
                {
                    DuplicateFittingLevel(hipcConfiguration, hipcConfigurations);
                }
                else
                {
                    hipcConfigurations.Add(hipcConfiguration);
                }
            }

            return hipcConfigurations;
        }

        /// <summary>
        /// Same expansion rule as for detected instruments, applied to every side of the stored
        /// selection; each configuration is taken through Copy() before it is added.
        /// </summary>
        private List<HipcConfiguration> GetHipcConfigurationsFromSession(SessionData session, bool duplicateFittingLevel = true)
        {
            List<HipcConfiguration> hipcConfigurations = new List<HipcConfiguration>();

            foreach (InstrumentSelectionData selectionData in session.InstrumentSelection.AsEnumerable())
            {
                HipcConfiguration hipcConfiguration = selectionData.InstrumentKey.Copy();

                if (hipcConfiguration.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes")
                {
                    if (duplicateFittingLevel)
                    {
                        DuplicateFittingLevel(hipcConfiguration, hipcConfigurations);
                    }
                    else
                    {
                        hipcConfigurations.Add(hipcConfiguration);
                    }
                }
                else
                {
                    hipcConfigurations.Add(hipcConfiguration);
                }
            }

            return hipcConfigurations;
        }

        /// <summary>
        /// Builds configurations per hardware platform of a style. Platforms with optional
        /// variations get one configuration per unrestricted combination. Platforms without them
        /// get a single configuration from their fixed variations, unless a restriction applies.
        /// </summary>
        private IEnumerable<HipcConfiguration> GetHipcConfigurationsForStyle(InstrumentsTree tree, StyleRelations style, bool onlyOne)
        {
            var hearingDeviceConfigurations = new List<HipcConfiguration>();

            foreach (var hardwarePlatform in style.HardwarePlatforms)
            {
                var fixedVariations = hardwarePlatform.FixedCapabilities().ToList();
                var optionalVariations = hardwarePlatform.OptionalCapabilities().ToList();

                if (optionalVariations.Count > 0)
                {
                    hearingDeviceConfigurations.AddRange(GetHipcConfigurationsForOptionalVariations(tree, style, hardwarePlatform, fixedVariations, optionalVariations, onlyOne));
                }
                else
                {
                    var properties = CreateProperties(style.Style, fixedVariations);
                    // A restricted fixed-only platform is skipped with continue, which also
                    // bypasses the onlyOne break, so the next platform is tried.
                    if (this.PlatformRestrictionApplies(hardwarePlatform, properties))
                    {
                        continue;
                    }
                    else
                    {
                        hearingDeviceConfigurations.Add(GetHipcConfigurationForProperties(tree, style, properties));
                    }
                }

                // With onlyOne, the loop stops after the first platform that was not skipped.
                if (onlyOne)
                {
                    break;
                }
            }

            return hearingDeviceConfigurations;
        }

        /// <summary>
        /// Lazy iterator: for every combination of optional variants, the style, the first fixed
        /// variants and that combination form one property list; restricted lists are skipped.
        /// </summary>
        private IEnumerable<HipcConfiguration> GetHipcConfigurationsForOptionalVariations(InstrumentsTree tree, StyleRelations style, HardwarePlatformRelations hardwarePlatform, List<HipcVariation> fixedVariations, List<HipcVariation> optionalVariations, bool onlyOne)
        {
            foreach (IList<string> powerSetItem in GetPowerSet(optionalVariations))
            {
                List<PropertyBase> properties = CreateProperties(style.Style, fixedVariations);

                for (int i = 0; i < optionalVariations.Count; i++)
                {
                    // powerSetItem[i] holds a variant of optionalVariations[i], because
                    // CreateResultsArray fills the positions in the same order.
                    properties.Add(new StringProperty(optionalVariations[i].Variation, powerSetItem[i]));
                }

                if (this.PlatformRestrictionApplies(hardwarePlatform, properties))
                {
                    continue;
                }
                else
                {
                    yield return GetHipcConfigurationForProperties(tree, style, properties);

                    // With onlyOne, the iterator ends after the first unrestricted combination.
                    if (onlyOne)
                    {
                        break;
                    }
                }
            }
        }

        private HipcConfiguration GetHipcConfigurationForProperties(InstrumentsTree tree, StyleRelations style,
            List<PropertyBase> properties)
        {
            return ToHipcConfiguration(properties, style, tree.InternalInstrumentModel, tree.ReleasePackageVersion);
        }

        /// <summary>
        /// Adds the model name, release version, style category and audiological style from the
        /// tree and style to the variation properties.
        /// </summary>
        private HipcConfiguration ToHipcConfiguration(List<PropertyBase> properties, StyleRelations styleRelations,
            string internalInstrumentModel, Version releasePackageVersion)
        {
            var hipcConfiguration = new HipcConfiguration { Properties = properties.ToArray() };

            hipcConfiguration.SetProperty(new StringProperty(
                "HIPC.InternalInstrumentModel",
                internalInstrumentModel));
            hipcConfiguration.SetProperty(new VersionProperty(
                "ReleasePackageVersion",
                releasePackageVersion));
            hipcConfiguration.SetProperty(new StringProperty(
                "HIPC.StyleCategory",
                styleRelations.StyleCategory));
            hipcConfiguration.SetProperty(new StringProperty(
                "HIPC.AudiologicalStyle",
                styleRelations.AudiologicalStyle));

            return hipcConfiguration;
        }

        /// <summary>
        /// True when, for some restriction, the values of the given properties include every
        /// variant of its illegal combination. A null platform or a platform without restrictions
        /// gives false.
        /// </summary>
        public bool PlatformRestrictionApplies(HardwarePlatformRelations hardwarePlatform, IEnumerable<PropertyBase> properties)
        {
            // Platform restrictions is a list of hip combinations that are selectable but may not work and therefore should be filtered out
            if (hardwarePlatform?.Restrictions is null || !hardwarePlatform.Restrictions.Any())
            {
                return false;
            }

            // Only values are compared and property names are ignored; every property must be a
            // StringProperty, otherwise the cast throws InvalidCastException.
            string[] values = properties.Select(k => ((StringProperty)k).Value).ToArray();

            foreach (HipcRestriction restriction in hardwarePlatform.Restrictions)
            {
                var propertyValues = restriction.IllegalCombination.Select(p => p.Variant);
              
                // Example with placeholder values: properties valued {S, A, T} and an illegal
                // combination {A, T} form a superset, so the restriction applies; {S, A} alone
                // does not.
                if (new HashSet<string>(values).IsSupersetOf(propertyValues))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts with the style and adds the first available variant of each fixed variation, so
        /// each fixed variation needs at least one variant.
        /// </summary>
        private static List<PropertyBase> CreateProperties(string style, IEnumerable<HipcVariation> fixedVariations)
        {
            var properties = new List<PropertyBase>
            {
                new StringProperty("HIPC.Style", style),
            };

            foreach (HipcVariation fixedVariation in fixedVariations)
            {
                properties.Add(
                    new StringProperty(
                        fixedVariation.Variation,
                        fixedVariation.AvailableVariants[0]));
            }

            return properties;
        }

        /// <summary>
        /// Adds one copy of the configuration per available fitting level, each with
        /// HIPC.FittingLevel set; the original is not added, so an empty level list drops the
        /// instrument.
        /// </summary>
        private void DuplicateFittingLevel(HipcConfiguration hipcConfiguration,
											   ICollection<HipcConfiguration> hipcConfigurations)
        {
            foreach (string fittingLevel in
                     hipcModel.GetAvailableFittingLevels(hipcConfiguration.ToHearingDeviceConfiguration()))
            {
                HipcConfiguration geComplete = hipcConfiguration.Copy();

                geComplete.SetProperty(new StringProperty("HIPC.FittingLevel", fittingLevel));

                hipcConfigurations.Add(geComplete);
            }
        }

        /// <summary>
        /// This method returns the PowerSet for a given Hip Variation. Not only does it take a powerset for not null
        /// variants but for null as well. This makes sure we return hip configurations where the null variant is present.
        /// A null variant can sometimes be important.
        /// </summary>
        /// <param name="optionalVariations"></param>
        /// <returns>Returns an enumerable of list of objects. These list of objects represent the constituent elements of the power set.</returns>
        private static IEnumerable<IList<string>> GetPowerSet(IList<HipcVariation> optionalVariations)
        {
            // Enumerates every combination that takes one entry from each variation's
            // AvailableVariants, null entries included, like an odometer whose last position
            // changes fastest. Variations with 2 and 3 variants give 2 × 3 = 6 arrays, and each
            // yielded array is a new instance.
            int optionalVariationsCount = optionalVariations.Count;
            int[] counts = CreateCountsArray(optionalVariations, optionalVariationsCount);
            int[] indices = CreateIndicesArray(optionalVariationsCount);

            // Position being advanced; it starts at the last variation and moves left only while
            // carrying.
            int variationChanged = optionalVariationsCount - 1;
            bool recentlyBacktracked = false;

            while (variationChanged >= 0)
            {
                // Carry: the current position overflowed, so it is reset to 0 and the position to
                // its left is advanced, repeating while that one overflows too. Leaving position 0
                // to the left ends the outer loop.
                if (indices[variationChanged] >= counts[variationChanged])
                {
                    do
                    {
                        indices[variationChanged] = 0;

                        if (--variationChanged < 0)
                        {
                            break;
                        }

                        indices[variationChanged] += 1;

                    } while (indices[variationChanged] >= counts[variationChanged]);

                    recentlyBacktracked = true;
                }
                else
                {
                    // Trace for counts 2 and 3: [0,0], [0,1] and [0,2] are yielded, then [0,3]
                    // carries to [1,0]. After [1,0] is yielded, the position returns to the last
                    // one and [1,1] and [1,2] follow. The final carry runs past position 0 and
                    // enumeration stops.
                    yield return CreateResultsArray(optionalVariations, optionalVariationsCount, indices);

                    //If we recently backtracked and returned an array which had a null at either the end of the array we want to continue giving out configurations for optional
                    //variations which have smaller Available Variants length (and therefore have null in it) before going over to full configurations
                    if (recentlyBacktracked)
                    {
                        // After a carry, variationChanged points at the position that was
                        // advanced; setting it back to the last index makes the fastest position
                        // move again.
                        variationChanged = optionalVariationsCount - 1;
                        recentlyBacktracked = false;
                    }

                    indices[variationChanged] += 1;
                }
            }
        }

        /// <summary>
        /// Number of variants per variation; an index equal to this value means that position has
        /// overflowed.
        /// </summary>
        private static int[] CreateCountsArray(IList<HipcVariation> optionalVariations, int count)
        {
            var countsArray = new int[count];

            for (int index = 0; index < count; index++)
            {
                countsArray[index] = optionalVariations[index].AvailableVariants.Length;
            }

            return countsArray;
        }

        /// <summary>
        /// Starting indices, all zero, so the first combination takes the first variant of each
        /// variation.
        /// </summary>
        private static int[] CreateIndicesArray(int count)
        {
            var indicesArray = new int[count];

            for (int i = 0; i < count; i++)
            {
                indicesArray[i] = 0;
            }

            return indicesArray;
        }

        /// <summary>
        /// Maps the current indices to variant strings in variation order.
        /// </summary>
        private static string[] CreateResultsArray(IList<HipcVariation> optionalVariations, int count, int[] indices)
        {
            var resultArray = new string[count];

            for (int index = 0; index < count; index++)
            {
                resultArray[index] = optionalVariations[index].AvailableVariants[indices[index]];
            }

            return resultArray;
        }

        /// <summary>
        /// Lazy iterator turning configurations into instrument keys for each valid family.
        /// Families in the portfolio use the instruments tree of the model chosen for
        /// releasePackageVersion; others use the session path. Nothing is logged or read until the
        /// result is enumerated.
        /// </summary>
        private IEnumerable<InstrumentKey> GetSelectableInstrumentsImpl(
            IEnumerable<FamilyKey> familyKeyCollection,
            string fittingSessionId,
            InstrumentFilter filter = null,
            bool onlyOne = false,
            Version releasePackageVersion = null)
        {
            if (familyKeyCollection == null)
            {
                // Captures file, line and method of this frame plus the thread name for the error
                // log, then yields nothing.
                var frame = new StackTrace(new StackFrame(true)).GetFrame(0);
                LogError("{0}: familyKey is invalid. file:{1} line:{2} {3}", frame.GetMethod(), frame.GetFileName(), frame.GetFileLineNumber(), Thread.CurrentThread.Name);
                yield break;
            }

            // Null keys and keys with empty names are skipped without logging.
            var selectedFamilies = familyKeyCollection.Where(IsValid);

            foreach (var familyKey in selectedFamilies)
            {
                VersionedModel productModelKey = GetProductModelKey(familyKey.Name, releasePackageVersion);

                // The session path for unknown models ignores both filter and onlyOne.
                var currentlySelectableHis =
                    productModelKey != null
                        ? GetHipcConfigurations(hipcModel.GetAvailableInstruments(productModelKey), fittingSessionId, filter, onlyOne)
                        : GetHipcConfigurations(null, fittingSessionId, null, false);

                foreach (var internalHipcConfiguration in currentlySelectableHis)
                {
                    // Each key wraps its own copy of the configuration, and the family name comes
                    // from the configuration's product model.
                    var hipcConfiguration = internalHipcConfiguration.Copy();

                    var selectableInstrumentKey = new InstrumentKey
                    {
                        InstrumentId = hipcConfiguration,
                        Family = new FamilyKey { Name = internalHipcConfiguration.ProductModel() },
                    };

                    yield return selectableInstrumentKey;
                }
            }
        }

        /// <summary>
        /// Resolves a portfolio model for a family and release. With no version, or for the one
        /// model name checked below with major version 1, the latest release is used. Otherwise the
        /// latest entry with the same major and minor is used, falling back to the latest release
        /// when none exists.
        /// </summary>
        private VersionedModel GetProductModelKey(string familyName, Version releasePackageVersion)
        {
            if (releasePackageVersion == null)
            {
                return GetLatestProductModelKey(familyName);
            }

            if (familyName == "HIPC.InternalInstrumentModel.BelmerexNeptunePro" && releasePackageVersion.Major == 1)
            {
                return GetLatestProductModelKey(familyName);
            }

            var productModelKey = GetLatestReleaseSpecificProductModelKey(familyName, releasePackageVersion);
            if (productModelKey == null)
            {
                return GetLatestProductModelKey(familyName);
            }

            return productModelKey;
        }

        /// <summary>
        /// Yields the selectable instruments of the filter's families that match the family filter;
        /// an empty family key yields nothing.
        /// </summary>
        private IEnumerable<InstrumentKey> GetFilteredInstrumentsImpl(InstrumentFilter familyFilter, string fittingSessionId, InstrumentFilter filter = null, Version releasePackageVersion = null)
        {
            if (!familyFilter.FamilyKey.IsEmpty())
            {
                IEnumerable<InstrumentKey> defaultInstruments =
                    GetSelectableInstrumentsImpl(familyFilter.FamilyKey, fittingSessionId, filter, false, releasePackageVersion);

                foreach (InstrumentKey selectableInstrument in defaultInstruments)
                {
                    if (selectableInstrument.IsInstrumentKeyMatching(familyFilter))
                    {
                        yield return selectableInstrument;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each feature-set collection into an array; FamilyKey is left unset and is filled
        /// in by the caller.
        /// </summary>
        private static FamilyOverview ToOverview(FeatureSet featureSet)
        {
            return new FamilyOverview
            {
                Styles = featureSet.Styles.ToArray(),
                BatterySizes = featureSet.BatterySizes.ToArray(),
                FittingLevels = featureSet.FittingLevels.ToArray(),
                SelectableCapabilities = featureSet.SelectableCapabilities.ToArray(),
                FixedCapabilities = featureSet.FixedCapabilities.ToArray(),
            };
        }

        private static bool IsValid(FamilyKey familyKey)
        {
            return familyKey != null
                   && !string.IsNullOrEmpty(familyKey.Name);
        }

        /// <summary>
        /// Returns null for no candidates and the only candidate for one. With more candidates, the
        /// list is sorted in place by how well capabilities fit the filter's wanted capabilities
        /// before matching, so the caller's list is reordered too.
        /// </summary>
        private InstrumentKey GetDefaultInstrument(List<InstrumentKey> selectableHis, InstrumentFilter filter)
        {
            if (selectableHis.IsEmpty())
            {
                return null;
            }
            else if (selectableHis.Count == 1)
            {
                return selectableHis.First();
            }

            var wantedCapabilities = new SortedSet<string>(filter?.HardwareCapabilities ?? Array.Empty<string>());
            selectableHis.Sort((key1, key2) => key1.SortInstrumentsByCapabilities(key2, wantedCapabilities));

            return FindMatchingInstrument(selectableHis, filter);
        }

        [Jira("PHOEN-44379", "https://jira.example/browse/PHOEN-44379")]
        private InstrumentKey FindMatchingInstrument(List<InstrumentKey> selectableHis,
                                                     InstrumentFilter filter)
        {
            // The first candidate after sorting decides whether the custom-style or the regular
            // default fitting level applies.
            var defaultFittingLevelDefinition = customStyleSelectionEngine.IsCustomStyle(selectableHis.FirstOrDefault().InstrumentId) ? "HIPC.FittingLevel.Level75" : "HIPC.FittingLevel.Level85";

            // Candidates with the filter's first battery size; when the filter gives none, a
            // non-null battery size never equals null and this list stays empty.
            var matchingBatterySizeAndFittingLevels = selectableHis
                                                      .Where(e => e.InstrumentId.BatterySize().Equals(filter.BatterySizes?.FirstOrDefault()))
                                                      .ToList();

            if (matchingBatterySizeAndFittingLevels.Any())
            {
                // Within the battery match, the preference is the filter's first fitting level,
                // then the default level, then the first candidate. Example: no candidate at the
                // filter level but one at the default level selects that one.
                InstrumentKey instrument = matchingBatterySizeAndFittingLevels
                                          .FirstOrDefault(e => e.InstrumentId.FittingLevel().Equals(filter.FittingLevels?.FirstOrDefault()))
                                           ?? matchingBatterySizeAndFittingLevels.FirstOrDefault(e => e.InstrumentId.FittingLevel().Equals(defaultFittingLevelDefinition));

                if (instrument is null)
                {
                    instrument = matchingBatterySizeAndFittingLevels.FirstOrDefault();
                }

                return instrument;
            }

            // Without a battery match, a default battery size is derived from the candidates and
            // the filter, and the same level preference runs on that group.
            string batterySize = selectableHis.GetDefaultBatterySize(filter);

            var  matchingBatterySize = selectableHis.Where(p => p.InstrumentId.BatterySize()
                                                                 .Equals(batterySize)).ToList();

            if (matchingBatterySize.Any())
            {
                InstrumentKey instrument = matchingBatterySize.FirstOrDefault(e => e.InstrumentId.FittingLevel().Equals(filter.FittingLevels?.FirstOrDefault()))
                                         ?? matchingBatterySize.FirstOrDefault(e => e.InstrumentId.FittingLevel().Equals(defaultFittingLevelDefinition));

                if (instrument is null)
                {
                    instrument = matchingBatterySize.FirstOrDefault();
                }

                return instrument;
            }

            // When no candidate has either battery size, the first candidate in sorted order is
            // used.
            return selectableHis.FirstOrDefault();
        }

        /// <summary>
        /// Highest ReleasePackageVersion among portfolio entries with this model name; null when
        /// the name is not in the portfolio.
        /// </summary>
        private VersionedModel GetLatestProductModelKey(string name)
        {
            string internalInstrumentModel = name;

            return hipcModel.GetAvailablePortfolio()
                .Where(e => e.InternalInstrumentModel == internalInstrumentModel)
                .OrderBy(e => e.ReleasePackageVersion)
                .LastOrDefault();
        }

        /// <summary>
        /// Same as the latest lookup, but limited to entries whose major and minor match the
        /// requested release, so 2.3 picks the highest 2.3.x entry.
        /// </summary>
        private VersionedModel GetLatestReleaseSpecificProductModelKey(string name, Version releasePackageVersion)
        {
            return hipcModel.GetAvailablePortfolio()
                .Where(e => e.InternalInstrumentModel == name && e.ReleasePackageVersion.Major == releasePackageVersion.Major && e.ReleasePackageVersion.Minor == releasePackageVersion.Minor)
                .OrderBy(e => e.ReleasePackageVersion)
                .LastOrDefault();
        }

        /// <summary>
        /// One earpiece node with the lower and upper curves read for the given constant key pair.
        /// </summary>
        private EarpieceNode GetFittingRanges(HipcConfiguration instrument, string instrumentEarpiece, string[] constants)
        {
            var earpieceNode = new EarpieceNode { Values = new[] { instrumentEarpiece } };
            earpieceNode.FittingRange = new FittingRange
            {
                LowerLimit = GetFittingRangePoints(constants[0], instrument),
                UpperLimit = GetFittingRangePoints(constants[1], instrument),
            };

            return earpieceNode;
        }

        private Point[] GetFittingRangePoints(string key, HipcConfiguration instrument)
        {
            var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
            // The constants lookup is gated on the configuration's bandwidth variant, so the curve
            // matches the instrument's bandwidth.
            SelectionGate[] selectionGates =
                new SelectionGate[]
                {
                    new SelectionGateString
                    {
                        Name = "FVM.BandWidth",
                        Value = variabilityModel.GetVariant(hearingDeviceConfiguration, "FVM.BandWidth"),
                    },
                };
            Spectrum constraints =
                constantsModel.GetConstant<double[][]>(key, hearingDeviceConfiguration, selectionGates).ToSpectrum();

            // Frequencies and values are paired by index, so unequal lengths give an empty curve
            // after a warning.
            if (constraints.Frequencies.Length != constraints.Values.Length)
            {
                LogWarning("Spectrum frequencies and values have different lengths");
                return Array.Empty<Point>();
            }
            else
            {
                var length = constraints.Frequencies.Length;
                var points = new Point[length];

                for (int i = 0; i < length; i++)
                {
                    // Each point pairs a frequency (X) with the limit value (Y) at the same index.
                    points[i] = new Point { X = constraints.Frequencies[i], Y = constraints.Values[i] };
                }

                return points;
            }
        }

        /// <summary>
        /// Seeds the result with the first node. Each later node is folded into an existing node
        /// whose earpiece array has the same length and contains all of its earpieces, by appending
        /// its level values; otherwise it is added as a new node. The input must hold at least one
        /// node.
        /// </summary>
        private static FittingLevelNode[] MergeFittingLevelNodes(FittingLevelNode[] fittingLevelNodes)
        {
            var fittingLevelNodesSetup = new List<FittingLevelNode> { fittingLevelNodes[0] };

            for (int i = 1; i < fittingLevelNodes.Length; i++)
            {
                var currentNode = fittingLevelNodes[i];

                var existingNode = fittingLevelNodesSetup.SingleOrDefault(p =>
                    p.Earpieces.Length == currentNode.Earpieces.Length
                    && p.Earpieces.All(r => currentNode.Earpieces.Contains(r)));

                if (existingNode != null)
                {
                    // Values is replaced on the existing node object, so the merged node keeps
                    // every level that shares its earpiece layout.
                    existingNode.Values = existingNode.Values.Concat(currentNode.Values).ToArray();
                }
                else
                {
                    fittingLevelNodesSetup.Add(currentNode);
                }
            }

            return fittingLevelNodesSetup.ToArray();
        }

        /// <summary>
        /// Same folding as for fitting levels, but nodes are merged when their FittingRange objects
        /// are equal, collecting the earpiece names that share one range.
        /// </summary>
        private static EarpieceNode[] MergeEarpieceNodes(EarpieceNode[] earpieceNodes)
        {
            var earpieceNodesSetup = new List<EarpieceNode> { earpieceNodes[0] };

            for (int i = 1; i < earpieceNodes.Length; i++)
            {
                var currentNode = earpieceNodes[i];

                var existingNode = earpieceNodesSetup.SingleOrDefault(p =>
                    p.FittingRange.Equals(currentNode.FittingRange));

                if (existingNode != null)
                {
                    existingNode.Values = existingNode.Values.Concat(currentNode.Values).ToArray();
                }
                else
                {
                    earpieceNodesSetup.Add(currentNode);
                }
            }

            return earpieceNodesSetup.ToArray();
        }

        /// <summary>
        /// Disabled and unknown states are not detectable, while Active and Undetectable are.
        /// DelayedActivation asks the model to activate now and uses its answer, and an
        /// ArgumentException counts as disabled.
        /// </summary>
        private bool IsDetectable(HipcConfiguration selectionInstrument)
        {
            try
            {
                HearingDeviceConfiguration hearingDeviceConfiguration = selectionInstrument.ToHearingDeviceConfiguration();

                switch (hipcModel.GetActivationState(hearingDeviceConfiguration))
                {
                    case ActivationState.Disabled:
                        return false;

                    case ActivationState.Active:
                    case ActivationState.Undetectable:
                        return true;

                    case ActivationState.DelayedActivation:
                        return hipcModel.TryDelayedActivate(hearingDeviceConfiguration);

                    default:
                        return false;
                }
            }
            catch (ArgumentException)
            {
                this.Log()?.Warn($"Unknown instrument activation state. It is treated as disabled by default.");
                return false;
            }
        }

        /// <summary>
        /// Assigns each fitting level offered by the style to the first platform, in preference
        /// order, that lists it, then builds one default configuration per level. The Select is
        /// lazy, so configurations are built only when the result is enumerated.
        /// </summary>
        private IEnumerable<HipcConfiguration> CreateDefaultInstrumentForEachFittingLevel(VersionedModel productModel,
            StyleRelations styleRelations)
        {
            var fittingLevelAvailability = new Dictionary<string, HardwarePlatformRelations>();

            // Higher-scored platforms come first, so a level offered by several platforms goes to
            // the most preferred one.
            foreach (var platform in SortByPreference(styleRelations.HardwarePlatforms))
            {
                foreach (var availableVariations in platform.AvailableVariations.Where(x => x.Variation == "HIPC.FittingLevel"))
                {
                    foreach (var fittingLevelAvailable in availableVariations.AvailableVariants)
                    {
                        if (!fittingLevelAvailability.ContainsKey(fittingLevelAvailable))
                        {
                            fittingLevelAvailability[fittingLevelAvailable] = platform;
                        }
                    }
                }
            }

            return fittingLevelAvailability.Select(
                x => CreateHipcConfigurationForFittingLevel(productModel, styleRelations, x.Value, x.Key));
        }

        /// <summary>
        /// With optional variations, combinations are tried in relevance order and the first that
        /// carries the requested fitting level without a restriction is kept. If no combination
        /// passes, the loop ends with properties holding the last combination tried. Without
        /// optional variations, the fixed variants alone are used.
        /// </summary>
        private HipcConfiguration CreateHipcConfigurationForFittingLevel(VersionedModel model, StyleRelations styleRelations,
            HardwarePlatformRelations hardwareRelations, string fittingLevel)
        {
            var fixedVariations = hardwareRelations.FixedCapabilities().ToList();
            var optionalVariations = hardwareRelations.OptionalCapabilities().ToList();

            List<PropertyBase> properties = null;

            if (optionalVariations.Count > 0)
            {
                var powerSets = GetPowerSet(optionalVariations).ToList();

                var baseProperties = CreateProperties(styleRelations.Style, fixedVariations);

                // The relevance order decides which valid combination is taken when several carry
                // the requested fitting level.
                powerSets.SortByRelevance();
                foreach (var powerSetItem in powerSets)
                {
                    // Each attempt starts from a fresh copy of the base properties so earlier
                    // combinations do not accumulate.
                    properties = baseProperties.ToList();

                    for (int i = 0; i < optionalVariations.Count; i++)
                    {
                        properties.Add(new StringProperty(optionalVariations[i].Variation, powerSetItem[i]));
                    }

                    // See if this configuration is ok for the given model, style and fitting level
                    if (properties.OfType<StringProperty>().Any(p => p.Name == "HIPC.FittingLevel" && p.Value == fittingLevel)
                        && this.PlatformRestrictionApplies(hardwareRelations, properties) == false)
                    {
                        break;
                    }
                }
            }
            else
            {
                properties = CreateProperties(styleRelations.Style, fixedVariations);
            }

            // properties stays null only when no combination was produced at all, which throws
            // here.
            if (properties.IsNullOrEmpty())
            {
                throw new InvalidOperationException("Invalid instrument properties");
            }

            return ToHipcConfiguration(properties, styleRelations,
                model.InternalInstrumentModel, model.ReleasePackageVersion);
        }

        /// <summary>
        /// Sorts by descending platform score; lists with fewer than two platforms are returned as
        /// they are.
        /// </summary>
        private IEnumerable<HardwarePlatformRelations> SortByPreference(IEnumerable<HardwarePlatformRelations> platforms)
        {
            var platformList = platforms.ToList();

            if (platformList.Count < 2)
            {
                return platformList;
            }

            platformList.Sort((hp1, hp2) => this.CalculatePlatformScore(hp2).CompareTo(this.CalculatePlatformScore(hp1)));

            return platformList;
        }

        /// <summary>
        /// Score 1 when the radio variation offers the specific NL4 variant checked here and some
        /// variation offers the WirelessRF "No" variant; every other platform scores 0.
        /// </summary>
        private int CalculatePlatformScore(HardwarePlatformRelations hp)
        {
            var nearlinkRadioVariation = hp.AvailableVariations.FirstOrDefault(x => x.Variation == "HIPC.NearlinkRadio");

            if (nearlinkRadioVariation != null && nearlinkRadioVariation.AvailableVariants.Contains("HIPC.NearlinkRadio.NL4"))
            {
                if (hp.AvailableVariations.Any(x => x.AvailableVariants.Contains("HIPC.WirelessRF.No")))
                    return 1;
            }

            return 0;
        }

        /// <summary>
        /// Returns the sensor that the public query methods dispose at the end of their using
        /// blocks; Log() must return an ISensorLogging, otherwise the cast throws.
        /// </summary>
        private IDisposable CreatePerformanceSensor(string description)
        {
            return ((ISensorLogging)this.Log()).CreatePerformanceSensor("InstrumentSelection", description);
        }

        /// <summary>
        /// Replaces the key's configuration with the branded instrument the model builds from its
        /// product model, full release version and properties; a null key is ignored.
        /// </summary>
        private void UpdateHipcConfiguration(InstrumentKey instrumentKey)
        {
            if (instrumentKey != null)
            {
                var updatedProperties =
                    hipcModel.CreateBrandedInstrument(
                        instrumentKey.InstrumentId.ProductModel(),
                        instrumentKey.InstrumentId.ReleasePackageVersionFull(),
                        instrumentKey.InstrumentId.ToPropertyDictionary());

                instrumentKey.InstrumentId = updatedProperties.ToHipcConfiguration();
            }
        }

        /// <summary>
        /// Groups the portfolio by model name and keeps the first entry of each group in portfolio
        /// order, not necessarily the latest release.
        /// </summary>
        private List<VersionedModel> GetProductModels()
        {
            var productModels = hipcModel.GetAvailablePortfolio()
                .GroupBy(e => e.InternalInstrumentModel)
                .Select(g => g.First())
                .ToList();
            return productModels;
        }

        private void LogWarning(string message, params object[] args)
        {
            this.Log()?.Info(message, new object[] { args });
        }

        private void LogError(string message, params object[] args)
        {
            this.Log()?.Error(message, new object[] { args });
        }
    }
}
