/*
 * Supplies exactly one highlighted area curve for a fixed session, side and curve type. It reads
 * the data from the highlighted-area cache rather than from response curves, so it requests no
 * source curves and ignores the ones it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class HighlightedAreaCurveFactory : UiCurvesFactory
    {
        private readonly UiCurveType curveType;
        private readonly StrictSide side;
        private readonly string fittingSessionId;
        /// <summary>
        /// Lazy, so the cache is only resolved on the first GetCurves call.
        /// </summary>
        private readonly Lazy<IHighlightedAreaCurveCache> highlightedAreaCurveCache;

        public HighlightedAreaCurveFactory(GraphConfiguration configuration, UiCurveType curveType, StrictSide side, string fittingSessionId, string locale, Lazy<IHighlightedAreaCurveCache> highlightedAreaCurveCache)
            : base(configuration, locale)
        {
            this.curveType = curveType;
            this.side = side;
            this.fittingSessionId = fittingSessionId;
            this.highlightedAreaCurveCache = highlightedAreaCurveCache;
        }

        /// <summary>
        /// Empty because this factory's data comes from the cache, not from response curves.
        /// </summary>
        public override IEnumerable<CurveType> SourceCurveTypes => Enumerable.Empty<CurveType>();

        public override UiCurveType UiCurveType => curveType;

        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange selectedRange)
        {
            // responseCurves and selectedRange are unused. When the curve is hidden or has no
            // data, the cache returns an empty curve, so the list still holds one element.
            HighlightedCurveData areaData = highlightedAreaCurveCache.Value.GetHighlightedAreaData(fittingSessionId, side, UiCurveType);

            return new List<Curve>
            {
                areaData.ToCurve(side, Configuration)
            };
        }
    }
}
