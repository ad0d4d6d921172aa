/*
 * Stores and reads a session's active program, current configuration and available programs in the
 * ProgramManagerData of that session's cache. Every access takes the session lock from
 * dataStorage. Each Get returns false when its field is unset, which ProgramManagerCached treats
 * as a miss. Each Update overwrites its field, and Invalidate resets all three fields at once.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// Keeps the program manager's data of each session in the session's cache package; every read and
    /// write holds the session's lock.
    /// </summary>
    [Export(typeof(IProgramManagerCacheDataAccessor), typeof(IApplicationCacheDataAccessor), IsSingleton = true)]
    internal sealed class ProgramManagerCacheDataAccessor : IProgramManagerCacheDataAccessor
    {
        private readonly IApplicationCacheDataStorage dataStorage;

        [ImportingConstructor]
        public ProgramManagerCacheDataAccessor(IApplicationCacheDataStorage dataStorage)
        {
            this.dataStorage = dataStorage;
        }

        public void Invalidate(string fittingSessionId)
        {
            // The using block releases the lock even when the read or write throws.
            using (var lockInfo = dataStorage.Lock(fittingSessionId))
            {
                // Clear sets all three fields to null, so the next Get of each returns false.
                lockInfo.Cache.Get<ProgramManagerData>().Clear();
            }
        }

        /// <summary>
        /// The program data is not kept per side, so a side-wise invalidation clears it all.
        /// </summary>
        public void Invalidate(string fittingSessionId, StrictSide[] sides)
        {
            Invalidate(fittingSessionId);
        }

        public bool GetCacheData(string fittingSessionId, out ProgramSlot slot)
        {
            using (var lockInfo = dataStorage.Lock(fittingSessionId))
            {
                var cached = lockInfo.Cache.Get<ProgramManagerData>().ActiveProgram;
                // With nothing cached, slot is default(ProgramSlot) and the method returns false,
                // so callers must check the return value rather than the slot.
                slot = cached.GetValueOrDefault();
                return cached.HasValue;
            }
        }

        public void UpdatedCacheData(string fittingSessionId, ProgramSlot slot)
        {
            using (var lockInfo = dataStorage.Lock(fittingSessionId))
            {
                // Stored as a non-null value, so the slot reads as cached until the next
                // Invalidate.
                lockInfo.Cache.Get<ProgramManagerData>().ActiveProgram = slot;
            }
        }

        public bool GetCacheData(string fittingSessionId, out Sideable<InstrumentPrograms> currentConfiguration)
        {
            using (var lockInfo = dataStorage.Lock(fittingSessionId))
            {
                currentConfiguration = lockInfo.Cache.Get<ProgramManagerData>().CurrentConfiguration;
                // A stored null reads the same as nothing cached.
                return currentConfiguration != null;
            }
        }

        public void UpdatedCacheData(string fittingSessionId, Sideable<InstrumentPrograms> currentConfiguration)
        {
            using (var lockInfo = dataStorage.Lock(fittingSessionId))
            {
                lockInfo.Cache.Get<ProgramManagerData>().CurrentConfiguration = currentConfiguration;
            }
        }

        public bool GetCacheData(string fittingSessionId, out ProgramConfig[] availablePrograms)
        {
            using (var lockInfo = dataStorage.Lock(fittingSessionId))
            {
                // The stored array itself is handed out, not a copy, so changing its elements
                // changes the cached data.
                availablePrograms = lockInfo.Cache.Get<ProgramManagerData>().AvailablePrograms;
                return availablePrograms != null;
            }
        }

        public void UpdatedCacheData(string fittingSessionId, ProgramConfig[] availablePrograms)
        {
            using (var lockInfo = dataStorage.Lock(fittingSessionId))
            {
                lockInfo.Cache.Get<ProgramManagerData>().AvailablePrograms = availablePrograms;
            }
        }
    }
}
