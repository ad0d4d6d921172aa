/*
 * Reports whether the current session's work counts as saved. It registers no invalidation
 * triggers.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class SessionSavedCondition : ConditionBase
    {
        private readonly ISessionManager sessionManager;

        [ImportingConstructor]
        public SessionSavedCondition(ConditionSupport conditionSupport, ISessionManager sessionManager)
            : base(conditionSupport)
        {
            this.sessionManager = sessionManager;
        }

        public override string Id => "IsSessionSaved";

        protected override bool IsTrue(object payload)
        {
            var context = Context();
            if (context.ClientId != null)
            {
                var sessionSummary = sessionManager.GetSessionSummary(context.FittingSessionId);
                // Returns false only when a client is set and the session has selection or fitting
                // data that is not saved. Example: HasFittingData is true and IsSaved is false,
                // giving false. With no data at all, or with no client, the result is true.
                if ((sessionSummary.HasSelectionData || sessionSummary.HasFittingData) && !sessionSummary.IsSaved)
                {
                    return false;
                }
            }

            return true;
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
        }
    }
}
