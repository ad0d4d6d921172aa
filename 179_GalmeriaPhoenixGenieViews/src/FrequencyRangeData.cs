/*
 * Represents a frequency range as a highlightable curve. It is drawn as a filled area from
 * Range.From to Range.To that spans the graph's full vertical extent.
 */
using System.Linq;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    public class FrequencyRangeData : HighlightedCurveData
    {
        public PhoenixRange Range { get; }

        public FrequencyRangeData(PhoenixRange range)
        {
            Range = range;
            CurveType = UiCurveType.Range;
        }

        public override Curve ToCurve(StrictSide side, GraphConfiguration configuration = null)
        {
            var upperRangePoints = Enumerable.Empty<GraphPoint>();
            var lowerRangePoints = Enumerable.Empty<GraphPoint>();

            // Without a range or a configuration, both edges stay empty and an AreaCurve with no
            // points is returned rather than null.
            if (Range != null && configuration != null)
            {
                // For example, a range from 1000 to 2000 on an InsertionGain graph gives an upper
                // edge of (1000,100),(2000,100) and a lower edge of (1000,-10),(2000,-10).
                upperRangePoints = new[] { new GraphPoint(Range.From, configuration.YAxisUpperLimit), new GraphPoint(Range.To, configuration.YAxisUpperLimit) };
                lowerRangePoints = new[] { new GraphPoint(Range.From, configuration.YAxisLowerLimit), new GraphPoint(Range.To, configuration.YAxisLowerLimit) };
            }

            var curve = new AreaCurve(upperRangePoints, lowerRangePoints)
            {
                CurveType = UiCurveType.Range.ToString(),
                Side = side
            };
            return curve;
        }
    }
}
