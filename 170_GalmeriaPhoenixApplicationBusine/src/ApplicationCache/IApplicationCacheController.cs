using Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// Removes the cached data for a single fitting session only; other sessions keep theirs.
    /// </summary>
    internal interface IApplicationCacheController
    {
        /// <summary>
        /// Clears all cached data for the given fidding session
        /// </summary>
        void Clear(string fittingSessionId);
    }
}
