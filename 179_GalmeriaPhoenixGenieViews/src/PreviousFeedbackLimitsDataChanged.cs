/*
 * Event payload announcing new previous-feedback limit data for a fitting session. The data wraps
 * arrays of response curves in Sideable.
 */
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class PreviousFeedbackLimitsDataChanged : PhoenixEvent<PreviousFeedbackLimitsDataChanged>
    {
        public string FittingSessionId { get; set; }

        public PreviousFeedbackLimitData Data { get; set; }
    }

    public class PreviousFeedbackLimitData
    {
        public Sideable<ResponseCurve[]> PreviousFeedbackMargin { get; set; }
    }
}
