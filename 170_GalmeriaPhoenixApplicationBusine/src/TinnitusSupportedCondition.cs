/*
 * Reports whether tinnitus is supported for the current session. It requires a non-empty session
 * id and a positive IsTinnitusSupported answer for that session. The condition is invalidated by
 * settings requery and program manager state events that match the current session, and by changes
 * to instrument data.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class TinnitusSupportedCondition : ConditionBase
    {
        private readonly ITinnitusManager tinnitusManager;

        [ImportingConstructor]
        public TinnitusSupportedCondition(ConditionSupport conditionSupport, ITinnitusManager tinnitusManager)
            : base(conditionSupport)
        {
            this.tinnitusManager = tinnitusManager;
        }

        public override string Id => "IsTinnitusSupported";

        protected override bool IsTrue(object payload)
        {
            var sessionId = Context().FittingSessionId;
            // An empty or null session id gives false without calling the tinnitus manager.
            return !string.IsNullOrEmpty(sessionId) && tinnitusManager.IsTinnitusSupported(sessionId);
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedBy<ProgramManagerStateChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
