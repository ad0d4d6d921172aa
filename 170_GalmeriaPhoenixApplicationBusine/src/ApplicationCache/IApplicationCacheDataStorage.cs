using System.Collections.Concurrent;


namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// A data provider for fitting session cachedata
    /// </summary>
    internal interface IApplicationCacheDataStorage
    {
        /// <summary>
        /// Locks cached session data for writing and/or reading when explicitly disposed
        /// </summary>
        /// <returns>a session locker with exclusive locked cache session data</returns>
        CacheDataLocker Lock(string fittingSessionId);

        /// <summary>
        /// Clears all session data in cache
        /// </summary>
        void Delete(string fittingSessionId);

        /// <summary>
        /// Copies session data to another session
        /// </summary>
        void Copy(string sourceSessionId, string destinationSessionId);
    }
}
