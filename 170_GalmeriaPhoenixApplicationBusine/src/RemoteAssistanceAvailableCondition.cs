/*
 * Reports remote assistance as available whenever the current fitting context has a non-empty
 * session id. The condition is invalidated by a SessionClosedEvent for the session that is current
 * when the event is checked.
 */
using System;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.RemoteAssistance.Api;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class RemoteAssistanceAvailableCondition : ConditionBase
    {
        [ImportingConstructor]
        public RemoteAssistanceAvailableCondition(ConditionSupport conditionSupport)
            : base(conditionSupport)
        {
        }

        public override string Id => "IsRemoteAssistanceAvailable";

        protected override bool IsTrue(object payload)
        {
            return !string.IsNullOrEmpty(Context().FittingSessionId);
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            IsInvalidatedBy<SessionClosedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
        }
    }
}
