/*
 * Declares a session-keyed cache accessor for response curves. It has lookup, factory-based
 * update, two kinds of invalidation, and a session-closed hook.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    using System;
    using Phoenix;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.EventBroker;
    using Galmeria.Phoenix.BusinessLogic.ResponseManager;

    internal interface IResponseManagerCacheDataAccessor : IApplicationCacheDataAccessor
    {
        /// <summary>
        /// Returns two arrays, curves and definitions, so one call can hand back a partial hit.
        /// </summary>
        bool GetCachedData(string fittingSessionId, ResponseDefinition[] responseDefinition, out ResponseCurve[] cachedData, out ResponseDefinition[] missingData);

        /// <summary>
        /// Takes a factory from ResponseDefinition arrays to curves instead of ready curves.
        /// </summary>
        ResponseCurve[] UpdateCachedData(string fittingSessionId, ResponseDefinition[] responseDefinitions, Func<ResponseDefinition[], ResponseCurve[]> newDataFactory);

        void Invalidate(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves);

        void Invalidate(string fittingSessionId, ReprescriptionCases represcriptionCases);

        void OnSessionClosed(string fittingSessionId);
    }
}
