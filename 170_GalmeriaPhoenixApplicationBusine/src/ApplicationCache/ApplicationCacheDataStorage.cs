/*
 * Holds one CacheDataPackage per session id in a concurrent dictionary. Lock creates a missing
 * package on demand and returns a CacheDataLocker that holds the package's monitor until disposed.
 * Delete drops the entry, and Copy clones one session's data into another.
 */
using System.Collections.Concurrent;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache {
    [Export(typeof(IApplicationCacheDataStorage), IsSingleton = true)]
    internal class ApplicationCacheDataStorage : IApplicationCacheDataStorage {

        private ConcurrentDictionary<string, CacheDataPackage> CacheDataStorage { get; } = new ConcurrentDictionary<string, CacheDataPackage>();

        public CacheDataLocker Lock(string fittingSessionId)
        {
            var package = CacheDataStorage.GetOrAdd(fittingSessionId, id => new CacheDataPackage(fittingSessionId));
            return new CacheDataLocker(package);
        }

        public void Delete(string fittingSessionId)
        {
            CacheDataPackage dummy;
            // An unknown id is ignored.
            CacheDataStorage.TryRemove(fittingSessionId, out dummy);
        }

        /// <summary>
        /// The source and destination are locked one after the other, never both at once. The
        /// destination keeps its own version strings and receives only the copied data dictionary.
        /// </summary>
        public void Copy(string sourceSessionId, string destinationSessionId)
        {
            CacheDataPackage cacheCopy;
            using (var locker = Lock(sourceSessionId))
            {
                cacheCopy = locker.Cache.Copy(destinationSessionId);
            }

            using (var locker = Lock(destinationSessionId))
            {
                locker.Cache.Assign(cacheCopy);
            }
        }
    }
}
