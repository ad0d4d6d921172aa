/*
 * Answers three program manager queries (active program, current configuration, available
 * programs) from the per-session program cache and sends every other call to the wrapped service.
 * On a miss, the service's answer is written to the cache before it is returned. The next call for
 * that session is then a hit until the cache is cleared elsewhere.
 */
using System;
using Galmeria.Phoenix;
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
        /// <summary>
        /// Session-keyed store of the three cached answers; this class reads and writes it but
        /// never clears it.
        /// </summary>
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
            // The slot is always stored, even when it is the default value. After the first call,
            // the service is not asked again for this session until the cache is cleared.
            programCache.UpdatedCacheData(fittingSessionId, slot);
            return slot;
        }

        public Sideable<InstrumentPrograms> GetCurrentConfiguration(string fittingSessionId)
        {
            if (programCache.GetCacheData(fittingSessionId, out Sideable<InstrumentPrograms> configuration))
            {
                return configuration;
            }

            configuration = Service.GetCurrentConfiguration(fittingSessionId);
            // Stored even when null, but the accessor reads a stored null as a miss. A null
            // configuration is therefore asked from the service again on every call.
            programCache.UpdatedCacheData(fittingSessionId, configuration);
            return configuration;
        }

        public ProgramConfig[] GetAvailablePrograms(string fittingSessionId)
        {
            if (programCache.GetCacheData(fittingSessionId, out ProgramConfig[] availablePrograms))
            {
                return availablePrograms;
            }

            availablePrograms = Service.GetAvailablePrograms(fittingSessionId);
            // As with the configuration, a null array is never served as a cached answer. A
            // non-null array is stored and handed back as the same instance, so a caller that
            // edits its elements changes what later calls get.
            programCache.UpdatedCacheData(fittingSessionId, availablePrograms);
            return availablePrograms;
        }

        // The changes go to the wrapped service; its events (ActiveProgramChanged, ProgramManagerStateChanged) update or
        // clear this cache through the application cache controller.
        public void SetActiveProgram(string fittingSessionId, ProgramSlot slotId) => Service.SetActiveProgram(fittingSessionId, slotId);

        /// <summary>
        /// Program linking is not cached; every call reaches the service.
        /// </summary>
        public bool GetProgramLinking(string fittingSessionId) => Service.GetProgramLinking(fittingSessionId);

        public void SetProgramLinking(string fittingSessionId, bool linkPrograms) => Service.SetProgramLinking(fittingSessionId, linkPrograms);

        /// <summary>
        /// The default standardProgramsOnly = false is applied here, so the service always receives
        /// an explicit flag.
        /// </summary>
        public SlotDescription[] GetSlotDescriptions(string fittingSessionId, bool standardProgramsOnly = false) =>
            Service.GetSlotDescriptions(fittingSessionId, standardProgramsOnly);

        public bool SetSlotDescriptions(string fittingSessionId, params SlotDescription[] slotDescriptions) =>
            Service.SetSlotDescriptions(fittingSessionId, slotDescriptions);

        public bool SetDefaultLabel(string fittingSessionId, string label) => Service.SetDefaultLabel(fittingSessionId, label);

        public Sideable<SlotDescription[]> GetProgramLabelMismatch(string fittingSessionId, bool standardProgramsOnly) =>
            Service.GetProgramLabelMismatch(fittingSessionId, standardProgramsOnly);

        /// <summary>
        /// The structural changes below (add, edit, copy, delete, swap, move) and their Can* checks
        /// are passed on unchanged; none of them touches programCache here.
        /// </summary>
        public void Add(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot baseProgram = ProgramSlot.None) =>
            Service.Add(fittingSessionId, configuration, baseProgram);

        /// <summary>
        /// A null baseProgram is forwarded as null, unlike Add, whose default is ProgramSlot.None.
        /// </summary>
        public bool Edit(string fittingSessionId, Sideable<SlotConfiguration> configuration, ProgramSlot slotId, ProgramSlot? baseProgram = null) =>
            Service.Edit(fittingSessionId, configuration, slotId, baseProgram);

        public bool Copy(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => Service.Copy(fittingSessionId, source, destination);

        public bool Delete(string fittingSessionId, ProgramSlot slotId) => Service.Delete(fittingSessionId, slotId);

        public bool Swap(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => Service.Swap(fittingSessionId, source, destination);

        public bool Move(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => Service.Move(fittingSessionId, source, destination);

        public bool CanCopy(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => Service.CanCopy(fittingSessionId, source, destination);

        public bool CanDelete(string fittingSessionId, ProgramSlot slotId) => Service.CanDelete(fittingSessionId, slotId);

        public bool CanSwap(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => Service.CanSwap(fittingSessionId, source, destination);

        public bool CanMove(string fittingSessionId, ProgramSlot source, ProgramSlot destination) => Service.CanMove(fittingSessionId, source, destination);
    }
}
