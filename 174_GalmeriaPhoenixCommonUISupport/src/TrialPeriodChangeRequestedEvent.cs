/*
 * Event requesting a trial period change for the fitting session named by FittingSessionId.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class TrialPeriodChangeRequestedEvent : PhoenixEvent<TrialPeriodChangeRequestedEvent>
    {
        public string FittingSessionId { get; set; }
    }
}
