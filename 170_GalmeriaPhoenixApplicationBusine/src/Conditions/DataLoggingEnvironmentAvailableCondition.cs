/*
 * Condition that is true when the session has selection data and the memory data variability
 * includes "EnvironmentTabId". It relies entirely on the base class's IsTrue and invalidation
 * rules.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.Conditions
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class DataLoggingEnvironmentAvailableCondition : DataLoggingSubToolAvailableConditionBase
    {
        public override string Id { get; } = "DataLoggingEnvironmentAvailable";

        /// <summary>
        /// Value the base class looks for in the memory data manager's variability result.
        /// </summary>
        public override string SubToolId { get; } = "EnvironmentTabId";

        [ImportingConstructor]
        public DataLoggingEnvironmentAvailableCondition(ConditionSupport conditionSupport, Lazy<IMemoryDataManager> memoryDataManager, Lazy<ISessionManager> sessionManager)
            : base(conditionSupport, memoryDataManager, sessionManager)
        {
        }
    }
}
