/*
 * Draws the previous feedback margin as a single shaded area between a lower and an upper limit
 * curve. The data comes from IPreviousFeedbackLimitCache for one fitting session and one ear side,
 * not from the response curves passed to GetCurves. Nothing is drawn when the cache has no margin
 * for the session or when the microphone is muted for the Fitting program slot. The margin data
 * must hold exactly two curves, lower then upper. Any other non-null count logs a warning and
 * yields no curves.
 */
using System.Collections.Generic;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.BusinessLogic.ResponseManager; // ResponseCurve

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    /// <summary>
    ///     Responsible for creating Previous Feedback Margin curves. Can only create 1 set of curves as the data lives in a
    ///     separate cache, and can therefore not be drawn as separate datasets like pretty much anything else.
    /// </summary>
    public class PreviousFeedbackMarginCurvesFactory : AreaCurvesFactory
    {
        /// <summary>
        /// Chooses which ear's margin is read from the cached per-side value.
        /// </summary>
        private readonly StrictSide side;
        private readonly string fittingSessionId;
        private readonly IPreviousFeedbackLimitCache previousFeedbackLimitsCache;
        private readonly ITinnitusSupport tinnitusSupport;

        public PreviousFeedbackMarginCurvesFactory(ITinnitusSupport tinnitusSupport, IPreviousFeedbackLimitCache previousFeedbackLimitsCache, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale)
            : base(configuration, locale)
        {
            this.side = side;
            this.fittingSessionId = fittingSessionId;
            this.previousFeedbackLimitsCache = previousFeedbackLimitsCache;
            this.tinnitusSupport = tinnitusSupport;

            // The base AreaCurvesFactory type properties are fixed to the margin limit types here.
            LowerSourceCurveType = CurveType.PreviousFeedbackMarginLowerLimit;
            UpperSourceCurveType = CurveType.PreviousFeedbackMarginUpperLimit;
        }

        public override UiCurveType UiCurveType => UiCurveType.PreviousFeedbackMargin;
 
        /// <summary>
        /// responseCurves is not used; the cache is read again on every call, so newly cached data
        /// appears on the next redraw.
        /// </summary>
        public override IEnumerable<Curve> GetCurves(ResponseCurve[] responseCurves, PhoenixRange? selectedRange)
        {
            var previousFeedbackLimitData = previousFeedbackLimitsCache.GetPreviousFeedbackLimitsData(fittingSessionId);

            // Early out if required data is null or tinnitus is affected
            if (previousFeedbackLimitData?.PreviousFeedbackMargin is null || 
                tinnitusSupport.IsMicrophoneMuted(fittingSessionId, ProgramSlot.Fitting))
            {
                return [];
            }
            
            var curveData = previousFeedbackLimitData.PreviousFeedbackMargin.Value(side);
            // A null per-side value returns an empty result without logging.
            if (curveData is not null)
            {
                if (curveData.Length == 2)
                {
                    // The order is positional: index 0 is taken as the lower limit and index 1 as
                    // the upper limit.
                    LowerSourceCurve = curveData[0];
                    UpperSourceCurve = curveData[1];

                    // Exactly one AreaCurve is built. It spans the points of both limits, has no
                    // tooltip, and carries a lazily resolved label.
                    var curves = new Curve[]
                    {
                        new AreaCurve(GetCurvePoints(LowerSourceCurve.Curve), GetCurvePoints(UpperSourceCurve.Curve), selectedRange, null,
                            () => "String.FittingGraph.CurveLabel.PreviousFeedbackMargin".GetString(Locale))
                        {
                            // The string form of UiCurveType is what curve updates match on.
                            // UpdateRange in the MPO factory is one example.
                            CurveType = UiCurveType.ToString(),
                            DisplayOnLegend =  true
                        }
                    };
                    return curves;
                }

                // Reached only for a non-null array whose length is not 2, for example a single
                // curve or three curves.
                this.Logger().Warn("Previous Feedback margin data is wrong.");
            }

            return [];
        }
    }
}
