/*
 * Delays and merges response-change notifications before passing them on, and fans
 * cache-invalidation requests out to two caches. Each ResponseChanged call stores its curves in a
 * shared collector keyed by session. After 250 ms it asks the collector for the merged data for
 * that session and forwards the result to the wrapped broker only if it is non-null. CacheBroker
 * resolves its two lazily injected brokers on first use and calls the application cache before the
 * business tier facade cache.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
	[Export("FittingEngineAggregating", typeof(IFittingEngineEventBroker), IsSingleton = true)]
	public sealed class AggregatingFittingEngineEventBroker : WrappedEventBroker
	{
		/// <summary>
		/// One collector serves every session, because the broker is a singleton; calls keep their
		/// data apart by fittingSessionId.
		/// </summary>
		private readonly ResponseChangedEventDataCollector responseChangedDataCollector = new ResponseChangedEventDataCollector();

		[ImportingConstructor]
		public AggregatingFittingEngineEventBroker([Instance("FittingEngineCacheSupport")]
		                                           IFittingEngineEventBroker wrapped) : base(wrapped)
		{
		}

		public override void ResponseChanged(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves)
		{
			responseChangedDataCollector.AddEventData(fittingSessionId, changedCurves);

			// The continuation runs on a thread-pool thread, so the caller returns at once and the
			// forwarding happens later, on another thread.
			Task.Delay(250).ContinueWith(t =>
			{
				var data = responseChangedDataCollector.MergeAndGetEventData(fittingSessionId);
				if (data != null)
				{
					// The wrapped broker is the "FittingEngineCacheSupport" instance, which
					// ApplicationCacheController exports, so the merged data reaches the cache
					// invalidation there.
					base.ResponseChanged(fittingSessionId, data);
				}
			});
		}
	}

	[Export(typeof(ICacheBroker), IsSingleton = true)]
	public class CacheBroker : ICacheBroker
	{
		private readonly Lazy<ICacheBroker> applicationCache;
		private readonly Lazy<ICacheBroker> businessTierFacadeCache;

		[ImportingConstructor]
		public CacheBroker([Instance("ApplicationCache")]
		                   Lazy<ICacheBroker> applicationCache,
			[Instance("BusinessTierFacadeCache")]
			Lazy<ICacheBroker> businessTierFacadeCache)
		{
			this.applicationCache = applicationCache;
			this.businessTierFacadeCache = businessTierFacadeCache;
		}			
	
		public void InvalidateCacheRequested(string fittingSessionId)
		{
			applicationCache.Value.InvalidateCacheRequested(fittingSessionId);
			businessTierFacadeCache.Value.InvalidateCacheRequested(fittingSessionId);
		}
	}
}
