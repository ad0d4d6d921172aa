/*
 * Lets a handler defer an office event while it is locked. OnEvent caches the latest event and
 * processes it at once unless the lock count is above zero. Lock increments the count and drops
 * any older cached event on the first lock. Unlock decrements the count and, on reaching zero,
 * processes whatever arrived meanwhile. ProcessCachedEvent replays the cached event when unlocked,
 * and ClearCache drops it only when unlocked. The cached event is not cleared after processing, so
 * HasPendingHandler stays true until the next first Lock or an unlocked ClearCache.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using System.Runtime.CompilerServices;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    public abstract class NoahEventHandlerBase<T> : ILoggable, ILockableOfficeHandler
        where T : PhoenixEvent<T>
    {
        private readonly object lockObject = new object();
        /// <summary>
        /// Nesting count of Lock calls; the handler is locked while it is above zero.
        /// </summary>
        private int locks = 0;

        protected abstract NoahEventType EventType { get; }
        public abstract LockableOfficePriority LockableOfficePriority { get; }
        protected T Event { get; set; }

        protected abstract void ProcessEvent(T e);

        protected bool Locked => Locks > 0;

        protected int Locks
        {
            get => locks;
            set
            {
                lock (lockObject)
                {
                    // Clamps to zero, so an assignment of -1 stores 0. The lock is re-entered from
                    // Lock and Unlock, which Monitor allows on the same thread.
                    locks = value < 0 ? 0 : value;
                }
            }
        }

        public ILogging Logging { get; private set; }

        public NoahEventHandlerBase(ILogging logging)
        {
            Logging = logging;
        }

        public void Lock()
        {
            lock(lockObject)
            {
                // Only the first Lock of a nesting drops the cache, so only events that arrive
                // while locked are replayed later.
                if (!Locked)
                {
                    Event = default(T);
                }
                Locks++;

                if (this.Log().IsDebugEnabled)
                {
                    this.Log().Debug($"{typeof(T)} {nameof(Lock)}. Current locks count: {locks}");
                }
            }
        }

        public void Unlock()
        {
            lock (lockObject)
            {
                // Unlock without a matching Lock does nothing, not even logging.
                if (Locked)
                {
                    Locks--;
                    // Processing happens only on the transition to zero. For example, Lock twice,
                    // then Unlock leaves 1 and nothing runs; the second Unlock runs the cached
                    // event.
                    if (!Locked && Event != null)
                    {
                        ProcessEvent(Event);
                    }

                    if (this.Log().IsDebugEnabled)
                    {
                        this.Log().Debug($"{typeof(T)} {nameof(Unlock)}. Current locks count: {locks}");
                    }
                }
            }
        }

        public void ProcessCachedEvent()
        {
            lock (lockObject)
            {
                if (Event != null && !Locked)
                {
                    ProcessEvent(Event);
                }

                if (this.Log().IsDebugEnabled)
                {
                    this.Log().Debug($"{typeof(T)} {nameof(ProcessCachedEvent)}. Current locks count: {locks}");
                }
            }
        }

        public void ClearCache()
        {
            lock (lockObject)
            {
                if (!Locked)
                {
                    Event = default(T);
                }

                if (this.Log().IsDebugEnabled)
                {
                    this.Log().Debug($"{typeof(T)} {nameof(ClearCache)}. Current locks count: {locks}");
                }
            }
        }

        public bool HasPendingHandler => Event != null;

        protected virtual void OnEventReceivedPreLock(T e)
        { }

        protected void OnEvent(T e)
        {
            bool locked;
            lock (lockObject)
            {
                // Cached even when unlocked, so ProcessCachedEvent can replay it later.
                Event = e;
                locked = Locked;
            }
            // Runs outside the lock for every event, before immediate processing, whether or not
            // the handler is locked.
            OnEventReceivedPreLock(e);
            // Uses the lock state captured together with the cache update.
            if(!locked)
            {
                this.Log().Debug($"Processing {typeof(T)} event");
                ProcessEvent(e);
            }
            
        }

        public bool IsApplicable(NoahEventType officeEventType)
        {
            // Undefined makes a handler applicable to every office event type.
            return EventType == NoahEventType.Undefined || EventType == officeEventType ;
        }
    }
}
