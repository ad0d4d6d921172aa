/*
 * Sits in front of the instrument selection service and keeps the answers to four catalog queries
 * in a shared cache accessor, while every other call goes straight through. Each cached method
 * follows the same path: ask the accessor, return on a hit, and otherwise call the wrapped service
 * and store its answer when it is not null. The cached entries are only read and added here, never
 * removed.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// The caching front of the instrument selection support: the session-independent catalog queries
    /// (families, family overviews, filtered feature overviews, the instrument with the highest fitting
    /// level) are answered from the cache accessor once asked; every other call goes to the wrapped
    /// service ("ServiceWrapperForCache").
    /// </summary>
    [Export(typeof(IInstrumentSelectionSupport), IsSingleton = true)]
    internal sealed class InstrumentSelectionSupportCached : CachedServiceBase<IInstrumentSelectionSupport>, IInstrumentSelectionSupport, ILoggable
    {
        /// <summary>
        /// Shared store of the cached answers. This class only looks entries up and adds them.
        /// </summary>
        private readonly IInstrumentSelectionSupportCacheAccessor cache;

        /// <summary>
        /// The logging parameter is optional and defaults to null, so Logging can be null and must
        /// be checked before use.
        /// </summary>
        [ImportingConstructor]
        public InstrumentSelectionSupportCached([Instance("ServiceWrapperForCache")] Lazy<IInstrumentSelectionSupport> service,
            IInstrumentSelectionSupportCacheAccessor cache,
            [Instance(IsOptional = true)] ILogging<InstrumentSelectionSupportCached> logging = null)
            : base(service)
        {
            this.cache = cache;
            Logging = logging;
        }

        public ILogging Logging { get; }

        public ProductFamily[] GetFamilies()
        {
            // Hit path: the wrapped service is not called at all.
            if (cache.GetFamiliesCache(out var families))
            {
                return families;
            }

            families = Service.GetFamilies();
            // Null answers are not stored, so while the service keeps returning null, every call
            // goes to it again.
            if (families != null)
            {
                cache.AddFamiliesCache(families);
            }

            return families;
        }

        public FamilyOverview GetFamilyOverview(string fittingSessionId, FamilyKey family)
        {
            // The cache key is the family alone, and fittingSessionId reaches the service only on
            // a miss. A later session asking for the same family therefore gets the overview
            // stored for the first one.
            if (cache.GetFamilyOverviewCache(family, out var overview))
            {
                return overview;
            }

            overview = Service.GetFamilyOverview(fittingSessionId, family);
            if (overview != null)
            {
                cache.AddFamilyOverviewCache(family, overview);
            }

            return overview;
        }

        public FilterResult GetFilteredFeatureOverview(string fittingSessionId, InstrumentFilter filter)
        {
            // Keyed by the filter alone; whether two filters count as the same key is decided by
            // the accessor.
            if (cache.GetFilteredFeatureOverviewCache(filter, out var result))
            {
                return result;
            }

            result = Service.GetFilteredFeatureOverview(fittingSessionId, filter);
            if (result != null)
            {
                cache.AddFilteredFeatureOverviewCache(filter, result);
            }

            return result;
        }

        public InstrumentKey GetInstrumentWithMaxFittingLevel(string fittingSessionId, FamilyKey family, string style)
        {
            // Looked up by family and style; the session id again plays no part in the key.
            if (cache.GetInstrumentWithMaxFittingLevel(family, style, out var instrument))
            {
                return instrument;
            }

            instrument = Service.GetInstrumentWithMaxFittingLevel(fittingSessionId, family, style);
            // Stores only when both the answer and the family are non-null. With a null family,
            // the answer is still returned but is asked from the service again on the next call.
            if (instrument != null && family != null)
            {
                cache.AddInstrumentWithMaxFittingLevelCache(family, style, instrument);
            }

            return instrument;
        }

        /// <summary>
        /// From here on nothing is cached: each call reaches the wrapped service every time. Calls
        /// such as SetSerialNumber and ActivateDeactivateInstruments leave the entries stored above
        /// as they are.
        /// </summary>
        public Version GetLatestReleasePackageVersion(HipcConfiguration instrument) => Service.GetLatestReleasePackageVersion(instrument);

        public InstrumentKey[] GetSelectableInstruments(string fittingSessionId, FamilyKey family) => Service.GetSelectableInstruments(fittingSessionId, family);

        public Sideable<InstrumentSummary> GetSideableInstrumentSummary(InstrumentKey instrumentKey) => Service.GetSideableInstrumentSummary(instrumentKey);

        public CofittableStatus AreCofittable(InstrumentKey instrument1, InstrumentKey instrument2) => Service.AreCofittable(instrument1, instrument2);

        public bool InstrumentWillBeUpdated(string fittingSessionId, InstrumentKey instrument, StrictSide side) => Service.InstrumentWillBeUpdated(fittingSessionId, instrument, side);

        public FittingRangeData[] GetFittingRanges(HipcConfiguration instrument) => Service.GetFittingRanges(instrument);

        public ActivateInstrumentsResult ActivateDeactivateInstruments(string activationCode) => Service.ActivateDeactivateInstruments(activationCode);

        public string[] GetInstrumentCapabilities(HipcConfiguration hipcConfiguration) => Service.GetInstrumentCapabilities(hipcConfiguration);

        public DevelopmentModelConflictDetails GetInstrumentConflictDetails(HipcConfiguration instrument) => Service.GetInstrumentConflictDetails(instrument);

        public bool IsDevelopmentModel(HipcConfiguration hipcConfiguration) => Service.IsDevelopmentModel(hipcConfiguration);

        /// <summary>
        /// The default null for fittingLevel is passed on as is; which level that selects is up to
        /// the service.
        /// </summary>
        public double GetFittingLevelValue(HipcConfiguration instrumentKey, string fittingLevel = null) => Service.GetFittingLevelValue(instrumentKey, fittingLevel);

        public bool HasPowerFittingLevel(HipcConfiguration instrument) => Service.HasPowerFittingLevel(instrument);

        public bool HasSuperPowerFittingLevel(HipcConfiguration instrument) => Service.HasSuperPowerFittingLevel(instrument);

        public string[] GetAvailableFittingLevels(HipcConfiguration instrument) => Service.GetAvailableFittingLevels(instrument);

        public void SetSerialNumber(string fittingSessionId, string serialNumber, StrictSide side) => Service.SetSerialNumber(fittingSessionId, serialNumber, side);

        public bool IsDetectableOnly(HipcConfiguration instrument) => Service.IsDetectableOnly(instrument);

        public bool AreInstrumentsInTheSameFamilyGroup(string internalInstrumentModel1, string internalInstrumentModel2) => Service.AreInstrumentsInTheSameFamilyGroup(internalInstrumentModel1, internalInstrumentModel2);

        public PricePointsCompatibilityStatus CheckPricePointsCompatibility(InstrumentKey instrument1, InstrumentKey instrument2) => Service.CheckPricePointsCompatibility(instrument1, instrument2);
    }
}
