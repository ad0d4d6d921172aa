/*
 * Combines the support and enablement checks for tinnitus in the current session. The condition
 * holds when the session id is non-empty, tinnitus is supported for the session, and it is either
 * configurable or read-only there. It is invalidated by the same session-filtered settings requery
 * and program manager events as the other tinnitus conditions, and by changes to instrument data.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class TinnitusSupportedAndEnabledCondition : ConditionBase
    {
        private readonly ITinnitusManager tinnitusManager;

        [ImportingConstructor]
        public TinnitusSupportedAndEnabledCondition(ConditionSupport conditionSupport, ITinnitusManager tinnitusManager)
            : base(conditionSupport)
        {
            this.tinnitusManager = tinnitusManager;
        }

        public override string Id => "IsTinnitusSupportedAndEnabled";

        protected override bool IsTrue(object payload)
        {
            var sessionId = Context().FittingSessionId;
            // The checks run in order: session id, then support for the session, then configurable
            // or read-only. Each later call is made only when the earlier ones pass.
            return !string.IsNullOrEmpty(sessionId) && tinnitusManager.IsTinnitusSupported(sessionId) && (tinnitusManager.IsTinnitusConfigurable() || tinnitusManager.IsTinnitusReadOnly(sessionId));
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedBy<ProgramManagerStateChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
