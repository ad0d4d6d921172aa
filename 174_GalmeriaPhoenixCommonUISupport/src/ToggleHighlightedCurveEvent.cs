/*
 * Event naming a fitting session, a StrictSide and a curve type, plus whether that curve should be
 * shown.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class ToggleHighlightedCurveEvent : PhoenixEvent<ToggleHighlightedCurveEvent>
    {
        public string FittingSessionId { get; set; }

        public StrictSide Side { get; set; }

        public bool ShowCurve { get; set; }

        public UiCurveType CurveType { get; set; }
    }
}
