/*
 * Declares a session-keyed cache accessor for program data. Each cached kind has a Get with an out
 * value and an UpdatedCacheData overload that stores it.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    using Phoenix;
    using Galmeria.Phoenix.BusinessLogic;

    /// <summary>
    /// Defines the <see cref="IProgramManagerCacheDataAccessor" />
    /// </summary>
    internal interface IProgramManagerCacheDataAccessor : IApplicationCacheDataAccessor
    {
        /// <summary>
        /// The three GetCacheData overloads share their name and session-id key and differ only in
        /// the out parameter type. The type of the caller's variable therefore picks which cached
        /// kind is read.
        /// </summary>
        bool GetCacheData(string fittingSessionId, out ProgramSlot slot);

        void UpdatedCacheData(string fittingSessionId, ProgramSlot slot);

        bool GetCacheData(string fittingSessionId, out Sideable<InstrumentPrograms> currentConfiguration);

        void UpdatedCacheData(string fittingSessionId, Sideable<InstrumentPrograms> currentConfiguration);

        bool GetCacheData(string fittingSessionId, out ProgramConfig[] availablePrograms);

        void UpdatedCacheData(string fittingSessionId, ProgramConfig[] availablePrograms);
    }
}
