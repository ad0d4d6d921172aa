/*
 * Single shared cache for instrument-selection results: family overviews, filtered feature
 * overviews keyed through FilterComparer, the instrument with the highest fitting level per family
 * and style, and the family list. Values are cloned when stored and again when returned, so
 * callers never hold the instances kept in the cache. Adds use TryAdd, so the first value stored
 * for a key stays until invalidation. None of the data is per session, so every Invalidate
 * overload clears all four caches.
 */
using System;
using System.Collections.Concurrent;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
	[Export(typeof(IInstrumentSelectionSupportCacheAccessor), typeof(IApplicationCacheDataAccessor), IsSingleton = true)]
	internal class InstrumentSelectionSupportCacheAccessor : IInstrumentSelectionSupportCacheAccessor, IApplicationCacheDataAccessor
	{
		#region Caching
		
		/// <summary>
		/// Keyed by the family name, a dot and the style id, as built by
		/// GetKeyForInstrumentWithMaxFittingLevel.
		/// </summary>
		private readonly ConcurrentDictionary<string, InstrumentKey> instrumentsWithMaxFittingLevel = new ConcurrentDictionary<string, InstrumentKey>();
		
		private readonly ConcurrentDictionary<FamilyKey, FamilyOverview> familyOverviewCache =
			new ConcurrentDictionary<FamilyKey, FamilyOverview>();
		private readonly ConcurrentDictionary<InstrumentFilter, FilterResult> familyFeatureOverviewCache =
			new ConcurrentDictionary<InstrumentFilter, FilterResult>(new FilterComparer());
		/// <summary>
		/// Null means nothing is cached; it is a plain field, so it is read once into a local
		/// before use.
		/// </summary>
		private ProductFamily[] familiesCached;

		public void AddFamilyOverviewCache(FamilyKey family, FamilyOverview overview)
		{
			// The key is cloned too, so a caller later changing its FamilyKey cannot alter the
			// stored key; an existing key keeps its old value.
			familyOverviewCache.TryAdd(family.Clone(), overview.Clone());
		}

		public bool GetFamilyOverviewCache(FamilyKey family, out FamilyOverview familyOverview)
		{
			FamilyOverview cached;
			if (familyOverviewCache.TryGetValue(family, out cached))
			{
				familyOverview = cached.Clone();
				return true;
			}
			familyOverview = null;
			return false;
		}

		public void AddFilteredFeatureOverviewCache(InstrumentFilter filter, FilterResult overview)
		{
			familyFeatureOverviewCache.TryAdd(filter.Clone(), overview.Clone());
		}

		public bool GetFilteredFeatureOverviewCache(InstrumentFilter filter, out FilterResult featureOverviewCached)
		{
			FilterResult cached;
			if (familyFeatureOverviewCache.TryGetValue(filter, out cached))
			{
				featureOverviewCached = cached.Clone();
				return true;
			}
			featureOverviewCached = null;
			return false;
		}

		public bool GetFamiliesCache(out ProductFamily[] families)
		{
			// Reading into a local keeps the null check and the clone on the same array even if
			// Invalidate sets the field to null in between.
			var cached = familiesCached;	
			if (cached == null)
			{
				families = null;
				return false;
			}
			// Array.Clone is shallow: the caller gets a new array holding the same ProductFamily
			// objects.
			families = (ProductFamily[]) cached.Clone();
			return true;
		}

		public void AddFamiliesCache(ProductFamily[] families)
		{
			familiesCached = (ProductFamily[]) families.Clone();
		}

		public void Invalidate()
		{
			familyOverviewCache.Clear();
			familyFeatureOverviewCache.Clear();
			instrumentsWithMaxFittingLevel.Clear();
			familiesCached = null;
		}

		public bool GetInstrumentWithMaxFittingLevel(FamilyKey family, string styleId, out InstrumentKey instrument)
		{
			InstrumentKey instrumentKey;
			if (instrumentsWithMaxFittingLevel.TryGetValue(GetKeyForInstrumentWithMaxFittingLevel(family, styleId), out instrumentKey))
			{
				instrument = instrumentKey.Clone();
				return true;
			}
			instrument = null;
			return false;
		}

		public void AddInstrumentWithMaxFittingLevelCache(FamilyKey family, string styleId, InstrumentKey instrument)
		{
			// The instrument and family must not be null, while a null styleId is accepted and
			// just yields the family name followed by a dot as the key.
			if (instrument == null)
			{
				throw new ArgumentNullException(nameof(instrument), "Cannot cache null instrument");
			}

			if (family == null)
			{
				throw new ArgumentNullException(nameof(family), "Family cannot be null");
			}
			instrumentsWithMaxFittingLevel.TryAdd(GetKeyForInstrumentWithMaxFittingLevel(family, styleId), instrument.Clone());
		}

		private string GetKeyForInstrumentWithMaxFittingLevel(FamilyKey key, string styleId)
		{
			return key.Name + "." + styleId;
		}

		#endregion

		/// <summary>
		/// The session id is ignored, because the cached data is shared by all sessions.
		/// </summary>
		public void Invalidate(string fittingSessionId)
		{
			Invalidate();
		}

		/// <summary>
		/// The session id and sides are ignored and the whole cache is cleared.
		/// </summary>
		public void Invalidate(string fittingSessionId, StrictSide[] sides)
		{
			Invalidate();
		}
	}
}
