/*
 * Reports tinnitus as enabled for the current session when the session id is non-empty and
 * tinnitus is either configurable in general or read-only for this session. The condition is
 * invalidated by settings requery and program manager state events for the current session, and by
 * changes to instrument data.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class TinnitusEnabledCondition : ConditionBase
    {
        private readonly ITinnitusManager tinnitusManager;

        [ImportingConstructor]
        public TinnitusEnabledCondition(ConditionSupport conditionSupport, ITinnitusManager tinnitusManager)
            : base(conditionSupport)
        {
            this.tinnitusManager = tinnitusManager;
        }

        public override string Id => "IsTinnitusEnabled";

        protected override bool IsTrue(object payload)
        {
            var sessionId = Context().FittingSessionId;
            // An empty session id returns false before the tinnitus manager is asked.
            // IsTinnitusConfigurable takes no session, while the read-only check is made per
            // session.
            return !string.IsNullOrEmpty(sessionId) && (tinnitusManager.IsTinnitusConfigurable() || tinnitusManager.IsTinnitusReadOnly(sessionId));
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedBy<ProgramManagerStateChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
