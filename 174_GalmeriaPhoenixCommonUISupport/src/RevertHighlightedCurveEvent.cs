/*
 * Event naming a fitting session, a StrictSide and a curve type, with publishing inherited
 * unchanged from PhoenixEvent.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class RevertHighlightedCurveEvent : PhoenixEvent<RevertHighlightedCurveEvent>
    {
        public string FittingSessionId { get; set; }

        public StrictSide Side { get; set; }

        public UiCurveType CurveType { get; set; }
    }
}
