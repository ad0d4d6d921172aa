/*
 * Coordinates a set of lockable office event handlers in response to office lockable events. Once
 * Initialize has subscribed, Lock, Unlock, ClearCache and ProcessCachedEvent requests arrive on
 * the main thread. Each request is applied to the handlers that accept at least one event type in
 * its filter, or to all handlers when the filter is null, normally in ascending priority order.
 * For unlock and cached-event processing, an override-priority handler with a pending handler
 * takes precedence: every other handler has its cache cleared, and only that handler is unlocked
 * or processes its cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// OfficeEvent locker
    /// </summary>
    [Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
    internal class OfficeEventHandlerLocker : IBusinessLogicEventHandler, ILoggable
    {
        [ImportingConstructor]
        public OfficeEventHandlerLocker(Lazy<IEnumerable<ILockableOfficeHandler>> lockInstances,
            Lazy<IEventAggregator> eventAggregator, [Instance(IsOptional = true)] Lazy<ILogging<OfficeEventHandlerLocker>> logging = null)
        {
            // Handlers, aggregator and logging are held lazily and resolved only on first use.
            this.EventAggregator = eventAggregator;
            this.logging = logging;
            this.Lockers = lockInstances;
        }

        private Func<FittingContext> CurrentContext { get; set; }

        private Lazy<IEnumerable<ILockableOfficeHandler>> Lockers { get; }

        private Lazy<IEventAggregator> EventAggregator { get; }

        /// <summary>
        /// Only one instance can have priority zero. This
        /// is the preferred instance that is also given priority in times of lock.
        /// </summary>
        private ILockableOfficeHandler OverridePriorityHandler
        {
            get
            {
                // Null when no override-priority handler has a pending handler; if several
                // qualify, the first in enumeration order wins.
                return this.Lockers.Value.Where(x => x.LockableOfficePriority == LockableOfficePriority.OverridePriorityHandler).
                    Where(locker => locker.HasPendingHandler).
                    FirstOrDefault();
            }
        }

        /// <summary>
        /// Basic Gets the <see cref="ILogging"/> value.
        /// </summary>
        public ILogging Logging
        {
            get
            {
                // Null when no logging was injected, because the parameter is optional.
                return this.logging?.Value;
            }
        }

        /// <summary>
        /// Contextual setup.
        /// </summary>
        /// <param name="fittingContext">Contextual information.</param>
        public void Initialize(Func<FittingContext> fittingContext)
        {
            CurrentContext = fittingContext;

            // Office lockable events are not handled until this subscription is made.
            this.EventAggregator.Value.Subscribe<NoahOfficeLockableEvent>(OnNoahOfficeLockable, EventThread.MainThread);
        }

        /// <summary>
        /// Action to be taken when the office lockable event occurs.
        /// </summary>
        /// <param name="officeLockableEvent">The office event.</param>
        private void OnNoahOfficeLockable(NoahOfficeLockableEvent officeLockableEvent)
        {
            if (this.Log().IsDebugEnabled)
            {
                // Built only when debug logging is on; a null filter is reported as "all" because
                // IsApplicable treats it as matching every handler.
                var events = officeLockableEvent.EventFilter == null ? "all" : string.Join(",", officeLockableEvent.EventFilter);
                this.Log().Debug($"{nameof(NoahOfficeLockableEvent)} handling: {officeLockableEvent.NoahEventAction}, applicable to: {events}");
            }

            switch (officeLockableEvent.NoahEventAction)
            {
                case NoahEventAction.Unlock:
                    this.OrganizedUnlock(officeLockableEvent.EventFilter);
                    break;
                case NoahEventAction.Lock:
                    this.Lock(officeLockableEvent.EventFilter);
                    break;
                case NoahEventAction.ClearCache:
                    this.ClearCache(officeLockableEvent.EventFilter);
                    break;
                case NoahEventAction.ProcessCachedEvent:
                    this.OrganizedProcessCachedEvent(officeLockableEvent.EventFilter);
                    break;
                default:
                    // Any action value outside the four handled ones throws from this handler.
                    throw new NotSupportedException($"Noah Event Action: {officeLockableEvent.NoahEventAction} is not supported.");
            }
        }

        /// <summary>
        /// Lock all valid office lockables.
        /// </summary>
        /// <param name="applicableEvents">Applicable eventtypes.</param>
        private void Lock(NoahEventType[] applicableEvents)
        {
            // Lock in priority order
            foreach (ILockableOfficeHandler locker in this.Lockers.Value.OrderBy(x => x.LockableOfficePriority))
            {
                // OrderBy sorts by the enum's underlying value and is stable, so handlers with
                // equal priority keep their enumeration order.
                if (this.IsApplicable(locker, applicableEvents))
                {
                    locker.Lock();
                }
            }
        }

        /// <summary>
        /// Handle any finished action, pending or not.
        /// </summary>
        /// <param name="applicableTypes">Applicable eventtypes.</param>
        private void OrganizedProcessCachedEvent(NoahEventType[] applicableTypes)
        {
            // The override handler takes over only when it exists and the filter applies to it;
            // otherwise every applicable handler processes its cache in priority order.
            ILockableOfficeHandler locker = this.OverridePriorityHandler;

            if (locker != null && this.IsApplicable(locker, applicableTypes))
            {
                // Other handlers are cleared without checking the filter, so their cached events
                // are dropped even when the request does not apply to them.
                foreach (ILockableOfficeHandler pendingHandlers in this.Lockers.Value.Where(x => !ReferenceEquals(x, locker)))
                {
                    pendingHandlers.ClearCache();
                }

                locker.ProcessCachedEvent();
            }
            else
            {
                // Process cached events in priority order
                foreach (ILockableOfficeHandler locker2 in this.Lockers.Value.OrderBy(x => x.LockableOfficePriority))
                {
                    if (!this.IsApplicable(locker2, applicableTypes))
                    {
                        continue;
                    }

                    locker2.ProcessCachedEvent();
                }
            }
        }

        /// <summary>
        /// Clear the cache
        /// </summary>
        /// <param name="applicableTypes">Applicable eventtypes.</param>
        private void ClearCache(NoahEventType[] applicableTypes)
        {
            // Clear cache in priority order
            foreach (ILockableOfficeHandler locker in this.Lockers.Value.OrderBy(x => x.LockableOfficePriority))
            {
                if (!this.IsApplicable(locker, applicableTypes))
                {
                    continue;
                }

                locker.ClearCache();
            }
        }

        private void OrganizedUnlock(NoahEventType[] applicableTypes)
        {
            ILockableOfficeHandler locker = this.OverridePriorityHandler;

            if (locker != null && this.IsApplicable(locker, applicableTypes))
            {
                foreach (ILockableOfficeHandler pendingHandlers in this.Lockers.Value.Where(x => !ReferenceEquals(x, locker)))
                {
                    pendingHandlers.ClearCache();
                }

                // In this branch the other handlers are only cleared, not unlocked.
                locker.Unlock();
            }
            else
            {
                // Unlock in priority order
                foreach (ILockableOfficeHandler locker2 in this.Lockers.Value.OrderBy(x => x.LockableOfficePriority))
                {
                    // Logged before the applicability check, so handlers that the filter then
                    // skips are listed too.
                    if (this.Log().IsDebugEnabled)
                    {
                        this.Log().Debug("Attempt to unlock " + locker2.GetType().Name + " event");
                    }

                    if (!this.IsApplicable(locker2, applicableTypes))
                    {
                        continue;
                    }

                    locker2.Unlock();
                }
            }
        }

        private bool IsApplicable(ILockableOfficeHandler handler, NoahEventType[] applicableTypes)
        {
            if (applicableTypes == null)
            {
                return true;
            }

            // A null filter matches every handler, but an empty array matches none. Example: the
            // filter [A, B] applies when the handler accepts A or B.
            return applicableTypes.Any(x => handler.IsApplicable(x));
        }

        private readonly Lazy<ILogging<OfficeEventHandlerLocker>> logging;
    }
}
