/*
 * Carries highlighted curve data for one side of a fitting session through an event, with
 * subclasses turning that data into drawable curves. The area variant builds an area curve between
 * its lower and upper limits, labels it with the curve type's name, tags it with the requested
 * side and draws it without markers.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    public class HighlightedGraphCurveDataChangedEvent : PhoenixEvent<HighlightedGraphCurveDataChangedEvent>
    {
        public string FittingSessionId { get; set; }

        public StrictSide Side { get; set; }

        public HighlightedCurveData Data { get; set; }
    }

    public abstract class HighlightedCurveData
    {
        public UiCurveType CurveType { get; set; }

        public abstract Curve ToCurve(StrictSide side, GraphConfiguration configuration = null);
    }

    public class HighlightedAreaData : HighlightedCurveData
    {
        public GraphPointCollection UpperLimit { get; set; }

        public GraphPointCollection LowerLimit { get; set; }

        public override Curve ToCurve(StrictSide side, GraphConfiguration configuration = null)
        {
            return new AreaCurve(LowerLimit, UpperLimit)
                   {
                       CurveType = CurveType.ToString(), Side = side, DisplayMarkers = false
                   };
        }
    }
}
