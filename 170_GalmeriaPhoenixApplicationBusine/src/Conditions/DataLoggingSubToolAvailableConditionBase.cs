/*
 * Shared logic for the data logging tab conditions. A derived class supplies Id and SubToolId.
 * Evaluation first asks the session manager whether the session summary has selection data, then
 * checks whether the memory data manager's variability for the session contains SubToolId. Both
 * managers are Lazy and are resolved on first evaluation. Invalidation follows the same events as
 * the overall data logging condition: an instrument-settings requery for the current session, or a
 * change in instrument data.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.Conditions
{
    internal abstract class DataLoggingSubToolAvailableConditionBase : ConditionBase
    {
        protected readonly Lazy<IMemoryDataManager> memoryDataManager;

        private readonly Lazy<ISessionManager> sessionManager;

        /// <summary>
        /// Each derived condition names the tab it represents; this value is passed to Contains on
        /// the variability result.
        /// </summary>
        public abstract string SubToolId { get; }

        public DataLoggingSubToolAvailableConditionBase(ConditionSupport conditionSupport, Lazy<IMemoryDataManager> memoryDataManager, Lazy<ISessionManager> sessionManager)
            : base(conditionSupport)
        {
            this.memoryDataManager = memoryDataManager;
            this.sessionManager = sessionManager;
        }
        protected override bool IsTrue(object payload)
        {
            var fittingSessionId = Context().FittingSessionId;
            return IsToolAvailableInMemoryDataManager(fittingSessionId);
        }

        protected bool IsToolAvailableInMemoryDataManager(string fittingSessionId)
        {
            var sessionSummary = sessionManager.Value.GetSessionSummary(fittingSessionId);
            // Without selection data the variability is never read and the tool counts as
            // unavailable.
            if (!sessionSummary.HasSelectionData)
            {
                return false;
            }

            var variability = memoryDataManager.Value.GetVariability(fittingSessionId);
            return variability.Contains(SubToolId);
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Compares against the fitting context read when the event arrives, so only requeries
            // for the active session invalidate.
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
