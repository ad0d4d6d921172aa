/*
 * Decides, per event type, whether an office callback should be dropped instead of published. A
 * map built in the constructor ties event types to predicates, and any type without an entry
 * passes. Both mapped types share one predicate that blocks only outside standalone mode and while
 * the catalog's data-loaded condition is false. The predicate runs on every query, so the answer
 * follows the catalog's current state.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICallbackFilter), IsSingleton = true)]
    public class OfficeSystemCallbackFilter : ICallbackFilter, ILoggable
    {
        private readonly IConditionCatalog conditionCatalog;
        private readonly Lazy<ILogging<OfficeSystemCallbackFilter>> logging;
        /// <summary>
        /// Keyed by the exact event type, so no other event type, derived or not, picks up an
        /// entry.
        /// </summary>
        private readonly Dictionary<Type, Func<bool>> filterMap;

        public ILogging Logging
        {
            get { return logging?.Value; }
        }

        [ImportingConstructor]
        public OfficeSystemCallbackFilter(IConditionCatalog conditionCatalog,
            [Instance(IsOptional = true)] Lazy<ILogging<OfficeSystemCallbackFilter>> logging = null)
        {
            this.conditionCatalog = conditionCatalog;
            this.logging = logging;

            this.filterMap = new Dictionary<Type, Func<bool>>
            {
                {typeof(OfficeClientChangedEvent), IsNoahModeButNoahDataNotLoaded},
                {typeof(NewAudiogramAvailableEvent), IsNoahModeButNoahDataNotLoaded}
            };
        }

        public bool ShouldStopPropagation<TEvent>() where TEvent : PhoenixEvent<TEvent>
        {
            if (filterMap.TryGetValue(typeof(TEvent), out var predicate))
            {
                return predicate();
            }

            // return false by default. i.e. event will be propagated
            return false;
        }

        /// <summary>
        /// If not standalone and the data-loaded condition is false, the result is true and the
        /// event is blocked. In standalone mode the result is false whatever the data state.
        /// </summary>
        private bool IsNoahModeButNoahDataNotLoaded()
        {
            if (IsStandalone())
            {
                return false; // not blocked in standalone mode
            }

            return !conditionCatalog.IsTrue("NoahDataLoaded", null);
        }

        private bool IsStandalone()
        {
            // A missing condition is logged as an error and treated as not standalone, which
            // leaves the blocking decision to the data-loaded check alone.
            if (conditionCatalog.TryGetCondition("IsStandalone", out var conditionFunc))
            {
                return conditionFunc(null);
            }

            this.Log().Error("IsStandalone condition not registered. IsStandalone might return fake false value.");
            return false;
        }
    }
}
