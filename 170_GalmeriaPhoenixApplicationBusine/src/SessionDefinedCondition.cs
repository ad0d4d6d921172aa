/*
 * Decides whether the current client has a usable session defined. IsTrue requires a client and an
 * active office session that validates with NoError. It then also needs either selection data in
 * the fitting session or, in standalone mode, an active office session whose module matches the
 * office connection and that has at least one selected instrument. The condition is invalidated by
 * internal office client changes and by changes to instrument data.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.RemoteAssistance.Api;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class SessionDefinedCondition : ConditionBase
    {
        private readonly ISessionManager sessionManager;
        private readonly IOfficeSessionManager officeSessionManager;

        [ImportingConstructor]
        public SessionDefinedCondition(ConditionSupport conditionSupport, ISessionManager sessionManager, IOfficeSessionManager officeSessionManager)
            : base(conditionSupport)
        {
            this.sessionManager = sessionManager;
            this.officeSessionManager = officeSessionManager;
        }

        public override string Id => "SessionDefined";

        protected override bool IsTrue(object payload)
        {
            var officeClientId = Context().ClientId;
            if (officeClientId == null)
            {
                return false;
            }

            var summary = sessionManager.GetSessionSummary(Context().FittingSessionId);
            var activeSessionSummary = GetActiveSessionSummary(officeClientId);

            // A null active summary makes this comparison false, so after the check
            // activeSessionSummary is not null, which the standalone branch relies on.
            var isSessionValid = activeSessionSummary?.ValidationResult.Result == (int)ActiveSessionValidationResult.NoError;
            if (!isSessionValid)
            {
                return false;
            }

            // Once the active office session is valid, selection data in the fitting session is
            // enough on its own.
            if (summary?.HasSelectionData ?? false)
            {
                return true;
            }

            // Reads IsStandalone through GetConditionValue, passing a delegate that returns false.
            // Outside standalone mode the result is false.
            if (GetConditionValue("IsStandalone", () => false))
            {
                var officeClientSummary = officeSessionManager.LoadClientSessionSummary(officeClientId);
                var isSessionActive = officeClientSummary != null && officeClientSummary.HasActiveSession;
                // The session must have the same ModuleId as the current office connection and at
                // least one non-null entry in SelectedInstruments.
                var isMatchingActiveSession = activeSessionSummary.ModuleId == Context().OfficeConnection.ModuleId && activeSessionSummary.SelectedInstruments != null && activeSessionSummary.SelectedInstruments.AsEnumerable().Any(e => e != null);

                return isSessionActive && isMatchingActiveSession;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the client has no session summary or no active session id. Otherwise
        /// it loads the validated session using the id as a string.
        /// </summary>
        private ValidatedOfficeSessionSummary GetActiveSessionSummary(OfficeClientId officeClientId)
        {
            var officeClientSessionSummary = officeSessionManager.LoadClientSessionSummary(officeClientId);

            if (officeClientSessionSummary?.ActiveSessionId != null)
            {
                return (sessionManager.LoadValidatedOfficeSession(officeClientSessionSummary.ActiveSessionId.ToString()));
            }

            return null;
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            IsInvalidatedBy<InternalOfficeClientChangedEvent>();
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
