/*
 * Condition that is true when the session has selection data and the memory data variability
 * includes "UsageTabId". It relies on the base class's IsTrue and invalidation rules.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.Conditions
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class DataLoggingUsageAvailableCondition : DataLoggingSubToolAvailableConditionBase
    {
        public override string Id { get; } = "DataLoggingUsageAvailable";

        /// <summary>
        /// Value the base class checks in the variability result.
        /// </summary>
        public override string SubToolId { get; } = "UsageTabId";

        [ImportingConstructor]
        public DataLoggingUsageAvailableCondition(ConditionSupport conditionSupport, Lazy<IMemoryDataManager> memoryDataManager, Lazy<ISessionManager> sessionManager)
            : base(conditionSupport, memoryDataManager, sessionManager)
        {
        }
    }
}
