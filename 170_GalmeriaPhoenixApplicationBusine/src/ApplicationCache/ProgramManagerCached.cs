using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// The caching front of the program manager: the active program of a session is read from the
    /// application cache, and asked from the wrapped service ("ServiceWrapperForCache") only when it is
    /// not cached.
    /// </summary>
    [Export(typeof(IProgramManager), IsSingleton = true)]
    internal sealed class ProgramManagerCached : CachedServiceBase<IProgramManager>, IProgramManager
    {
        private readonly IProgramManagerCacheDataAccessor programCache;

        [ImportingConstructor]
        public ProgramManagerCached([Instance("ServiceWrapperForCache")] Lazy<IProgramManager> service,
            IProgramManagerCacheDataAccessor programCache)
            : base(service)
        {
            this.programCache = programCache;
        }

        public ProgramSlot GetActiveProgram(string fittingSessionId)
        {
            if (programCache.GetCacheData(fittingSessionId, out ProgramSlot slot))
            {
                return slot;
            }

            slot = Service.GetActiveProgram(fittingSessionId);
            programCache.UpdatedCacheData(fittingSessionId, slot);
            return slot;
        }
    }
}
