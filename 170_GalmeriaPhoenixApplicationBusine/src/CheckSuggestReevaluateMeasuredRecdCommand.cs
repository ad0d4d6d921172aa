using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// When the business logic flagged the current session's measured RECD for re-evaluation (the client's
    /// age group changed), asks whether to use the latest measured RECD.
    /// </summary>
    internal class CheckSuggestReevaluateMeasuredRecdCommand : BusinessCommandBase
    {
        public override string Id { get { return "CheckSuggestReevaluateMeasuredRecdCommand"; } }

        public override void Execute(object parameter)
        {
            string sessionId = CurrentContext?.FittingSessionId;
            if (string.IsNullOrEmpty(sessionId))
            {
                return;
            }

            var sessionManager = Get<ISessionManager>();
            SessionSummary summary = sessionManager.GetSessionSummary(sessionId);
            if (summary != null && summary.ReevaluateMeasuredRecd)
            {
                Get<IConfirmationService>().RequestConfirmation("SuggestReevaluateMeasuredRecd", new Dictionary<string, Action>
                {
                    ["Ok"] = () => sessionManager.UseLatestMeasuredRecd(sessionId),
                    ["Cancel"] = () => { }
                });
            }
        }
    }
}
