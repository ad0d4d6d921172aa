/*
 * Condition that is true when the session has selection data and the memory data variability
 * includes "SoundEqualizerTabId". It defines its own IsTrue override and takes its invalidation
 * rules from the base class.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.Conditions
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class DataLoggingSoundEqualizerAvailableCondition : DataLoggingSubToolAvailableConditionBase
    {
        public override string Id { get; } = "DataLoggingSoundEqualizerAvailable";

        /// <summary>
        /// Value the base class checks in the variability result.
        /// </summary>
        public override string SubToolId { get; } = "SoundEqualizerTabId";

        [ImportingConstructor]
        public DataLoggingSoundEqualizerAvailableCondition(ConditionSupport conditionSupport, Lazy<IMemoryDataManager> memoryDataManager, Lazy<ISessionManager> sessionManager)
            : base(conditionSupport, memoryDataManager, sessionManager)
        {
        }
        /// <summary>
        /// Passes the current session id to the base availability check, so the result follows the
        /// selection-data and SubToolId rule.
        /// </summary>
        protected override bool IsTrue(object payload)
        {
            var fittingSessionId = Context().FittingSessionId;
            return IsToolAvailableInMemoryDataManager(fittingSessionId);            
        }
    }
}
