/*
 * Declares a cache accessor for instrument-selection lookups. Each cached kind has a bool Get with
 * an out value and a matching Add that stores it. Keys are a family, a filter, a family plus a
 * style id, or nothing for the families list.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

    internal interface IInstrumentSelectionSupportCacheAccessor : IApplicationCacheDataAccessor
    {
        bool GetFamilyOverviewCache(FamilyKey family, out FamilyOverview familyOverview);

        void AddFamilyOverviewCache(FamilyKey family, FamilyOverview overview);

        bool GetFilteredFeatureOverviewCache(InstrumentFilter filter, out FilterResult featureOverviewCached);

        void AddFilteredFeatureOverviewCache(InstrumentFilter filter, FilterResult overview);

        bool GetFamiliesCache(out ProductFamily[] families);

        void AddFamiliesCache(ProductFamily[] families);

        bool GetInstrumentWithMaxFittingLevel(FamilyKey family, string styleId, out InstrumentKey instrument);

        void AddInstrumentWithMaxFittingLevelCache(FamilyKey family, string styleId, InstrumentKey instrument);

        /// <summary>
        /// Takes no key, unlike every Add and Get here, so it cannot name a single entry to drop.
        /// </summary>
        void Invalidate();
    }
}
